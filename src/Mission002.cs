/// <summary>
/// Mission "002" on path 0, claimable once BuildingExists(15) returns true.
/// </summary>
public class Mission002 : MissionBase {
	public Mission002()	{
		mission_path = 0;
		mission_id = 2;
		mission_fullid = "002";
		
		InitMission();
	}
	
	public override bool ReadyToClaim() {
		return BuildingExists(15);
	}
}
