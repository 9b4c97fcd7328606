/*
 * Shows a button that opens the GUI intro dialog and keeps it in step with the GUI state and town
 * data. Refresh makes the popup visible only when showTitleOSD is set, and shows the button only
 * in a town the player owns. It runs once at Start and then on every view or town-data change. On
 * a town switch, the whole object is turned off when the town isn't the player's and the build
 * isn't a release build.
 */
using UnityEngine;
using GameEngineLib;

public class GUIIntroDialogOSD: Popup {

	public ButtonInitScript guiButton;
	public GameObject guiIntroDialog;
	
	void Start() 
	{
		if(guiButton == null)
		{
			LogError("GUIIntroDialogOSD::Start -  GUI button is null!");
		}
		
		GuiCoreInit();
		GuiTownViewInit();
		
		gUIStateManager.GUIViewChanged += Refresh;
		townGameServer.TownDataChanged += Refresh;
		
		guiButton.buttonClickedEvent += OpenGuiIntroDialog;
	
		Refresh();
		gameEngine.currentTownChangedEvent+= CurrentTownChanged;
	}

	void CurrentTownChanged ()
	{
		if(!gameEngine.IsMyTown()&& !gameEngine.IsReleaseBuild()){
			gameObject.SetActive(false);
			
		}else{
			gameObject.SetActive(true);
		}	
	}
		
	void OnDestroy()
	{
		if (gUIStateManager != null)
		{
			gUIStateManager.GUIViewChanged -= Refresh;
		}
		
		if (townGameServer != null)
		{
			townGameServer.TownDataChanged -= Refresh;
		}
		if (gameEngine != null)
		{
			gameEngine.currentTownChangedEvent-= CurrentTownChanged;
		}
	}

	void OpenGuiIntroDialog(int buttonID)
	{
		Log("GUIIntroDialogOSD::OpenGuiIntroDialog");
		
		UIManager uiManager = gameEngine.uiManager;
		// The current dialog is closed first, so the intro replaces it instead of stacking on top.
		uiManager.RemoveCurrentDialog(true);
		uiManager.LaunchDialogCenter(guiIntroDialog, name);
	}
	
	//UPDATE
	protected void Refresh()
	{
		Log("MissionListOSD::Refresh");
		
		if (gUIStateManager.showTitleOSD)
		{
			visibility = true;
		}
		else
		{
			visibility = false;
		}

		thisObject.SetActive(visibility);	    
		
		guiButton.gameObject.SetActive(townGameServer.playerOwnedTown);
	}
}
