/*
 * Mission 203: completable with a GarrisonBuilding at level 1 or higher, and claimable once a
 * garrison reaches level 5 or more.
 */
using UnityEngine;

public class UpgradeGarrisonMission : MissionBase  {
	
	public UpgradeGarrisonMission(){
 		mission_path = 2;
 		mission_id = 3;
 		mission_fullid = "203";
 		
		InitMission();
	}
	
	public override bool CanComplete(){
		return BuildingExists((int)GameEngineLib.EnumBuildingType2Id.GarrisonBuilding);
	}
	
	public override bool ReadyToClaim(){
		return BuildingExists((int)GameEngineLib.EnumBuildingType2Id.GarrisonBuilding, 5);
	}
}
