/// <summary>
/// Mission 402: completable once a SwordsmithyBuilding exists, and claimable when two or more
/// e_spademan soldiers are counted in any state.
/// </summary>
public class RecruitSwordmenMission : MissionBase {
	
	public RecruitSwordmenMission(){
		mission_path = 4;
 		mission_id = 2;
 		mission_fullid = "402";		
		InitMission();
	}
	
	public override bool CanComplete(){
		return BuildingExists((int)GameEngineLib.EnumBuildingType2Id.SwordsmithyBuilding);
	}
	
	public override bool ReadyToClaim(){	
		return (EnoughSoldiers((int)GameEngineLib.EnumPersonClasses.e_spademan, 2));		
	}
}
