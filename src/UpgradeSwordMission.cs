/*
 * Mission 205: completable with a SwordsmithyBuilding at level 1 or higher, and claimable once a
 * smithy reaches level 2, checked with a count of one.
 */
using UnityEngine;

public class UpgradeSwordMission : MissionBase  {
	
	public UpgradeSwordMission(){
 		mission_path = 2;
 		mission_id = 5;
 		mission_fullid = "205";
 		
		InitMission();
	}
	
	public override bool CanComplete(){
		return BuildingExists((int)GameEngineLib.EnumBuildingType2Id.SwordsmithyBuilding);
	}
	
	public override bool ReadyToClaim(){
		return BuildingExists((int)GameEngineLib.EnumBuildingType2Id.SwordsmithyBuilding, 2);
	}
}
