using UnityEngine;

public class Mission001 : MissionBase {
	public Mission001() {
		mission_path = 0;
		mission_id = 1;
		mission_fullid = "001";
		
		InitMission();
	}

	/// <summary>
	/// Claimable once the player's name has changed.
	/// </summary>
	public override bool ReadyToClaim() {
		return NameChanged();
	}

	public override void ClaimMission() {	// cribbed from Mission5, might need to move into base, or we'll have to piggy back on the first mission complete
		base.ClaimMission ();
		// Reloads the player data with true after the claim.
		GameEngine.Instance().GetPlayerData(true);
	}
}
