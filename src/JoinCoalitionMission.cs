/*
 * Mission "011" on path 0. It can complete when BuildingExists(24) holds, and it is ready to claim
 * once the player's coalitionId is not 10000.
 */
using UnityEngine;

public class JoinCoalitionMission : MissionBase {

	public JoinCoalitionMission() {
		mission_path = 0;
		mission_id = 11;
		mission_fullid = "011";
		
		InitMission();
	}

	public override bool CanComplete() {
		return BuildingExists(24);
	}
	
	public override bool ReadyToClaim() {
		return (GameEngine.Instance().PlayerDetails().coalitionId != 10000);
	}
}
