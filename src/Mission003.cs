/// <summary>
/// Mission "003" on path 0, claimable once BuildingExists(10) returns true.
/// </summary>
public class Mission003 : MissionBase {
	public Mission003() {
		mission_path = 0;
		mission_id = 3;
		mission_fullid = "003";
		
		InitMission();
	}
	
	public override bool ReadyToClaim() {
		return BuildingExists(10);
	}
}
