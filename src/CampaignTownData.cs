/*
 * Stores one town's campaign progress fields. TownUpdated only swaps in the latest TownInfo
 * reference.
 */
using UnityEngine;

public class CampaignTownData  
{
	public uint userId;
	public ushort townX;
	public ushort townY;
	public byte claimableLevel;
	public byte claimedCount;
	public byte claimedPoints;
	public byte progressNextLevel;	
 	public byte campaignBuildingLevel;
	public TownInfo townInfo;
	public ushort townIndex;
 
	public CampaignTownData () {}
	
	public void TownUpdated(TownInfo info) {
		townInfo = info;
	}
}
