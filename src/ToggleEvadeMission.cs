/*
 * Mission 301: completable once a GarrisonBuilding exists, and claimable only when capital details
 * exist and settingDefenceLimit equals exactly 100; it returns false without capital details.
 */
using UnityEngine;

public class ToggleEvadeMission : MissionBase  {
	
	public ToggleEvadeMission(){

 		mission_path = 3;
 		mission_id = 1;
 		mission_fullid = "301";
 		
		InitMission();
	}
	public override bool CanComplete() 
	{
		return BuildingExists((int)GameEngineLib.EnumBuildingType2Id.GarrisonBuilding);
	}

	public override bool ReadyToClaim(){
		if(GameEngine.Instance().CapitalDetails() != null)
			return GameEngine.Instance().CapitalDetails().settingDefenceLimit == 100;
		else
			return false;
	}
}
