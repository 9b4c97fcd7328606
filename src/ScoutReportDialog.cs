/*
 * Shows a scout report popup. On Start it initializes the GUI for the current view and passes the
 * report to a ScoutDetails component. Raid and attack are enabled only when the player's town is
 * neither protected nor under attack. Either action hides this popup and opens the troop selector
 * aimed at the scouted coordinates. Closing fades out and then loads the world map.
 */
using System;
using UnityEngine;

public class ScoutReportDialog : Popup 
{
	public UILabel dialogTitle;
	public GameObject scoutDetailsElement;
	ScoutDetails scoutDetailsScript;
	/// <summary>
	/// Must be assigned before Start runs, because Start hands it to the details view.
	/// </summary>
	public InboxMessageData scoutData;
	public UILabel goToMapLabel;
	public UILabel sendTroospLabel;
	public UILabel attackLabel;
	
	public UIButton raidButton;
	public UIButton attackButton;
	
	public UILabel statusLabel;
	
	void Start ()
	{
		// Init Gui
		GuiCoreInit();
		if (gUIStateManager.state == ViewStates.viewStates.worldView)
		{
			GuiWorldViewInit();
		}
		else
		{
			GuiTownViewInit();
		}
		
		dialogTitle.text = Language.Get("%%HEADER_SCOUT_REPORT");
		
		scoutDetailsScript = scoutDetailsElement.GetComponent<ScoutDetails>();
		scoutDetailsScript.SetDetails(scoutData);
		goToMapLabel.text = Language.Get("");
		sendTroospLabel.text = Language.Get("%%MENUITEM_ROB_VILLAGE");
		attackLabel.text = Language.Get("%%MENUITEM_ATTACK_VILLAGE");
		
		if (gameEngine.currentState == GameEngineLib.EnumTownStateIds.g_TOWN_STATE_PROTECTED)
		{
			raidButton.isEnabled = false;
			attackButton.isEnabled = false;
			statusLabel.text = Language.Get("%%TITLE_TOWN_PROTECTED");
		}
		else if (gameEngine.currentState == GameEngineLib.EnumTownStateIds.g_TOWN_STATE_UNDER_ATTACK)
		{
			raidButton.isEnabled = false;
			attackButton.isEnabled = false;
			statusLabel.text = Language.Get("%%TOWN_STATE_UNDER_ATTACK");
		}
		else
		{
			raidButton.isEnabled = true;
			attackButton.isEnabled = true;
			statusLabel.text = "";
		}
	}

	public void CloseDialog()
	{
		// The handler is attached before the transition is requested, so the fade-out completion
		// is not missed.
		gameEngine.currentTransitionChanger.fadeOutCompletedEvent += HandlefadeOutCompletedEvent;
		gameEngine.RequestTransition(true);
	}

	void HandlefadeOutCompletedEvent ()
	{
		// Unsubscribes first, so a later fade-out does not load the world map again.
		gameEngine.currentTransitionChanger.fadeOutCompletedEvent -= HandlefadeOutCompletedEvent;
		gameEngine.LoadWorldMap();
	}
	
	public void SendTroops()
	{
		LogError ("ScoutReportDialog - Send troops");
		LaunchTroopSelector(TroopSelectorScript.Action.Rob);
	}
	
	public void Attack ()
	{
		LogError ("ScoutReportDialog - Attack");
		LaunchTroopSelector(TroopSelectorScript.Action.Attack);
	}
	
	void LaunchTroopSelector(TroopSelectorScript.Action action)
	{
		LogError ("ScoutReportDialog - LaunchTroopSelector");
		gameObject.SetActive (false);
		TroopSelectorScript script = uiManager.LaunchTroopSelectorDialog(false);
		script.currentAction = action;
		script.targetDetails = gameEngine.gameObject.GetComponent<WorldTownEngine>().GetTownInfo(scoutData.details.scoutInfo.x, scoutData.details.scoutInfo.y);
		script.launchWorldMapAfterSend = true;
		// Runs last, after the action, target and return flag are set on the selector.
		script.SetupDialogDetails();
	}
}
