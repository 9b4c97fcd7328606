/// <summary>
/// Mission "501" on path 5, claimable once the player's casterMod differs from string.Empty.
/// </summary>
public class CustomizeCasterMission : MissionBase
{
	public CustomizeCasterMission()
	{
		mission_path = 5;
		mission_id = 1;
		mission_fullid = "501";
		
		InitMission ();
	}
	
	public override bool ReadyToClaim()
	{
		return (GameEngine.Instance().PlayerDetails().casterMod != string.Empty);
	}
}
