using UnityEngine;
using System.Collections;

/// <summary>
/// Popup that rebuilds the mission rows from MissionEngine on enable and on every missionRefreshed
/// event. The first row is selected so the content panel shows it.
/// </summary>
public class MissionListTableOSDV2 : Popup
{	
	public UnityEngine.GameObject				listItemPrefab;
	public UnityEngine.GameObject				itemContentGO;			// really just the content item
	public UILabel								dialogTitle;
	public UITable								myTable;

	private ArrayList 							myMissions;	
	private MissionEngine						missionEngine;
	
	public delegate void MissionEvent();			/// I had to add these because the table is generated and can't be tweened, so we need to reload missions
	public event MissionEvent					reloadMissions; 

	void Awake() {
		LogError("MissionListTableOSDV2::Awake");
		// Subscribes in Awake so engine-side refreshes rebuild the table even while it is hidden.
		// OnDestroy removes the handler.
		GameEngine.Instance().MissionEngine().missionRefreshed += PopulateMissionTable;	// needed for MissionEngine updates, such as DRAGON mission
	}

	/// <summary>
	/// Counts missions that are both completable and ready to claim. It returns 0 before the table
	/// has been populated.
	/// </summary>
	public int TutorialMissionClaimableCount() {
		if(myMissions != null) {
			int count = 0;
			for(int i=0; i<myMissions.Count;i++) {
				MissionBase mission = (MissionBase)myMissions[i];
				if(mission.CanComplete() && mission.ReadyToClaim()) {
					count++;
				}
			}
			return count;
		} else {
			return 0;
		}
	}

	void OnEnable() {
		LogError("MissionListTableOSD2::OnEnable");
		// this script should refresh itself everytime it is shown
		if(missionEngine == null) {	// my damn awake is not being called!!!
			LogError("MissionListTableOSD2::OnEnable - init");
			GuiCoreInit();
			missionEngine = gameEngine.MissionEngine();
		}
		PopulateMissionTable();
	}

	/// This is getting called twice on teardown?
	void OnDestroy() {
		LogError("MissionListTableOSD2::OnDestroy");
		if( GameEngine.Instance() != null ) { // fixes crash on restarting game after coming out of a tutorial w/ this popup open
			GameEngine.Instance().MissionEngine().missionRefreshed -= PopulateMissionTable;
		}
	}

	public void PopulateMissionTable() {		// note - item adds are sequential, so there is a slight pause since I call "Reload" with each item add
		if(myTable == null) {
			LogError("MissionListTableODV2::PopulateMissionTable - null table");
			return;
		}
		
		// destroy any children from previous weird state
		for(int i=0;i<myTable.transform.childCount;i++) {
			myTable.transform.GetChild (i).gameObject.SetActive(false);	// hmm.. this really blows up.. can't disable then immediately destroy right?
			Destroy(myTable.transform.GetChild (i).gameObject);
		}
		myTable.transform.DetachChildren();	// doh.. this is the method that was missing

		myMissions = missionEngine.Missions();
		MissionListItemScriptV2 thisItem;
		MissionItemContentScript thisContentItem = itemContentGO.GetComponent<MissionItemContentScript>();	// ENGAGE
		int missionListItemCount = 0;
		foreach(MissionBase thisMission in myMissions) {
			GameObject thisItemGO = myTable.gameObject.AddChild (listItemPrefab);
			// The row name is the mission id, which SelectItem2 passes to the claim button as
			// buttonIdStr.
			thisItemGO.name = thisMission.mission_fullid;
			thisItem = thisItemGO.GetComponent<MissionListItemScriptV2>();
			// Every row shares the one content item and its claim button.
			thisItem.contentItem = thisContentItem.transform;
			thisItem.claimButton = thisContentItem.claimButton;
			thisItem.thisMission = thisMission;

			// adding fields for blacklist, language, etc
			thisMission.RefreshTexts();
			thisItem.rewardLabel =	thisMission.reward_label;

			thisItem.shortLabel = thisMission.description;
			thisItem.shortLabel2.text = thisMission.description;
			thisItem.longLabel = thisMission.long_description; 
			thisItem.summaryLabel = thisMission.summary_description;
			thisItem.rewIron = thisMission.rew_iron.ToString();
			thisItem.rewMoney = thisMission.rew_gold.ToString();
			thisItem.rewMoonstone = thisMission.rew_vMoney.ToString();
			thisItem.rewStone = thisMission.rew_stone.ToString();
			thisItem.rewWood = thisMission.rew_lumber.ToString();
			thisItem.rewSpecial = thisMission.rew_special.ToString();

			// if not ready to claim, no green check or txt claim
			if(thisMission.ReadyToClaim() == false) {
				// no texture loads for periodic refreshes
				thisItem.doneSprite.enabled = false;
				thisItem.shortLabel2.transform.localPosition = new Vector3(15,-15,-24);
			}
			else {
				thisItem.doneSprite.enabled = true;
				thisItem.shortLabel2.transform.localPosition = new Vector3(44,-15,-24);
			}
			// The claim button is shared by all rows, so the handler is removed before it is added
			// to keep exactly one subscription.
			thisItem.claimButton.buttonClickedEventStr -= ClaimItem;
			thisItem.claimButton.buttonClickedEventStr += ClaimItem;
			
			if(missionListItemCount == 0) {
				thisItem.SelectItem();
			} else {
				thisItem.UnselectItem();
			}
			missionListItemCount++;
		}
		myTable.Reposition();
		// With no rows, or while the popup is inactive, the panel falls back to the default
		// content and hides the claim button.
		if(myTable.children.Count >= 1 && gameObject.activeSelf == true) {	// hit return issue with above code
			thisContentItem.rewardGrid.gameObject.SetActive(true);	// hack, for some reason the first item is no longer getting selected and it is revealing all rewards
		} 
		else {
			LogError("MissionListTableOSDV2::PopulateMissionTable - object now active or no missions");
			thisContentItem.ShowDefaultContent();
			thisContentItem.claimButton.gameObject.SetActive(false);
		}
	}

	public bool HasTutorialMissions() {
		// Calling OnEnable makes sure the engine is set and the table is rebuilt before counting.
		OnEnable();

		if(missionEngine.Missions() == null) {
			LogError("MissionLIstTableOSD::HasTutorialMissions - mission still null!!!");
			return false;
		}
		return missionEngine.Missions().Count > 0;
	}

	// should not be needed
	private void Reload(int ignore) {
		LogError("MissionListTableOSDV2::Reload");
		if(reloadMissions != null) {
			reloadMissions();	// notification that we need a reload!
		}
	}

	private void ClaimItem(string buttonIdStr) {	// claims mission
		LogError("MissionListTableOSDV2::ClaimItem - buttonIdStr: " + buttonIdStr);
		foreach(MissionBase thisMission in myMissions) {
			// Every mission whose id matches is claimed, so duplicate ids would each be claimed.
			if(buttonIdStr == thisMission.mission_fullid) {
				thisMission.ClaimMission();
			}
		}
	}

	protected virtual void CloseDialog(int buttonId) {
		Log ("MissionListTableOSDV2::CloseDialog");
		visibility = false;
		thisObject.SetActive(visibility);
		uiManager.RemoveGuiObject(gameObject);
	}
};
