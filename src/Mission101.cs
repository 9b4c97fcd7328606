/*
 * Mission "101" on path 1, claimable once BuildingExists(10, 1, 4) returns true.
 */
using UnityEngine;

public class Mission101 : MissionBase {
	public Mission101() {
		mission_path = 1;
		mission_id = 1;
		mission_fullid = "101";
		
		InitMission();
	}
	
	public override bool ReadyToClaim() {
		return BuildingExists(10, 1, 4);
	}
}
