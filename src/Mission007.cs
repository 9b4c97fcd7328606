using UnityEngine;

public class Mission007 : MissionBase
{
	public Mission007()
	{
		mission_path = 0;
		mission_id = 7;
		mission_fullid = "007";
		
		InitMission();
	}
	
	public override bool ReadyToClaim()
	{
		return BuildingExists(18);
	}
	
	public override void ClaimMission()
	{
		base.ClaimMission();
		GameEngine gameEngine = GameEngine.Instance();
		// to retrieve if a prospector is returned
        gameEngine.GetComponent<HeroEngine>().RefreshHeroesAndSoldiers();
		gameEngine.Server().GetTownResources(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
		gameEngine.GetPlayerData(false);		// not needed here I think, kicks off barbs of another tile?
	}
}
