/*
 * Keeps a stack of open dialog GameObjects in popupList, with the top dialog at the end. Launch
 * methods add prefabs under the UIRootPanels panels and push them; some toggle, closing the first
 * stacked entry instead of opening, while AddDialog and LaunchConfirmationDialog hide the previous
 * top so RemoveCurrentDialog can show it again. Escape or End closes the top dialog, or opens
 * logout when nothing is stacked. Right-panel cards and the battle view are tracked in their own
 * fields, outside popupList. SceneChanged fills uiRootPanels, which every launcher needs, and
 * Awake registers this object with GameEngine and keeps it across scene loads.
 */
using UnityEngine;
using System.Collections;

public class UIManager : GameBaseObject
{
	
	public delegate void ConfimationDialogAccepted();					//	Delegate for heroRelease dialog
	public event ConfimationDialogAccepted confimationDialogAcceptedEvent;
	public delegate void RenameDialogAccepted(string name);					//	Delegate for heroRename dialog
	public event RenameDialogAccepted renameDialogAcceptedEvent;
	public delegate void DialogClosed();	//	Delegate for closing the dialog stack
	public event DialogClosed dialogClosedEvent;
	public delegate void removeMeDelegate(GameObject go);
	
	public GameObject mainDialogPrefab;
	public MainLeftScrollDialogScript mainDialogInstance;
	public GameObject mapPopupPrefab;							// Map info popup prefab
	public GameObject armySelectorPrefab;						// Army Selector prefab
	public GameObject cityDialogPrefab;							// City Dialog Prefab
	public GameObject worldTileDialog;							// World Tile Dialog Prefab
	public GameObject inboxDialogPrefab;						// Inbox Dialog Prefab
	public GameObject inboxMessageDetailsPrefab;				// Inbox mesage details Dialog Prefab
	public GameObject inboxPersonalMessagePrefab;				// Inbox mesage to players Dialog Prefab
	public GameObject rankDialogPrefab;							// Rank Dialog Prefab
	public GameObject heroSelectorDialog;						// Hero selector Dialog Prefab
	public GameObject confimationDialog;						// Confimation Dialog Prefab
	public GameObject renameDialog;								// Rename Dialog Prefab
	public GameObject coalitionDialogPrefab;						// Coalition Dialog Prefab
	public GameObject updateAvailableDialog;					// UpdateAvailable Dialog Prefab
	public GameObject sendResourcesDialog;  					// SendResource Dialog Prefab
	public GameObject logOutDialog;								// LogOut Dialog Prefab
	public GameObject renamePlayerDialog;						// RenamePlayer Dialog Prefab
	public GameObject purchaseFailedDialog;						// PurchaseFailed Dialog Prefab
	public GameObject purchaseSuccessDialog;					// PurchaseSuccess Dialog Prefab
	public GameObject purchaseVerifyDialog;						// PurchaseVerify Dialog Prefab
	public GameObject troopSelectorDialog;						// TroopSelector Dialog Prefab
    
	private GameObject coalitionsDialogInstance;					// Instance of Coalition dialog

	public GameObject playerCardPrefab;								// Player Button Context Prefab
	private GameObject openedPlayerCard;							// Instance to remove if another player is pressed
	
	public GameObject messageContextPrefab;							// Message Context Prefab
	private GameObject openedMessageContext;						// Instance to remove if another message is pressed
	
	public GameObject coalitionCardPrefab;							// Coalition Card Prefab
	private GameObject openedCoalitionCard;							// Instance to remove if another coalition is pressed
	
	public GameObject battleViewPrefab;
	GameObject battleViewInstance;									// In-Battle View instantiated prefab instance
	
	public GameObject settingsDialogPrefab;							// Settings Prefab
	public GameObject missionDialogPrefab;							// Mission Dialog Prefab
	
    #region consts
    /// <summary>
    /// Reference resolution for the scale factors set in Start: a screen 2844 pixels wide gives
    /// widthChangePercent 2.0.
    /// </summary>
    public float initScreenWidth = 1422.0f;
    public float initScreenHeight = 888.0f;
	/// <summary>
	/// Read once when the component is created; nothing in this class updates them afterwards.
	/// </summary>
	public float currentScreenWidth = Screen.width;
	public float currentScreenHeigth = Screen.height;
    #endregion
	
	public float widthChangePercent =  1.0F;
    public float heightChangePercent =  1.0F;

	/// <summary>
	/// The last element is the top dialog that Escape, RemoveCurrentDialog and AddDialog act on,
	/// while the toggling launchers only look at index 0.
	/// </summary>
	private ArrayList popupList = new ArrayList();
	private string parentPanelName = "RightPanel";
	
	/// <summary>
	/// Filled by MapObjectSelected and read by LaunchPopup when it builds the map info popup.
	/// </summary>
	int mapx;
	int mapy;
	int scrx;
	int scry;
	
	private Collider _collider;
	
	public UIRootPanels uiRootPanels = null;

	public int _current_x ;
	public int _current_y ;
    
	
	/// <summary>
	/// Name passed to the last LaunchDialogCenter or LaunchDialogLeft call; a second call with the
	/// same non-empty name closes the dialog instead of reopening it. RemoveCurrentDialog clears
	/// it.
	/// </summary>
	string currentlyOpened = string.Empty;

	/// <summary>
	/// The object outlives scene loads, but the panel and camera references that SceneChanged fills
	/// belong to the loaded scene, so they go stale after a load unless SceneChanged is called
	/// again.
	/// </summary>
	void Awake ()
	{
		LogError("UIManager::Awake");
		GameEngine.Instance().uiManager = this;
		
		Object.DontDestroyOnLoad(gameObject);	
		SceneChanged();
	}
	
	void Start()
	{
		
		// Float division because the divisors are floats: a screen 711 pixels wide gives 0.5.
		widthChangePercent = Screen.width / initScreenWidth;
	    heightChangePercent = Screen.height / initScreenHeight;
	}
	
	void OnDestroy()
	{
		// Unsubscribes the camera handler added in SceneChanged and removes any battle view, which
		// also re-enables the top panels while uiRootPanels is set.
		if (zoomInCam != null)
		{
			zoomInCam.GetComponent<ZoomInBehaviour>().cameraStateChangedEvent -= ViewStateChanged;
		}
		RemoveBattleView();
	}
	
	private void Update()
	{
		// Both branches return early while warcasterUnderControl or scoutingInProgress is set, so
		// the back key does nothing during those states.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.End))
		{
			Log("UIManager - Back pressed");
			if (popupList.Count > 0)
			{		
				if ( GameEngine.warcasterUnderControl  || GameEngine.scoutingInProgress)
				{
					return;		
				}
				// An entry that is not a live GameObject is skipped, and the key press then has no
				// effect.
				var obj = popupList[popupList.Count - 1] as GameObject;
				if (obj != null)
				{
					var p = obj.GetComponent<Popup>();
					if (p != null)						
						p.CloseDialog();
					else
						LogError("UIManager::Update - closable dialog was not pop up inherited");
				}		
			}
			else
			{
				if ( GameEngine.warcasterUnderControl  || GameEngine.scoutingInProgress)
				{
					return;		
				}
				LaunchLogoutDialog();
					
			}
		}
	}
	
	GameObject zoomInCam;
	public void SceneChanged ()
	{
		LogError("UIManager::SceneChanged");
		// Needs an object tagged UIRoot that has a UIRootPanels component; every panel the
		// launchers use comes from this lookup.
		uiRootPanels = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootPanels>();
		if ( zoomInCam == null)
			zoomInCam = GameObject.FindGameObjectWithTag("ZoomInCamera");
		// The zoom camera is optional; when it is present, its state changes reach
		// ViewStateChanged.
		if (zoomInCam != null)
		{
			Log("Zoom in cam not null");
			zoomInCam.GetComponent<ZoomInBehaviour>().cameraStateChangedEvent += ViewStateChanged;
		}
	}
	
	void ViewStateChanged(ZoomInBehaviour.CameraState state)
	{
		LogError("UIManager::ViewStateChanged - state: " + state);
		// Zooming in dismisses any open right-panel card; other states leave the cards as they
		// are.
		if (state == ZoomInBehaviour.CameraState.ZOOM_IN)
		{
			RemovePlayerCard();
			RemoveCoalitionCard();
			RemoveMessageContext();
		}
	}

	/// <summary>
	/// Only stores the selection; nothing opens until LaunchPopup reads these values.
	/// </summary>
	public void MapObjectSelected(int map_x, int map_y , int scr_x, int scr_y, Collider col)
	{
		_current_x = map_x;
		_current_y = map_y;
		mapx = map_x;
		mapy = map_y;
		scrx = scr_x;
		scry = scr_y;
		_collider = col;
	}

	/// <summary>
	/// Toggle: with an empty stack it opens the map info popup on the panel found by name;
	/// otherwise it removes the first stacked entry and opens nothing.
	/// </summary>
	void LaunchPopup()
	{
		if (popupList.Count <= 0)
		{		
			GameObject insP = NGUITools.AddChild(GameObject.Find(parentPanelName), mapPopupPrefab);
			popupList.Add(insP);
			MapInfoPopupOSD c = insP.GetComponent<MapInfoPopupOSD>();
			c.Activate(mapx,mapy,scrx,scry,_collider);
		}
		else
		{
			RemoveGuiObject(popupList[0] as GameObject);
		}
	}
	
	/// <summary>
	/// Pushed without hiding the current top; the returned component exposes armySelectedEvent, and
	/// the selector removes itself through RemoveGuiObject.
	/// </summary>
	public ArmyListSelectorOSD LaunchArmySelector()
	{
		GameObject insP = NGUITools.AddChild(uiRootPanels.centerPanel, armySelectorPrefab);
		popupList.Add(insP);
		return insP.GetComponent<ArmyListSelectorOSD>();
	}
	
	public TroopSelectorScript LaunchTroopSelectorDialog(bool hidePanels = true)
	{
		GameObject insP = NGUITools.AddChild(uiRootPanels.centerPanel, troopSelectorDialog);
		
		popupList.Add(insP);
		
		// In this class the hidden panels come back when RemoveCurrentDialog empties the stack, or
		// through SetOSDVisible.
		if( hidePanels )
		{
			uiRootPanels.topPanel.SetActive(false);
			uiRootPanels.bottomLeftPanel.SetActive(false);
			uiRootPanels.bottomRightPanel.SetActive(false);
		}
		
		TroopSelectorScript troopSelector = insP.GetComponent<TroopSelectorScript>();
		
		// If world view, hide names.
		if( GameEngine.Instance().currentLevel == 4 ) {
			GameEngine.Instance().HideShowWorldNames(false);
			troopSelector.dialogClosed += TroopSelectorClosed;
		}
		
		return troopSelector;
	}
	
	public void TroopSelectorClosed()
	{
		// Return back the city names if they were not hidden by the player.
		GameEngine.Instance().HideShowWorldNames(!(PlayerPrefs.GetInt("ShowCityNames", 1) == 0));	
	}
	
	public SendResourcesScript LaunchResourceSelectorDialog()
	{
		GameObject insP = NGUITools.AddChild(uiRootPanels.centerPanel, sendResourcesDialog);
		popupList.Add(insP);
		// Opening the resource dialog dismisses any open right-panel card.
		RemovePlayerCard();
		RemoveCoalitionCard();
		RemoveMessageContext();
		return insP.GetComponent<SendResourcesScript>();
	}
	
	public HeroRecruitDialogScript LaunchHeroSelector(Vector2 destination, bool isRecruit = true)
	{
		GameObject insP = NGUITools.AddChild(uiRootPanels.centerPanel, heroSelectorDialog);
		popupList.Add(insP);
		HeroRecruitDialogScript heroSelector = insP.GetComponent<HeroRecruitDialogScript>();
		heroSelector.isHeroRecruit = isRecruit;
		heroSelector.SetSelectionTarget(HeroRecruitDialogScript.SelectionTarget.Battle);
		heroSelector.HeroSelected(-1, "-1", destination); 
		return heroSelector;
	}

	/// <summary>
	/// Same toggle as LaunchPopup; it returns the new dialog, or null when it closed the first
	/// stacked entry instead.
	/// </summary>
	GameObject LaunchCityDialog()
	{
		GameObject insP = null;
		if (popupList.Count <= 0)
		{		
			insP = NGUITools.AddChild(uiRootPanels.centerPanel, cityDialogPrefab);
			popupList.Add(insP);
		}
		else
		{
			RemoveGuiObject(popupList[0] as GameObject);
		}
		return insP;
	}
	
	void LaunchWorldTileDialog()
	{
		if (popupList.Count <= 0)
		{		
			popupList.Add(NGUITools.AddChild(GameObject.Find(parentPanelName), worldTileDialog));
		}
		else
		{
			RemoveGuiObject(popupList[0] as GameObject);
		}
	}
	/// <summary>
	/// If other dialogs are stacked while the main dialog is missing, all of them are destroyed and
	/// dialogClosedEvent fires first, so a newly created main dialog is always the only stacked
	/// entry.
	/// </summary>
	void LaunchMainDialogInstance ()
	{
		if ((popupList.Count > 0) && (mainDialogInstance == null))
		{
			ClearAllDialogs();
			if( dialogClosedEvent != null )
				dialogClosedEvent();
		}
		
		if (mainDialogInstance == null)
		{
			GameObject insP = NGUITools.AddChild (uiRootPanels.leftPanel, mainDialogPrefab);
			popupList.Add(insP);
			mainDialogInstance = insP.GetComponent<MainLeftScrollDialogScript>();
		}
	}
	
	public void LaunchInboxDialog (string receiver, uint id)
	{
		LogError("Launching settings dialog. Main dialog instance is " + mainDialogInstance + ", receiver: " + receiver);

		LaunchMainDialogInstance();
		// If another section is active, messaging opens. When messaging is already showing, an
		// empty receiver closes the main dialog, and any other receiver shows messaging again for
		// that receiver and id.
		if (mainDialogInstance.activeDialog != MainLeftScrollDialogScript.ActiveDialog.Messages)
		{
			mainDialogInstance.ShowMessagingDialog(receiver, id);
		}
		else if (receiver == string.Empty)
		{
			mainDialogInstance.CloseDialog();
		}
		else
		{
			mainDialogInstance.ShowMessagingDialog(receiver, id);
		}
	}
	
	public void LaunchSettingsDialog ()
	{
		LogError("Launching settings dialog. Main dialog instance is " + mainDialogInstance);
		
		LaunchMainDialogInstance();
		// Settings, ranking, campaign and mission all toggle the same way: show the section if a
		// different one is active, otherwise close the main dialog.
		if (mainDialogInstance.activeDialog != MainLeftScrollDialogScript.ActiveDialog.Settings)
		{
			mainDialogInstance.ShowSettingsDialog();
		}
		else
		{
			mainDialogInstance.CloseDialog();
		}
	}
	
	public void LaunchRankingDialog ()
	{
		LogError("Launching ranking dialog. Main dialog instance is " + mainDialogInstance);
		
		LaunchMainDialogInstance();
		if (mainDialogInstance.activeDialog != MainLeftScrollDialogScript.ActiveDialog.Ranking)
		{
			mainDialogInstance.ShowRankingDialog();
		}
		else
		{
			mainDialogInstance.CloseDialog();
		}
	}
	
	/// <summary>
	/// When a coalition dialog is tracked, RemoveCurrentDialog pops whatever is on top of the stack
	/// and the reference is cleared. Otherwise a new dialog is pushed and opened on the given id.
	/// </summary>
	public void LaunchCoalitionsDialog (ushort id = 10000)
	{
		if (mainDialogInstance != null)
		{
			mainDialogInstance.CloseDialog();
		}
		RemovePlayerCard();
		if (coalitionsDialogInstance != null)
		{
			RemoveCurrentDialog();
			coalitionsDialogInstance = null;
		}
		else
		{
			coalitionsDialogInstance = NGUITools.AddChild(uiRootPanels.centerPanel, coalitionDialogPrefab);
			popupList.Add(coalitionsDialogInstance);
			coalitionsDialogInstance.GetComponent<CoalitionsDialogScript>().OpenCoalitionCard(id);
		}
	}
	
	public void LaunchCampaignInfoDialog()
	{
		LaunchMainDialogInstance();
		if (mainDialogInstance.activeDialog != MainLeftScrollDialogScript.ActiveDialog.Campaign)
		{
			mainDialogInstance.ShowCampaignDialog();
		}
		else
		{
			mainDialogInstance.CloseDialog();
		}
	}
	
	public void LaunchMissionDialog ()
	{
		LogError("Launching mission dialog. Main dialog instance is " + mainDialogInstance);
		
		LaunchMainDialogInstance();
		if (mainDialogInstance.activeDialog != MainLeftScrollDialogScript.ActiveDialog.Missions)
		{
			mainDialogInstance.ShowMissionDialog();
		}
		else
		{
			mainDialogInstance.CloseDialog();
		}
	}
	
	public void LaunchMessageDetailsDialog(InboxMessageData details)
	{
		GameObject inP = NGUITools.AddChild(uiRootPanels.centerPanel, inboxMessageDetailsPrefab);
		inP.GetComponent<MessageDetailsOSD>().SetContent(details);
		popupList.Add(inP);
	}
	
	public void LaunchPersonalMessageDialog(InboxMessageData details)
	{
		GameObject inP = NGUITools.AddChild(uiRootPanels.centerPanel, inboxPersonalMessagePrefab);
		inP.GetComponent<PlayerToPlayerDialog>().SetContent(details);
		popupList.Add(inP);
	}
	
	/// <summary>
	/// Toggle keyed by name. Calling twice with "A" opens the dialog and then closes it; with an
	/// empty name the second call removes the first entry and opens a new dialog.
	/// </summary>
	public void LaunchDialogCenter (GameObject dialog, string name = "")
	{
	    if (popupList.Count <= 0)
	    {
			currentlyOpened = name;
			popupList.Add(NGUITools.AddChild(uiRootPanels.centerPanel, dialog));
	    }
		else
		{
			RemoveGuiObject(popupList[0] as GameObject);
			if (currentlyOpened == name && name != string.Empty)
			{
				currentlyOpened = string.Empty;
				return;
			}
			else
			{
				popupList.Add(NGUITools.AddChild(uiRootPanels.centerPanel, dialog));
				currentlyOpened = name;
			}
		}
	}
	/// <summary>
	/// Same as LaunchDialogCenter but parented to the left panel; both share currentlyOpened, so a
	/// name opened on one side closes on the other.
	/// </summary>
	public void LaunchDialogLeft (GameObject dialog, string name = "")
	{
	    if (popupList.Count <= 0)
	    {
			currentlyOpened = name;
			popupList.Add(NGUITools.AddChild(uiRootPanels.leftPanel, dialog));
	    }
		else
		{
			RemoveGuiObject(popupList[0] as GameObject);
			if (currentlyOpened == name && name != string.Empty)
			{
				currentlyOpened = string.Empty;
				return;
			}
			else
			{
				popupList.Add(NGUITools.AddChild(uiRootPanels.leftPanel, dialog));
				currentlyOpened = name;
			}
		}
	}
	
	/// <summary>
	/// The previous top is hidden so RemoveCurrentDialog can show it again; acceptance reaches
	/// confimationDialogAcceptedEvent through HandleheroDisbandAccepted.
	/// </summary>
	public void LaunchConfirmationDialog(string title, string body)
	{
		GameObject inP = NGUITools.AddChild(uiRootPanels.centerPanel, confimationDialog);
		if (popupList.Count > 0)
		{
			(popupList[popupList.Count - 1] as GameObject).gameObject.SetActive(false);	
		}
		popupList.Add(inP);
		inP.GetComponent<HeroReleaseConfirmationDialog>().description.text = body;
		inP.GetComponent<HeroReleaseConfirmationDialog>().SetTitle(title); 
		inP.GetComponent<HeroReleaseConfirmationDialog>().heroDisbandAccepted += HandleheroDisbandAccepted;
	}
	
	public  void LaunchRenameDialog(string name)
	{
		GameObject inP = NGUITools.AddChild(uiRootPanels.centerPanel, renameDialog);
		popupList.Add(inP);
		// Shifts the dialog 0.1 down world z from where AddChild placed it.
		inP.transform.position = new Vector3 (inP.transform.position.x,inP.transform.position.y,inP.transform.position.z-0.1f);
		inP.GetComponent<HeroNameChangeDialog>().heroNameInput.text = name;
		inP.GetComponent<HeroNameChangeDialog>().heroNameAccepted += HandleheroRenameAccepted;
	}
	
	public void LaunchLogoutDialog()
	{
		// Pops the current top first, which also dismisses any right-panel card.
		RemoveCurrentDialog();
		popupList.Add(NGUITools.AddChild(uiRootPanels.centerPanel, logOutDialog));
	}
	
	public void LaunchRenamePlayerDialog()
	{
		RemoveCurrentDialog();
		popupList.Add(NGUITools.AddChild(uiRootPanels.centerPanel, renamePlayerDialog));
	}
	
	public void LaunchUpdateAvailableDialog()
	{
		// Skipped while the scene at build index 0 is loaded.
		if( Application.loadedLevel != 0 ) {
			RemoveCurrentDialog();
			popupList.Add(NGUITools.AddChild(uiRootPanels.centerPanel, updateAvailableDialog));
		}
	}
	
	/// <summary>
	/// Listeners hear only an acceptance, but the dialog is popped in either case;
	/// HandleheroRenameAccepted follows the same rule.
	/// </summary>
	void HandleheroDisbandAccepted (bool accepted)
	{
		if (accepted && confimationDialogAcceptedEvent != null)
		{
			confimationDialogAcceptedEvent();
		}
		RemoveCurrentDialog();
	}
	
	void HandleheroRenameAccepted (bool accepted, string name)
	{
		if (accepted && renameDialogAcceptedEvent != null)
		{
			renameDialogAcceptedEvent(name);
		}
		RemoveCurrentDialog();
	}
	
	/// <summary>
	/// Removes the given entry wherever it sits, then re-enables the new top only if it has a
	/// BaseBuildingDialogScriptV2. Unlike RemoveCurrentDialog, it never restores the hidden panels
	/// or clears cards.
	/// </summary>
	public void RemoveGuiObject(GameObject go)
	{
		
		popupList.Remove(go);
		Destroy(go);
		if(popupList.Count > 0)
		{
			
			LogError("popupList.Count > 0");
			var obj = popupList[popupList.Count - 1] as GameObject;
			if (obj != null)
			{
				LogError("obj != null");
				BaseBuildingDialogScriptV2 baseDialog = obj.GetComponent<BaseBuildingDialogScriptV2>();
				if (baseDialog != null)
				{
					LogError("baseDialog != null");
					obj.SetActive(true);										
				}					
			}
		}
	}
	
	/// <summary>
	/// Returns the live list, not a copy, so changes made by callers alter the stack.
	/// </summary>
	public ArrayList DialogList ()
	{
		return popupList;
	}
	
	/// <summary>
	/// Cards are removed only when a dialog was actually popped; once the stack is empty, the top
	/// and bottom panels are re-enabled.
	/// </summary>
	public void RemoveCurrentDialog(bool removeRightPanelCards = true)
	{
		Log("UIManager::RemoveCurrentDialog");
		int cnt = popupList.Count;
		currentlyOpened = string.Empty;
		LogError("UIManager::RemoveCurrentDialog - count is " + cnt);

		if (cnt  > 0)
		{
			GameObject go = (GameObject)popupList[cnt-1];
			popupList.Remove(go);
			Destroy(go);
			cnt--;
			if (removeRightPanelCards)
			{
				RemoveMessageContext();
				RemoveCoalitionCard();
				RemovePlayerCard();
			}
		}
		
		if(cnt > 0)
		{
			LogError("TownUIManager::RemoveCurrentDialog - Still have " + cnt + " dialogs");
			GameObject go = (GameObject)popupList[cnt-1];
			go.SetActive(true); //it has been disabled by previous dialog pressed
		}
		else
		{	
			uiRootPanels.topPanel.SetActive(true);
			uiRootPanels.bottomLeftPanel.SetActive(true);
			uiRootPanels.bottomRightPanel.SetActive(true);
		}
	}

    /// <summary>
    /// Removes the first stacked entry, if any.
    /// </summary>
    public void ReactPanning()
    {
        if (popupList.Count >= 1)
        {
            RemoveGuiObject(popupList[0] as GameObject);
        }
    }
	
	private RndErrorScreen errorScreen;

	/// <summary>
	/// Does nothing in release builds. Only one error screen exists at a time; it sits outside
	/// popupList at local z -10.
	/// </summary>
	public void LaunchErrorDialog (string error)
	{
		if (GameEngine.Instance().IsReleaseBuild()) return;
		
		if(errorScreen !=null)
		{
			Log("errorScreen not null");
			Destroy(errorScreen.gameObject);
		}
		errorScreen = NGUITools.AddChild(uiRootPanels.centerPanel, GameEngine.Instance().rndErrorScreen).GetComponent<RndErrorScreen>();
		errorScreen.gameObject.transform.localPosition = new Vector3(errorScreen.gameObject.transform.localPosition.x, errorScreen.gameObject.transform.localPosition.y, -10f);
		errorScreen.SetMessage (error);
	}
	
	/// <summary>
	/// Keeps a single player card on the right panel, reusing one that is already open, and first
	/// closes the message and coalition cards; the other two card launchers follow the same
	/// pattern.
	/// </summary>
	public PlayerCardScript LaunchPlayerCard()
	{
		RemoveMessageContext();
		RemoveCoalitionCard();
		if (openedPlayerCard == null)
		{
			openedPlayerCard = NGUITools.AddChild(uiRootPanels.rightPanel, playerCardPrefab);
		}	
		return openedPlayerCard.GetComponent<PlayerCardScript>();
	}
	
	public MessageContextMenuScript LaunchMessageContext()
	{
		RemovePlayerCard();
		RemoveCoalitionCard();
		if (openedMessageContext == null)
		{
			openedMessageContext = NGUITools.AddChild(uiRootPanels.rightPanel, messageContextPrefab);
		}	
		return openedMessageContext.GetComponent<MessageContextMenuScript>();
	}
	
	public void RemovePlayerCard()
	{
		if( openedPlayerCard != null )
		{
			Destroy(openedPlayerCard);
			openedPlayerCard = null;
		}
	}
	
	public void RemoveMessageContext()
	{
		if (openedMessageContext != null)
		{
			Destroy(openedMessageContext);
			openedMessageContext = null;
		}
	}
	
	public CoalitionCardScript LaunchCoalitionCard()
	{
		RemovePlayerCard();
		RemoveMessageContext();
		if (openedCoalitionCard == null)
		{
			openedCoalitionCard = NGUITools.AddChild(uiRootPanels.rightPanel, coalitionCardPrefab);
		}	
		return openedCoalitionCard.GetComponent<CoalitionCardScript>();
	}
	
	public void RemoveCoalitionCard()
	{
		if (openedCoalitionCard != null)
		{
			Destroy(openedCoalitionCard);
			openedCoalitionCard = null;
		}
	}
	
	public bool IsMessagingOpen()
	{
		if (mainDialogInstance == null)
		{
			return false;
		}
		return mainDialogInstance.activeDialog == MainLeftScrollDialogScript.ActiveDialog.Messages;
	}
	
	public PurchaseFailedDialogScript LaunchPurchaseFailedDialog()
	{
		return AddDialog(purchaseFailedDialog).GetComponent<PurchaseFailedDialogScript>();
	}

	public PurchaseSuccessDialogScript LaunchPurchaseSuccessDialog()
	{
		return AddDialog(purchaseSuccessDialog).GetComponent<PurchaseSuccessDialogScript>();
	}
	
	public PurchaseVerifyDialogScript LaunchPurchaseVerifyDialog()
	{
		return AddDialog(purchaseVerifyDialog).GetComponent<PurchaseVerifyDialogScript>();
	}

	/// <summary>
	/// Stacks with no limit: the previous top is deactivated, and RemoveCurrentDialog reactivates
	/// it on close. The purchase dialog launchers go through here.
	/// </summary>
	public GameObject AddDialog (GameObject dialogPrefab)
	{
		if (popupList.Count > 0)
		{
			GameObject go = (GameObject)popupList[popupList.Count - 1];
			go.SetActive(false);
		}
		
		GameObject insP = NGUITools.AddChild(uiRootPanels.centerPanel, dialogPrefab);
		popupList.Add(insP);
		
		return insP;
	}

	/// <summary>
	/// Destroys entries from the front with one recursive call per dialog; it leaves the panels,
	/// cards and currentlyOpened alone.
	/// </summary>
	public void ClearAllDialogs ()
	{
		if (popupList.Count > 0)
		{
			GameObject go = (GameObject)popupList[0];
			popupList.Remove(go);
			Destroy(go);
			ClearAllDialogs();
		}
	}
	
	/// <summary>
	/// Covers every panel except centerPanel, which holds most dialogs and the battle view.
	/// </summary>
	public void SetOSDVisible (bool visible)
	{
		uiRootPanels.topLeftPanel.SetActive(visible);
		uiRootPanels.topPanel.SetActive(visible);
		uiRootPanels.topRightPanel.SetActive(visible);

		uiRootPanels.rightPanel.SetActive(visible);

		uiRootPanels.bottomRightPanel.SetActive(visible);
		uiRootPanels.bottomLeftPanel.SetActive(visible);

		uiRootPanels.leftPanel.SetActive(visible);
	}
	
	/// <summary>
	/// Hides the top panels on each call and reuses any existing view; the view is not pushed to
	/// popupList, so Escape and RemoveCurrentDialog never close it.
	/// </summary>
	public BattleViewUI OpenBattleView()
	{
		uiRootPanels.topPanel.SetActive(false);
		uiRootPanels.topLeftPanel.SetActive(false);
		uiRootPanels.topRightPanel.SetActive(false);
		if (battleViewInstance != null)
		{
			return battleViewInstance.GetComponent<BattleViewUI>();
		}
		battleViewInstance = NGUITools.AddChild(uiRootPanels.centerPanel, battleViewPrefab);		
		return battleViewInstance.GetComponent<BattleViewUI>();
	}
	
	public void RemoveBattleView()
	{
		// Checked because OnDestroy also calls this.
		if (uiRootPanels != null)
		{
			uiRootPanels.topPanel.SetActive(true);
			uiRootPanels.topLeftPanel.SetActive(true);
			uiRootPanels.topRightPanel.SetActive(true);
		}
		if (battleViewInstance != null)
		{
			Destroy(battleViewInstance);
			battleViewInstance = null;
		}
	}
	
}
