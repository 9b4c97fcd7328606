/*
 * Mission "103" on path 1, claimable once BuildingExists(3, 5) returns true.
 */
using UnityEngine;

public class Mission103 : MissionBase {

	public Mission103() {
		mission_path = 1;
		mission_id = 3;
		mission_fullid = "103";
		
		InitMission();
	}
	
	public override bool ReadyToClaim() {
		return BuildingExists(3, 5);

	}
}
