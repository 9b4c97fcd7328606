/*
 * Popup that lists the missions from MissionEngine. Start initializes the GUI for world or town
 * view, subscribes PopulateMissionTable to missionRefreshed and fills the table once; OnDestroy
 * removes the subscription. Each refresh destroys the existing rows and builds one row per
 * mission, setting its texts, reward numbers and a claim button keyed by mission_fullid. A click
 * on that button reaches ClaimItem, which claims the matching mission.
 */
using UnityEngine;
using System.Collections;

public class MissionListTableOSD : Popup {
	
	public GameObject listRowPrefab;
	public UITable myTable;
	
	// Source of the information
	private ArrayList myMissions;
	private MissionEngine missionEngine;
	
	
	// Use this for initialization
	void Start () {
		GuiCoreInit();
		
		if(gUIStateManager.state == ViewStates.viewStates.worldView)
			GuiWorldViewInit();
		else
			GuiTownViewInit();
			
		GetComponent<DialogCore>().SetDialogTitle(Language.Get("%%NAME_MISSIONTITLE", "Missions")); 

		missionEngine = gameEngine.MissionEngine();
		// Subscribing here and unsubscribing in OnDestroy keeps refresh events from reaching a
		// destroyed popup.
		missionEngine.missionRefreshed += PopulateMissionTable;
							
		PopulateMissionTable();
	}
	
	void OnDestroy () {
		missionEngine.missionRefreshed	-= PopulateMissionTable;
	}
	
	// Populate mission table
	private void PopulateMissionTable() {
		
		// Clear to avoid dupes
		for(int i=0; i < myTable.transform.childCount; i++) {
			// Unity's Destroy runs at the end of the frame, so rows are deactivated at once to
			// hide them right away.
			myTable.transform.GetChild(i).gameObject.SetActive(false);
			Destroy(myTable.transform.GetChild(i).gameObject);
		}	
		
		// Detaching removes the doomed rows from the table now, so Reposition lays out only the
		// new rows.
		myTable.transform.DetachChildren ();
		
		myMissions 	= missionEngine.Missions();
		
		foreach( MissionBase mission in myMissions) {

			// Set data to table row
			GameObject listItem = NGUITools.AddChild( myTable.gameObject, listRowPrefab );
			
			listItem.name = mission.mission_fullid;
			MissionListItemScript listItemScript = listItem.GetComponent<MissionListItemScript>();
			listItemScript.claimButton.buttonIdStr = mission.mission_fullid;
			listItemScript.claimButton.buttonLabel.text = "Claim";
							
			if(!mission.ReadyToClaim()) {
				// A disabled collider makes the claim button unclickable until the mission's goal
				// is met.
				listItemScript.claimButton.collider.enabled = false;
			}
			
			// Refreshes the texts and rewards before the labels below read them.
			mission.RefreshTexts();
				
			listItemScript.rewardLabel.text				= SetRewardLabel();
			listItemScript.shortLabel.text 	= mission.description;
			listItemScript.longLabel.text 	= mission.long_description;
			listItemScript.summaryLabel.text 	= mission.summary_description;					
			
			// Rewards
			listItemScript.rewIron.text 	= mission.rew_iron.ToString();
			listItemScript.rewMoney.text 	= mission.rew_gold.ToString();
			// Shown whatever hasVirtualMoney says, as are the special reward and the other
			// amounts.
			listItemScript.rewMoonstone.text 	= mission.rew_vMoney.ToString();
			listItemScript.rewStone.text 	= mission.rew_stone.ToString();
			listItemScript.rewWood.text 	= mission.rew_lumber.ToString();
			listItemScript.rewSpecial.text 	= mission.rew_special.ToString();
			
			Log("MissionDialog - rew gold: " + mission.rew_gold + ", rew lumber: " + mission.rew_lumber);
			
			// Replaces the "Claim" placeholder text set above with the localized label.
			listItemScript.claimButton.buttonLabel.text 	= Language.Get("%%MISSION_CLAIM_BUTTON");
			// Each row is new, so each button gets the handler once per rebuild.
			listItemScript.claimButton.buttonClickedEventStr += ClaimItem;
			
		}
		
		myTable.Reposition();
	}
	
	private void ClaimItem(string buttonIdStr) {
		
		Log ("MissionListTableOSD::ClaimItem - Mission ID " + buttonIdStr);
		// Matches by fullid string, so every mission with that id gets claimed.
		foreach(MissionBase mission in myMissions) {
			if(buttonIdStr == mission.mission_fullid)  {
				mission.ClaimMission();
			}
		}
	}
	
	/// <summary>
	/// Hides the popup, then unregisters it from the UI manager.
	/// </summary>
	protected virtual void CloseDialog(int buttonId){
		Log("MissionListTableOSD::CloseDialog");
		visibility = false;
		thisObject.SetActive(visibility);
		uiManager.RemoveGuiObject(gameObject);
	}
	
	protected string SetRewardLabel() {
		return Language.Get("%%MISSION_reward", "Missions");
	}
}
