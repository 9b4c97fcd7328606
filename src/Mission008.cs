/// <summary>
/// Mission "008" on path 0, ready only when BuildingExists(5) holds and some listed hero has
/// isPlayerHero set. Claiming it runs the base claim and then GetPlayerData(false).
/// </summary>
public class Mission008 : MissionBase
{
	public Mission008()
	{
		mission_path = 0;
		mission_id = 8;
		mission_fullid = "008";
		
		InitMission();
	}
	
	public override bool ReadyToClaim()
	{
		bool foundHero = false;
		HeroEngine heroEngine = GameEngine.Instance().GetComponent<HeroEngine>();
		// The scan stops at the first player hero, and an empty list leaves foundHero false.
		foreach(HeroDetails hero in heroEngine.HeroList()) {
			if(hero.isPlayerHero) {
				foundHero = true;	
				break;
			}
		}
		return (BuildingExists(5) && foundHero);
	}
	
	public override void ClaimMission()	{
		base.ClaimMission();
		GameEngine.Instance().GetPlayerData(false);
	}
}
