/*
 * A two-page mission intro. Start shows the first text; the first LaunchHelp call swaps in the
 * second text, and the next call closes the current dialog and opens the GUI intro dialog
 * centered.
 */
using UnityEngine;
using GameEngineLib;

public class IntroMessageOSD : Popup {

	public UILabel longLabel1;
	public GameObject guiIntroDialog;
	bool secondPageVisible;
	

	void Start() 
	{
				longLabel1.text = Language.Get("%%MISSION_intro_1", "Missions");
	}
	
	void LaunchHelp()
	{
		if (!secondPageVisible)
		{
			longLabel1.text = Language.Get("%%MISSION_intro_2", "Missions");
			secondPageVisible = true;
		}
		else
		{
			UIManager uiManager = GameEngine.Instance().uiManager;
			uiManager.RemoveCurrentDialog(true);
			uiManager.LaunchDialogCenter(guiIntroDialog, name);
		}
	}
}
