/*
 * A button that opens the player's coalition page when clicked. It hides itself in release builds,
 * and after each town change it also hides outside the player's own town.
 */
using UnityEngine;

public class OpenCoalitionsScript : OSD {

	void Start () 
	{
		GuiCoreInit();
		gameEngine.currentTownChangedEvent += CurrentTownChanged;		
		if (gameEngine.IsReleaseBuild())
		{
			gameObject.SetActive(false);
		}
	}

	void OnDestroy ()
	{
		if (gameEngine != null)
		{
			gameEngine.currentTownChangedEvent -= CurrentTownChanged;			
		}
	}
	
	private void CurrentTownChanged()
	{
		if (!gameEngine.IsMyTown() && !gameEngine.IsReleaseBuild())
		{
			gameObject.SetActive(false);
		}
		else 
		{
			gameObject.SetActive(true);
		}
		
		// This check runs last, so in a release build it overrides the choice made above.
		if (gameEngine.IsReleaseBuild())
		{
			gameObject.SetActive(false);
		}
	}
	
	private void OnClick()
	{
		LogError("OpenCoalitionsScript::OnClick");
		gameEngine.LaunchAlliancePage(gameEngine.PlayerDetails().coalitionId);
	}	
}
