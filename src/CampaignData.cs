/*
 * Carries one campaign's numeric settings as public fields with an empty constructor. Nothing here
 * checks or derives them.
 */
using UnityEngine;

public class CampaignData {
	public uint campaignId;
	public uint startTime;
	public uint endTime;
	public uint campaignType;
	public uint victoryType;
	public uint victoryTarget;
	public uint pointType;
	public uint pointCost;
	public uint valuePerTown;
	public uint visibleTime;
	public byte allowTownCapture;
	public byte allowPointsClaim;
	public byte allowInstantBuild;
	public byte deleteAfterClaim;
	
	public CampaignData () {}

}
