/*
 * Mission "201" on path 2, claimable once BuildingExists(14) holds. Claiming it runs the base
 * claim and then GetPlayerData(false).
 */
using UnityEngine;

public class Mission201 : MissionBase {
	public Mission201() {
		mission_path = 2;
		mission_id = 1;
		mission_fullid = "201";
		
		InitMission();
	}

	public override bool ReadyToClaim() {
		return BuildingExists(14);
	}
	public override void ClaimMission() {
		base.ClaimMission ();
		GameEngine.Instance().GetPlayerData(false);	// for the tutorial weapons
	}
}
