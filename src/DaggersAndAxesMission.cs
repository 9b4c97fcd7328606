/*
 * Mission "204" on path 2. It can complete when BuildingExists(2, 5) holds, and it is ready to
 * claim only when BuildingExists(23) and BuildingExists(19) both hold.
 */
using UnityEngine;

public class DaggersAndAxesMission : MissionBase {
	public DaggersAndAxesMission() {
		mission_path = 2;
		mission_id = 4;
		mission_fullid = "204";
		
		InitMission();
	}
	
	public override bool CanComplete() {
		return BuildingExists(2, 5);
	}
	
	public override bool ReadyToClaim() {
		// Both checks always run, because nothing short-circuits them.
		bool buildingExists = BuildingExists(23);
		bool buildingExists2 = BuildingExists(19);
		return (buildingExists && buildingExists2);	// broke into two lines for debugging
	}
}
