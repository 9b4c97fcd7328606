public class Mission005 : MissionBase {
	public Mission005()	{
		mission_path = 0;
		mission_id = 5;
		mission_fullid = "005";
		
		InitMission();		
	}
	
	public override bool ReadyToClaim() {
		// Checks building 3 with extra argument 1.
		return BuildingExists(3, 1);
	}
	
	public override void ClaimMission() {
		base.ClaimMission();
		// Reloading player data lets the mission button state update after the claim.
		GameEngine.Instance().GetPlayerData(false);       // so the mission buttons TLC will go away
	}
}
