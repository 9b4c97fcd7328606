/*
 * Raw per-hero record. HeroDetails replaces it wholesale in UpdateData and writes computed powers
 * back into it.
 */
using UnityEngine;

public class HeroData
{
	public byte[] skill;
	public byte[] equipment;
	public byte heroId;
 	public byte classId;
 	public byte level;
  	public byte state;
	public byte hitPoints;
	public byte hitPointsMax;
	public byte specialSkill;
	public ushort experience;
 	public ushort offencePower;
	public ushort defencePower;
	public ushort homeTownX;
 	public ushort homeTownY;
	public ushort armyId;
 }
