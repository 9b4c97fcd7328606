/// <summary>
/// Mission "010" on path 0, claimable once BuildingExists(8) returns true.
/// </summary>
public class BuildTaxCollectorMission : MissionBase {

	public BuildTaxCollectorMission() {
		mission_path = 0;
		mission_id = 10;
		mission_fullid = "010";
		
		InitMission();
	}
	
	public override bool ReadyToClaim() {
		return BuildingExists(8);
	}
}
