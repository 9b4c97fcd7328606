/// <summary>
/// Mission "010" on path 0, claimable once BuildingExists(24) returns true.
/// </summary>
public class BuildCoalitionHouse : MissionBase {

	public BuildCoalitionHouse() {
		mission_path = 0;
		mission_id = 10;
		mission_fullid = "010";
		
		InitMission();
	}
	
	public override bool ReadyToClaim() {
		return BuildingExists(24);
	}
}
