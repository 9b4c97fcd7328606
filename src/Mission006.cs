/*
 * Mission "006" on path 0, ready when BuildingExists(2) holds. Claiming it runs the base claim,
 * refreshes heroes and soldiers, then asks the server for town resources at the current own
 * coordinates.
 */
using UnityEngine;

public class Mission006 : MissionBase {

	public Mission006() {
		mission_path = 0;
		mission_id = 6;
		mission_fullid = "006";
		
		InitMission();
	}
	
	public override bool ReadyToClaim() {
		return BuildingExists(2);
	}
	
	public override void ClaimMission() {
		base.ClaimMission();
		GameEngine gameEngine = GameEngine.Instance();
		// to retrieve if a prospector is returned
        gameEngine.GetComponent<HeroEngine>().RefreshHeroesAndSoldiers();
		gameEngine.Server().GetTownResources(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
	}
}
