/*
 * Drives the mission list button on the on-screen display. It shows or hides itself with the title
 * OSD, puts the claimable-mission count on a badge, and flashes the button when mission "001" is
 * listed in the player's own town. Start subscribes to view, town-data, mission-refresh, click and
 * town-change events, and OnDestroy removes all but the click handler. Each MissionRefreshed
 * restarts a short countdown, and when Update sees it expire, it re-reads MissionsToClaim and sets
 * the badge again. Clicking the button stops the flash and launches the mission dialog.
 */
using UnityEngine;
using System.Collections;

public class MissionListDialogOSD : OSD {

	public ButtonInitScript 			listButton;			// note - this is the mission list button, not a mission (ie List)
	/// <summary>
	/// True while the delayed claim check is pending; Update clears it once the check has run.
	/// </summary>
	private bool						timerRunning;

	/// <summary>
	/// Mission list cached by MissionRefreshed. Update iterates it, and Start calls
	/// MissionRefreshed before starting the timer, so it is set by then.
	/// </summary>
	private ArrayList 					myMissions;
	private MissionEngine				missionEngine;
	/// <summary>
	/// Badge object, shown while at least one mission is claimable.
	/// </summary>
	public UISlicedSprite				missionsToClaimIndicator;
	/// <summary>
	/// Holds the claim count as text, which SetMissionClaimIndicator also reads back as the
	/// previous count.
	/// </summary>
	public UILabel						missionsToClaimCount;
	public GameObject					missionDialog;
	/// <summary>
	/// Set once the intro dialog launches, so MissionRefreshed opens it at most once per instance.
	/// </summary>
	private bool 						introOpened = false;
	public GameObject					introDialog;
	public float						missiongClaimCheckedDelay = 0.05f;	// mission engine does not trigger refreshed callback correctly for mission reloads
	/// <summary>
	/// Start and MissionRefreshed overwrite this with missiongClaimCheckedDelay before the timer
	/// runs, so Update never counts down from 1.0.
	/// </summary>
	private float						missiongClaimCheckedDelayRemaining = 1.0f;
	
	// Use this for initialization
	void Start () {
		if (listButton == null) {
			LogError("MissionListOSD::Start - Mission List button is null!");
		}
		// Runs before gUIStateManager is read on the next line.
		GuiCoreInit ();
		if (gUIStateManager.state == ViewStates.viewStates.worldView) {
			GuiWorldViewInit ();
		} else {
			GuiTownViewInit ();	
			// Town data changes only re-check visibility in town views. In the world view nothing
			// is added here, and OnDestroy's removal of a handler that was never added does
			// nothing.
			townGameServer.TownDataChanged += Refresh;
		}
		gUIStateManager.GUIViewChanged += Refresh;
		missionEngine = gameEngine.MissionEngine();
		missionEngine.missionRefreshed += MissionRefreshed;
		listButton.buttonClickedEvent += OpenMissionDialog;
		MissionRefreshed();	// just in case missionEngine doesn't trigger callback

		// Restarted after MissionRefreshed, so the badge is set again one delay later (0.05 s by
		// default).
		missiongClaimCheckedDelayRemaining = missiongClaimCheckedDelay;
		timerRunning = true;

		Refresh();

		gameEngine.currentTownChangedEvent += CurrentTownChanged;
	}

	private void CurrentTownChanged() {
		// hides this on non-current player tiles
		if(!gameEngine.IsMyTown() && !gameEngine.IsReleaseBuild()) {
			gameObject.SetActive (false);
		} 
		else {
			gameObject.SetActive (true);
		}
	}
	
	void Update() {

		if(timerRunning) {
			// Counts down by frame time, and the check fires once per restart.
			missiongClaimCheckedDelayRemaining -= Time.deltaTime;
			if(missiongClaimCheckedDelayRemaining <= 0.0f) {
				timerRunning = false;
				// Uses the engine's own claim count.
				SetMissionClaimIndicator(missionEngine.MissionsToClaim());	
				UIManager uiManager = gameEngine.uiManager;
				if(uiManager.mainDialogInstance != null && uiManager.mainDialogInstance.activeDialog != MainLeftScrollDialogScript.ActiveDialog.Missions) {
				}
				int missionIndex = 0;
				foreach(MissionBase thisMission in myMissions) {
					// only show "!" on current player town / own town
					if(thisMission.mission_fullid == "001" && gameEngine.IsMyTown()) {
						SetMissionIndicator(true);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// The null checks let teardown proceed when the shared objects are already gone.
	/// </summary>
	void OnDestroy() {
		if(gUIStateManager != null) {
			gUIStateManager.GUIViewChanged -= Refresh;
		}
		if(townGameServer != null) {
			townGameServer.TownDataChanged -= Refresh;
		}
		if(gameEngine != null ) {
			// Goes through gameEngine.MissionEngine() again rather than the cached missionEngine
			// field.
			gameEngine.MissionEngine().missionRefreshed -= MissionRefreshed;
			gameEngine.currentTownChangedEvent -= CurrentTownChanged;
		}
	}

	/// <summary>
	/// Click handler for listButton; buttonID is ignored. Stops the flash, opens the dialog, then
	/// requests the world tile at the current own coordinates.
	/// </summary>
	void OpenMissionDialog(int buttonID) {
		Log("MissionListOSD::OpenMissionDialog");
		SetMissionIndicator(false);

		UIManager uiManager = gameEngine.uiManager;
		uiManager.LaunchMissionDialog();
		gameEngine.GetSingleWorldTile(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
	}

	/// <summary>
	/// With no intro dialog assigned nothing happens and introOpened stays false, so the next
	/// refresh tries again.
	/// </summary>
	private void OpenIntroDialog() {
		if(introDialog != null) {
			UIManager uiManager = gameEngine.uiManager;
			uiManager.LaunchDialogLeft(introDialog, name);
			introOpened = true;
		}
	}

	protected void Refresh()	// called on load and when any UI element changes (since we can't know if it affects us)
	{
		Log ("MissionListOSD::Refresh");
		// Visibility follows showTitleOSD and is applied to thisObject.
		if(gUIStateManager.showTitleOSD) {
			visibility = true;
		} else {
			visibility = false;
		}
		thisObject.SetActive(visibility);
	}


	// sets indicator on mission button (list of missions)
	private void SetMissionIndicator(bool flashing) {
		Log("MissionListDialogOSD::SetMissionIndicator: " + flashing);
		// Only the first UISpriteAnimation under the button is used; if there is none, the call
		// does nothing.
		UISpriteAnimation thisSpriteAnimation = listButton.gameObject.GetComponentInChildren<UISpriteAnimation>();
		if(thisSpriteAnimation != null) {
			// Reset before toggling, so a re-enabled flash starts again from its beginning.
			thisSpriteAnimation.Reset();
			thisSpriteAnimation.enabled = flashing;
		}
	}

	// sets indicator on each mission claim and top-level mission button
	private void SetMissionClaimIndicator(int claimCount)
	{	
		Log ("MissionButton - SetMissionClaimIndicator - claimCount is " + claimCount);
		// The badge is shown for any positive count and hidden for zero or less.
		missionsToClaimIndicator.gameObject.SetActive(claimCount > 0); 

		int oldClaimCount = 0;
		// The previous count is parsed back from the label, and an empty label parses as 0. Going
		// from 0 to 2 plays the reward sound once, while a repeated 2 stays silent.
		int.TryParse(missionsToClaimCount.text,out oldClaimCount);
		if(claimCount > 0 && oldClaimCount != claimCount) {
			gameEngine.Audio ().RewardIndication();
		}
		if(claimCount > 0) {
			missionsToClaimCount.text = claimCount.ToString();
		} 
		else {
			// Clearing the label keeps the next parse at 0.
			missionsToClaimCount.text = string.Empty;
		}
	}


	public void SetMissionIndicatorCount() {
	}



	/// <summary>
	/// Called by missionRefreshed and once from Start. It restarts the delayed check, caches the
	/// mission list and may open the intro dialog. It also sets the badge immediately from
	/// MissionsToClaim.
	/// </summary>
	public void MissionRefreshed() {
		missiongClaimCheckedDelayRemaining = missiongClaimCheckedDelay;
		timerRunning = true;
		myMissions = missionEngine.Missions();
		int missionIndex = 0;
		foreach(MissionBase thisMission in myMissions) {
			// The intro opens only for mission "001" in the home town view; other views wait for a
			// later refresh.
			if(thisMission.mission_fullid == "001" && !introOpened && gUIStateManager.state == ViewStates.viewStates.homeTownView) {
				OpenIntroDialog();
			}
			if(thisMission.ReadyToClaim() && thisMission.CanComplete()) {
				missionIndex++;	// another mission ready to be claimed
			}
		}
		SetMissionClaimIndicator(missionEngine.MissionsToClaim());
	}
}
