/*
 * Mission 103, claimable once a FarmBuilding reaches level 5 or higher; CanComplete keeps the base
 * value of true.
 */
using UnityEngine;

public class UpgradeFarmTo5 : MissionBase  {
	
	public UpgradeFarmTo5(){	
 		mission_path = 1;
 		mission_id = 3;
 		mission_fullid = "103";
 		
		InitMission();
	}
	
	public override bool ReadyToClaim(){
		return BuildingExists((int)GameEngineLib.EnumBuildingType2Id.FarmBuilding, 5);
	}
}
