/// <summary>
/// Mission "004" on path 0, claimable only when BuildingExists holds for 11, 12 and 13.
/// </summary>
public class Mission004 : MissionBase {
	public Mission004()	{
		mission_path = 0;
		mission_id = 4;
		mission_fullid = "004";
		
		InitMission();
	}
	
	public override bool ReadyToClaim() {
		return (BuildingExists(11) && BuildingExists(12) && BuildingExists(13));
	}
}
