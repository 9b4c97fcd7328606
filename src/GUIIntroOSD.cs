/*
 * An intro screen that explains each part of the GUI and, when closed, sends a new player on to
 * renaming. Start runs GuiCoreInit and Init, then fills every title and description label with a
 * localized string for the inbox, map, missions, ranking, settings, feedback, village and resource
 * panels, campaign and info. CloseIntro decides between launching the rename dialog and just
 * closing, based on the current player name.
 */
using System;
using GameEngineLib;
using UnityEngine;

public class GUIIntroOSD : Popup {
	
	public UILabel inboxTitle;
	public UILabel inboxDesc;
	public UILabel mapTitle;
	public UILabel mapDesc;
	public UILabel missionsTitle;
	public UILabel missionsDesc;
	public UILabel rankingTitle;
	public UILabel rankingDesc;
	public UILabel settingsTitle;
	public UILabel settingsDesc;
	public UILabel giveFeedbackTitle;
	public UILabel giveFeedbackDesc;
	public UILabel villageDetailsTitle;
	public UILabel villageDetailsDesc;
	public UILabel globalResourcesTitle;
	public UILabel globalResourcesDesc;
	public UILabel villageResourcesTitle;
	public UILabel villageResourcesDesc;
	public UILabel resourceToggleTitle;
	public UILabel resourceToggleDesc;
	public UILabel closeButton;
	public UILabel campaignTitle;
	public UILabel campaignDesc;
	public UILabel infoTitle;
	public UILabel infoDesc;
	
	
	
	void Start() 
	{
		GuiCoreInit();
		Init();
		// Every lookup uses the GUI table except campaignTitle, which is looked up without a table
		// argument.
		inboxTitle.text = Language.Get("%%TITLE_INBOX", "GUI");
		inboxDesc.text = Language.Get("%%DESC_INBOX", "GUI");
		mapTitle.text = Language.Get("%%TITLE_MAP", "GUI");
		mapDesc.text = Language.Get("%%DESC_MAP", "GUI");
		missionsTitle.text = Language.Get("%%TITLE_MISSIONS", "GUI");
		missionsDesc.text = Language.Get("%%DESC_MISSIONS", "GUI");
		rankingTitle.text = Language.Get("%%TITLE_RANKING", "GUI");
		rankingDesc.text = Language.Get("%%DESC_RANKING", "GUI");
		settingsTitle.text = Language.Get("%%TITLE_SETTINGS", "GUI");
		settingsDesc.text = Language.Get("%%DESC_SETTINGS", "GUI");
		giveFeedbackTitle.text = Language.Get("%%TITLE_GIVEFEEDBACK", "GUI");
		giveFeedbackDesc.text = Language.Get("%%DESC_GIVEFEEDBACK", "GUI");
		villageDetailsTitle.text = Language.Get("%%TITLE_VILLAGEDETAILS", "GUI");
		villageDetailsDesc.text = Language.Get("%%DESC_VILLAGEDETAILS", "GUI");
		globalResourcesTitle.text = Language.Get("%%TITLE_GLOBALRES", "GUI");
		globalResourcesDesc.text = Language.Get("%%DESC_GLOBALRES", "GUI");
		villageResourcesTitle.text = Language.Get("%%TITLE_VILLAGERES", "GUI");
		villageResourcesDesc.text = Language.Get("%%DESC_VILLAGERES", "GUI");
		resourceToggleTitle.text = Language.Get("%%TITLE_TOGGLERES", "GUI");
		resourceToggleDesc.text = Language.Get("%%DESC_TOGGLERES", "GUI");
		closeButton.text = Language.Get("%%BUTTON_CLOSEINTRO", "GUI");
		campaignTitle.text = Language.Get("%%TITLE_CAMPAIGN");
		campaignDesc.text = Language.Get("%%GUIINTRO_CAMPAIGN_DESC", "GUI");
		infoTitle.text = Language.Get("%%GUIINTRO_INFO_TITLE", "GUI");
		infoDesc.text = Language.Get("%%GUIINTRO_INFO_DESC", "GUI");
	}

	public void CloseIntro()
	{		
		// Without a UI manager the call does nothing.
		if (uiManager != null)
		{				
			
			// A name that still contains "NewPlayer" launches the rename dialog, so the player
			// picks a name before the intro simply closes.
			if(gameEngine.PlayerDetails().playerName.Contains("NewPlayer"))
			{
				uiManager.LaunchRenamePlayerDialog();
			}
			else
			{
				uiManager.RemoveCurrentDialog(true);
			}
		}		
	}
}
