/*
 * Mission "102" on path 1, claimable only when BuildingExists(n, 3) holds for 11, 13 and 12.
 */
using UnityEngine;

public class Mission102 : MissionBase {

	public Mission102() {
		mission_path = 1;
		mission_id = 2;
		mission_fullid = "102";
		
		InitMission();
	}
	
	public override bool ReadyToClaim() {
		return BuildingExists(11, 3) && BuildingExists(13, 3) && BuildingExists(12, 3);
	}
}
