/*
 * A button that opens the settings dialog through the engine's UI manager when clicked.
 */
using UnityEngine;

public class OpenSettingsDialogButton : OSD 
{
	void Start () 
	{
		GuiCoreInit();	
	}
	
	private void OnClick()
	{
		Log("OpenHighscoresDialogScript: click");
		UIManager ui = gameEngine.uiManager;		
		gameEngine.uiManager.LaunchSettingsDialog();
	}
}
