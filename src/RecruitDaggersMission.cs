/// <summary>
/// Mission 403: needs a HallOfHeroes to be completable, and is claimable once three or more e_spear
/// soldiers are counted, in any state EnoughSoldiers checks.
/// </summary>
public class RecruitDaggersMission : MissionBase 
{
	public RecruitDaggersMission()
	{
 		mission_path = 4;
 		mission_id = 3;
 		mission_fullid = "403";
		InitMission();
	}
	
	public override bool CanComplete()
	{
		return BuildingExists((int)GameEngineLib.EnumBuildingType2Id.HallOfHeroes);
	}
	
	
	public override bool ReadyToClaim()
	{
		return EnoughSoldiers((int)GameEngineLib.EnumPersonClasses.e_spear, 3);
	}
}
