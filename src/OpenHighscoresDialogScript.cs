/*
 * A button that opens the ranking dialog through the engine's UI manager when clicked. It
 * subscribes an empty town-change handler on Start and removes it on destroy.
 */
using UnityEngine;

public class OpenHighscoresDialogScript : OSD 
{
	// Use this for initialization
	void Start () 
    {
		GuiCoreInit();
		gameEngine.currentTownChangedEvent += CurrentTownChanged;
	}
	
	
	void OnDestroy()
	{
		if (gameEngine != null)
		{			
			gameEngine.currentTownChangedEvent -= CurrentTownChanged;
		}
	}

	private void CurrentTownChanged()
	{	
	}
	
	private void OnClick()
	{
		Log("OpenHighscoresDialogScript: click");
		UIManager ui = gameEngine.uiManager;
		ui.LaunchRankingDialog();
	}
}
