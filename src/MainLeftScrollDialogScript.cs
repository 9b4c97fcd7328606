/*
 * A left-side panel that slides in to host one of five sub-dialogs and slides out to close. Awake
 * instantiates the sub-dialog prefabs once as children. Each Show method sets activeDialog and the
 * header, then ScrollToOpen activates only the matching child and starts the slide, and
 * right-panel cards are cleared. Update moves the panel by scrollSpeed units per second until it
 * reaches openedX or closedX. After closing, it asks the UI manager to remove this object.
 */
using UnityEngine;

public class MainLeftScrollDialogScript : Popup
{
	public enum ActiveDialog {None, Settings, Missions, Messages, Ranking, Campaign};
	
	/// <summary>
	/// Idle means the panel is at rest. Hiding and Showing drive the slide in Update.
	/// </summary>
	private enum MoveStatus {Idle, Hiding, Showing};
	private MoveStatus moveStatus = MoveStatus.Idle;
	
	/// <summary>
	/// Becomes true only when an opening slide finishes. It stays true during a closing slide and
	/// turns false when that slide completes.
	/// </summary>
	private bool opened = false;
	
	public float scrollSpeed = 25.0f;
	
	/// <summary>
	/// These are the local x positions when off screen to the left and when fully shown. Update
	/// snaps to them at each end.
	/// </summary>
	private float closedX = -870.0f;
	private float openedX = 0.0f;
	
	public ActiveDialog activeDialog = ActiveDialog.None;
	public UILabel dialogHeader;
	
	public GameObject settingsPrefab;
	public GameObject missionPrefab;
	public GameObject messagingPrefab;
	public GameObject rankingPrefab;
	public GameObject campaignPrefab;
	
	private SettingsDialogScript settingsElement;
	private MissionElement missionElement;
	private InboxHeaderListOSD messagingElement;
	private WorldRankDialog rankingElement;
	private CoalitionsDialogScript coalitionsElement;
	private CampaignInfoDialogScript campaignElement;
	
	// Use this for initialization
	void Awake ()
	{
		GuiCoreInit();
		// World view and town view need different GUI setup, chosen from the view state when the
		// panel is created.
		if (gUIStateManager.state == ViewStates.viewStates.worldView)
		{
			GuiWorldViewInit();
		}
		else
			GuiTownViewInit();
		
		settingsElement = NGUITools.AddChild(gameObject, settingsPrefab).GetComponent<SettingsDialogScript>();
		missionElement = NGUITools.AddChild(gameObject, missionPrefab).GetComponent<MissionElement>();
		messagingElement = NGUITools.AddChild(gameObject, messagingPrefab).GetComponent<InboxHeaderListOSD>();
		rankingElement = NGUITools.AddChild(gameObject, rankingPrefab).GetComponent<WorldRankDialog>();
		campaignElement = NGUITools.AddChild(gameObject, campaignPrefab).GetComponent<CampaignInfoDialogScript>();
	}
	
	public void ShowCampaignDialog()
	{
		LogError ("MainLeftScrollDialogScript::ShowCampaignDialog");
		activeDialog = ActiveDialog.Campaign;
		
		dialogHeader.text = Language.Get("%%TITLE_CAMPAIGN");
		
		ScrollToOpen();
				
		RemoveRightPanelCards();		
		
		// Campaign content is initialized after its child has been activated and receives the
		// header label.
		campaignElement.Initialize(dialogHeader);
	}
	
	public void ShowSettingsDialog()
	{
		LogError ("MainLeftScrollDialogScript::Showing settings dialog");
		activeDialog = ActiveDialog.Settings;
		
		dialogHeader.text = Language.Get("%%TITLE_SETTINGS");
		
		ScrollToOpen();
		
		RemoveRightPanelCards();
	}
	
	public void ShowMissionDialog()
	{
		Log ("MainLeftScrollDialogScript::Showing missions dialog");
		
		activeDialog = ActiveDialog.Missions;
		
		dialogHeader.text = Language.Get("%%NAME_MISSIONTITLE", "Missions");
		
		ScrollToOpen();
		
		RemoveRightPanelCards();
	}
	
	public void ShowMessagingDialog(string receiver, uint id)
	{
		Log ("MainLeftScrollDialogScript::Showing messaging dialog");
		activeDialog = ActiveDialog.Messages;
		
		dialogHeader.text = Language.Get("%%NAME_MESSAGETITLE");
		
		ScrollToOpen();
		
		// The receiver name and id go to the inbox after the messages child has been activated.
		messagingElement.SetNewReceiver(receiver, id);
		RemoveRightPanelCards();
		
	}
	
	public void ShowRankingDialog()
	{
		Log ("MainLeftScrollDialogScript::Showing ranking dialog");
		activeDialog = ActiveDialog.Ranking;
		
		dialogHeader.text = Language.Get("%%TITLE_RANKING");
		
		ScrollToOpen();
		
		RemoveRightPanelCards();
	}
	
	private void RemoveRightPanelCards()
	{
		gameEngine.uiManager.RemovePlayerCard();
		gameEngine.uiManager.RemoveCoalitionCard();
		gameEngine.uiManager.RemoveMessageContext();	
	}
	
	private void ScrollToOpen()
	{
		// Only the child matching activeDialog stays active. With None, all five are hidden.
		rankingElement.gameObject.SetActive(activeDialog == ActiveDialog.Ranking);
		
		messagingElement.gameObject.SetActive(activeDialog == ActiveDialog.Messages);
		
		settingsElement.gameObject.SetActive(activeDialog == ActiveDialog.Settings);
		
		missionElement.gameObject.SetActive(activeDialog == ActiveDialog.Missions);
		
		campaignElement.gameObject.SetActive(activeDialog == ActiveDialog.Campaign);
		
		LogError ("MainDialog position is " + transform.localPosition.ToString());
		// When already open only the child panel changes and the position is not reset; a closing
		// slide in progress is turned back into an opening slide from where it is.
		if (opened == false)
		{
			transform.localPosition = new Vector3(closedX, transform.localPosition.y, transform.localPosition.z);
			moveStatus = MoveStatus.Showing;
		}
		else if (moveStatus == MoveStatus.Hiding)
			moveStatus = MoveStatus.Showing;
	}
	
	// Closes dialog
	public void CloseDialog()
	{
		// A panel that has not finished opening keeps its motion, but right-panel cards are still
		// removed.
		if (opened == true)
			moveStatus = MoveStatus.Hiding;
		
		RemoveRightPanelCards();
	}
	
	void Update () 
	{
		// Scrolling dialog right (showing)
		if (moveStatus == MoveStatus.Showing)
		{
			// With scrollSpeed at 25, the 870-unit slide from closedX takes about 34.8 seconds.
			transform.localPosition += Vector3.right * (Time.deltaTime * scrollSpeed);
			
			// Opening ends as soon as x passes 0.5, so the last frame can overshoot before the
			// snap below.
			if (transform.localPosition.x > 0.5f)
			{
				LogError("Main dialog fully scrolled open");
				moveStatus = MoveStatus.Idle;
				
				// Snap in place so each end position is the same, just in case
				transform.localPosition = new Vector3(openedX, 
				                                      transform.localPosition.y, 
				                                      transform.localPosition.z);
				opened = true;
			}
		}
		// Scrolling dialog left (being closed totally)
		else if (moveStatus == MoveStatus.Hiding)
		{
			transform.localPosition += Vector3.left * (Time.deltaTime * scrollSpeed);
			
			
			// Closing ends within 0.5 of closedX. For example, x = -869.6 gives -869.6 - (-870) =
			// 0.4.
			if (transform.localPosition.x - closedX < 0.5)
			{
				LogError ("Main dialog fully closed");
				moveStatus = MoveStatus.Idle;
				
				transform.localPosition = new Vector3(closedX,
				                             transform.localPosition.y, 
				                             transform.localPosition.z);
				opened = false;
				
				// Removal waits until the slide completes, so the panel is off screen before it is
				// taken away.
				uiManager.RemoveGuiObject(gameObject);
			}	
		}
	}
	
	void SmallCloseColliderClicked()
	{
		CloseDialog();	
	}
}
