/*
 * Shows a list of countdown rows: one for a running scout spell, and one for each army or caravan
 * in the hero queue. The player can also slide the list out of view. SetText destroys and rebuilds
 * every row whenever armies, the view, the language, the town or the spell state change.
 * UpdateTable, driven by the one-second game tick, only refreshes the times and names of existing
 * rows, and drops the spell row when it runs out. Both share currentItems and listCount, and
 * skipUpdate keeps the tick away from the list while SetText rebuilds it. ToggleHide sets a target
 * position, and Update then scrolls the container toward it frame by frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GlobalCountDownOSD : OSD
{
	/// <summary>
	/// Row ids handed back by a row's click event. LaunchActionSummaryDialog compares the id with
	/// the two caravan ids to choose between the garrison or actions summary and the marketplace or
	/// caravan view.
	/// </summary>
	private const string INCOMING = "Incoming";
	private const string OUTGOING = "Outgoing";
	private const string INCOMING_CARAVAN = "Incoming_Caravan";
	private const string OUTGOING_CARAVAN = "Outgoing_caravan";
	private HeroEngine heroEngine;
	public UITable moveTable;
	public GameObject heroPrefab;
	public GameObject spellPrefab;
	public UISprite backgroung;
	public UISprite backgroundHandle;
	public GameObject emptyBackgroundHandle;
	public GameObject actionSummaryDialog;
	public GameObject caravanActionsDialog;
	public float scrollSpeed = 0.01f;
	/// <summary>
	/// Rows in creation order: the spell row first if there is one, then one row per qualifying
	/// army. Only the first listCount rows are active.
	/// </summary>
	private List<CountdownItemBaseObject> currentItems = new List<CountdownItemBaseObject> ();
	private Vector3 backGroundLocalScale;
	private Vector3 backgroundHandleOriginalPosition;
	public PurchaseScrollDownOSD purchaseDialog;
	/// <summary>
	/// True while a town dialog is open. SetText then ends with the whole panel hidden.
	/// </summary>
	bool zoomedIn = false;

	/// <summary>
	/// True when the list is slid away. It is mirrored into gameEngine.leftCountdownHidden so Start
	/// can restore it.
	/// </summary>
	bool isHidden;
	public UISprite hideIconOpen;
	public UISprite hideIconClosed;
	
	private UIAnchor anchor;
	public GameObject container;
	/// <summary>
	/// Height of one row: the first row's statusBGIcon y scale, or 32 when it has none. It is
	/// multiplied by listCount both to size the background and to set the hide offset.
	/// </summary>
	float itemLossyScaleY;
	float itemLossyScaleYMargin;
	/// <summary>
	/// Number of active rows, capped at 15 by SetText.
	/// </summary>
	int listCount;
	bool skipUpdate = false;
	/// <summary>
	/// Position at which Update stops the container during a hide or show slide.
	/// </summary>
	Vector3 targetPosition;
	/// <summary>
	/// Idle lets ToggleHide start a new slide. Hiding and Showing make Update move the container
	/// every frame.
	/// </summary>
	private enum MoveStatus
	{
		Idle,
		Hiding,
		Showing
	}
	private MoveStatus moveStatus;
		
	/// <summary>
	/// Subscribes SetText to each source that can change the set of rows. In town view it also
	/// hooks town dialog open and close to ZoomedIn and ZoomedOut. The hero events are attached
	/// after the first SetText, and the rows are built once more at the end.
	/// </summary>
	void Start()
	{
		GuiCoreInit();
		
		anchor = GetComponent<UIAnchor>();

		if (gUIStateManager.state == ViewStates.viewStates.worldView) {
			GuiWorldViewInit();
		}
		else {
			GuiTownViewInit();
			TownUIManager townUIManager = townGameServer.GetComponent<TownUIManager>();
			townUIManager.dialogLaunchedEvent += ZoomedIn;
			townUIManager.dialogClosedEvent += ZoomedOut;
		}
		
		heroEngine = gameEngine.GetComponent<HeroEngine> ();
		gameEngine.gameTime.OneSecChanged += UpdateTable;
		
		gUIStateManager.GUIViewChanged += SetText;
		LanguageWrapper.languageChangedEvent += SetText;
		// Captured before the first SetText, because every rebuild resets the background to these
		// values and then grows it for the current row count.
		backGroundLocalScale = backgroung.transform.localScale;
		backgroundHandleOriginalPosition = backgroundHandle.transform.localPosition;
		SetText ();
		
		heroEngine.armyListUpdatedEvent += SetText;
		heroEngine.Queue ().newArmyAddedEvent += SetText;
		heroEngine.Queue ().armyRemovedEvent += SetText;
		heroEngine.Queue ().armyStateChangedEvent += SetText;
		gameEngine.PlayerDetails().spellCastStatusChanged += HandlespellCastStatusChanged;
		gameEngine.topLefthintsVisibleChangedEvent += HandleTopLeftHintsVisibility;
		
		gameEngine.GetComponent<WorldTownEngine> ().currentTownChanged += SetText;
		
		// Set the initial state of the toggle
		if (gameEngine.leftCountdownHidden)
		{
			// isHidden starts false, so this flips it to true and starts the hide slide. It runs
			// after SetText, so listCount is already known.
			ToggleHide();
		}

		HandlespellCastStatusChanged (false);
	}

	/// <summary>
	/// Counts every row, including the inactive ones past the cap of 15.
	/// </summary>
	public int CurrentItemCount()
	{
		return currentItems.Count;
	}
	
	private void HandlespellCastStatusChanged(bool emitting)
	{
		SetText ();
	}
	
	private void HandleTopLeftHintsVisibility(bool visible)
	{
	}
	
	/// <summary>
	/// The flag is set before SetText so that the rebuild finishes with the panel hidden.
	/// </summary>
	private void ZoomedIn()
	{
		zoomedIn = true;
		SetText ();
	}
	
	private void ZoomedOut()
	{
		zoomedIn = false;
		SetText ();
	}
	
	/// <summary>
	/// Called with a row's id when that row is clicked. If a Landscape object with a TownGameServer
	/// exists (town view), it flags the first garrison or marketplace building to open its actions
	/// view and zooms into it. If the town has no such building, nothing happens. Without a town
	/// server, it opens the actions summary or caravan dialog as a popup instead.
	/// </summary>
	public void LaunchActionSummaryDialog (string id)
	{
		TownGameServer townGameServer = null;
		GameObject landScape = GameObject.FindGameObjectWithTag ("Landscape");
		if (landScape != null) {
			townGameServer = landScape.GetComponent <TownGameServer>();
		}
		
		if (townGameServer != null) {
			if (id != INCOMING_CARAVAN && id != OUTGOING_CARAVAN) {
		
			ArrayList armyList = townGameServer.FindBuildings ((int)Definitions.Type.BLD_GARRISON);
			if (armyList.Count > 0) {
				GarrisonDetails details = ((BuildingBehavior)armyList [0]).Details () as GarrisonDetails;
				details.launchActionsSummary = true;

				if (id == INCOMING) {
					details.currentActionList = ActionsSummaryScript.ListFilter.Incoming;
				} else if (id == OUTGOING) {
					details.currentActionList = ActionsSummaryScript.ListFilter.Outgoing;
				} else {
					details.currentActionList = ActionsSummaryScript.ListFilter.All;
				}
				
				// The current dialog is removed before zooming, so the building view is not opened
				// on top of it.
				_uiManager.RemoveCurrentDialog (true);
				((BuildingBehavior)(armyList [0])).ZoomIn ();
			}
			} else {
				ArrayList caravanMarketList = townGameServer.FindBuildings ((int)Definitions.Type.BLD_MARKETPLACE);
				if (caravanMarketList.Count > 0) {
					MarketPlaceDetails details = ((BuildingBehavior)caravanMarketList [0]).Details () as MarketPlaceDetails;
					details.launchCaravanActions = true;
					// True only for INCOMING_CARAVAN, so an OUTGOING_CARAVAN row opens the
					// outgoing side.
					details.showIncoming = (id == INCOMING_CARAVAN);
					
					_uiManager.RemoveCurrentDialog (true);
					((BuildingBehavior)(caravanMarketList [0])).ZoomIn ();
				}
			}
		}	
		else {
			// launch summary
			if (id != INCOMING_CARAVAN && id != OUTGOING_CARAVAN) {
				GameObject dialog = _uiManager.AddDialog (actionSummaryDialog);
				ActionsSummaryScript script = dialog.GetComponent<ActionsSummaryScript> ();
				// The close handler removes whichever dialog is current at that moment.
				script.dialogClosedEvent += CloseActionsSummary;
			} else {
				GameObject dialog = _uiManager.AddDialog (caravanActionsDialog);
				CaravanActivitiesDialog script = dialog.GetComponent<CaravanActivitiesDialog>();
				script.dialogClosedEvent += CloseActionsSummary;
			}
		}
	}
	
	void CloseActionsSummary ()
	{
		_uiManager.RemoveCurrentDialog (true);
	}
	
	/// <summary>
	/// Detaches the handlers that Start attached. The town UI unsubscription sits in a try whose
	/// catch ignores any exception, since Start only subscribed it in town view.
	/// </summary>
	void OnDestroy()
	{
		if (gameEngine != null) {
			gameEngine.gameTime.OneSecChanged -= UpdateTable;
			gameEngine.PlayerDetails().spellCastStatusChanged -= HandlespellCastStatusChanged;
			gameEngine.topLefthintsVisibleChangedEvent -= HandleTopLeftHintsVisibility;

			gameEngine.GetComponent<WorldTownEngine> ().currentTownChanged -= SetText;
		}
		LanguageWrapper.languageChangedEvent -= SetText;
		if (gUIStateManager != null) {
			gUIStateManager.GUIViewChanged -= SetText;
		}
		if (heroEngine != null) {
			heroEngine.heroListUpdateEvent -= SetText;
			heroEngine.armyListUpdatedEvent -= SetText;
			heroEngine.Queue ().newArmyAddedEvent -= SetText;
			heroEngine.Queue ().armyRemovedEvent -= SetText;
			heroEngine.Queue ().armyStateChangedEvent -= SetText;
		}

		try {
			TownUIManager townUIManager = townGameServer.GetComponent<TownUIManager>();
			townUIManager.dialogLaunchedEvent -= ZoomedIn;
			townUIManager.dialogClosedEvent -= ZoomedOut;
		} catch (System.Exception) {
		}

		}
	
	/// <summary>
	/// SetText switches this object on and off, so the table is laid out again each time the panel
	/// is re-enabled.
	/// </summary>
	void OnEnable ()
	{
		LogError ("GlobalCountDownOSD::OnEnable");
		if (moveTable != null)
		{
			moveTable.Reposition();
		}
	}
	
	/// <summary>
	/// Runs each game second, but only while the panel is visible and no rebuild is in progress.
	/// Each army row is matched to its queue entry by army id and owner, and gets that entry's time
	/// and target name. Both are blanked once the arrival time is not above zero. Afterwards the
	/// cap is applied again, so only the first listCount rows stay active.
	/// </summary>
	private void UpdateTable ()
	{
		if (visibility && !skipUpdate)
		{
			int i;

			for (i = 0; i < currentItems.Count; i++)
			{
				HeroMoveCountdown hero = currentItems[i] as HeroMoveCountdown;
				if (hero != null)
				{
					foreach (ArmyDetails army in heroEngine.Queue().ArmyQueue())
					{
						if (hero.heroId == army.armyData.armyId && hero.ownedId == army.OwnerId())
						{
							if (army.armyData.timeAtDestination > 0)
							{
								hero.timeLabel.text = army.TimeRemainingString();
								// This is the row's own name field, not the game object's name.
								// UpdateName copies it into the label.
								hero.name = army.targetPlayer;

								// Enemy rows get their status icon refreshed every tick, so a
								// change of attack state shows up. Player rows keep the state set
								// when the row was built.
								if (!army.isPlayerArmy)
								{
									hero.isEnemyArmy = true;
									hero.SetStatusType(army.armyData.state);
								}

								hero.UpdateName();
							}
							else
							{
								hero.timeLabel.text = string.Empty;
								hero.name = string.Empty;
							}

							break;
						}
					}
				}

				SpellCastCountdown spellCast = currentItems[i] as SpellCastCountdown;
				if (spellCast != null)
				{					
					spellCast.namelabel.text = Language.Get("%%TITLE_AUTOSCOUT_RUNNING");
					TimeSpan time = TimeSpan.FromSeconds(gameEngine.RemainingTime(gameEngine.PlayerDetails().spellCastReadyAt));
					if (time.TotalSeconds <= 0)
					{
						spellCast.gameObject.SetActive(false);
						currentItems.RemoveAt(i);
						// Steps the index back so the row that shifted into slot i is not skipped.
						// For example, removing slot 0 of 3 moves the old slot 1 into slot 0, and
						// the loop checks it next.
						--i;

						spellCast.gameObject.transform.parent = null;
						UnityEngine.Object.Destroy(spellCast.gameObject);

						moveTable.Reposition();
					}
					else
					{
						// Whole days are folded into the hours, so 1 day 2 hours 5 minutes passes
						// 26 as the hour value.
						spellCast.timeLabel.text = string.Format(LanguageWrapper.GetShortTimeFormat(), time.Hours + (time.Days * 24), time.Minutes, time.Seconds);
					}
				}

			}

			// listCount is left unchanged after a spell row is removed. With 16 rows and a cap of
			// 15, removing the spell row lets the former 16th row become active.
			for (i = 0; i < currentItems.Count; i++)
			{
				if (currentItems[i] != null)
				{
					if (i < listCount)
					{
						currentItems[i].gameObject.SetActive(true);
					}
					else
					{
						currentItems[i].gameObject.SetActive(false);
					}
				}
				else if (currentItems[i].gameObject.transform.parent == null)
				{
					LogError("GlobalCountdownOSD::UpdateTable - null item found");
				}
			}

			moveTable.Reposition();
		}
	}
	
	/// <summary>
	/// Destroys and rebuilds every row. A scout spell row comes first if the spell is not yet two
	/// seconds past its ready time. Then each queued army whose state is neither STATE_PERSISTENT
	/// nor STATE_PLAYER_YGGDRASIL gets a row, skipping duplicates by army id and owner. Next it
	/// resets and grows the background for the active count and shifts a hidden container by the
	/// change in rows. Last it decides visibility: hidden while the purchase dialog is open, while
	/// zoomed in, or when no row was added.
	/// </summary>
	private void SetText ()
	{
		Log ("GlobalCountdownOsd::SetText");
		// Kept so the hidden container can be moved by the difference once the new count is known.
		int previousListCount = listCount;
		if (moveTable == null) {
			return;
		}

		// Stops UpdateTable from walking currentItems during the rebuild. It is cleared at the end
		// only when the purchase dialog is closed.
		skipUpdate = true;
		
		for (int i = 0; i < currentItems.Count; i++) {
			currentItems[i].gameObject.SetActive(false);
			// Rows are detached before Destroy. Destroy only takes effect at the end of the frame,
			// and without detaching, the Reposition call later in this method would still lay out
			// the old rows.
			currentItems[i].transform.parent = null;
			UnityEngine.Object.Destroy(currentItems[i].gameObject);
		}
		currentItems.Clear ();
		
		if (backgroung != null)
		{
			backgroung.transform.localScale = backGroundLocalScale;
			backgroundHandle.transform.localPosition = backgroundHandleOriginalPosition;
		}
	
		visibility = true;

		thisObject.SetActive (visibility);

		int listSize = 0;

		// The +2 lets a rebuild add the row up to two seconds after the ready time. The next
		// UpdateTable tick then removes it, because its own remaining time is zero or less.
		if (gameEngine.PlayerDetails().spellCastId > 0 && gameEngine.RemainingTime(gameEngine.PlayerDetails().spellCastReadyAt + 2) > 0)
		{
			TimeSpan time = TimeSpan.FromSeconds(gameEngine.RemainingTime(gameEngine.PlayerDetails().spellCastReadyAt));
			// Only the scout spell gets a row. Any other spell id adds nothing.
			switch ((GameEngineLib.EnumSpellIds)gameEngine.PlayerDetails().spellCastId)
			{
			case GameEngineLib.EnumSpellIds.g_SPELL_SCOUT:
			{
				GameObject spell = NGUITools.AddChild(moveTable.gameObject, spellPrefab);
				SpellCastCountdown spellScript = spell.GetComponent<SpellCastCountdown>();
				listSize++;
				spellScript.timeTicksRemaining = gameEngine.PlayerDetails().spellCastReadyAt;
				spellScript.gameObject.name = gameEngine.PlayerDetails().spellCastReadyAt.ToString();
				spellScript.namelabel.text = Language.Get("%%TITLE_AUTOSCOUT_RUNNING");
				spellScript.timeLabel.text = string.Format(LanguageWrapper.GetShortTimeFormat(), time.Hours + (time.Days * 24), time.Minutes, time.Seconds);
				
				currentItems.Add(spellScript);
				break;
			}
			}
		}
	
		ArrayList armyList = heroEngine.Queue().ArmyQueue();
		int ctr;
		for (ctr = 0; ctr < armyList.Count; ctr++)
		{
			ArmyDetails army = (ArmyDetails)armyList[ctr];

			if (army.armyData.state != (byte) GameEngineLib.MobileStates.STATE_PERSISTENT && army.armyData.state != (byte) GameEngineLib.MobileStates.STATE_PLAYER_YGGDRASIL)
			{
				// Guards against the queue holding the same army id and owner twice. Only the
				// first such entry gets a row.
				int CurrentItemExists = currentItems.FindIndex(delegate(CountdownItemBaseObject objCmp)
				{
					HeroMoveCountdown lCmp = objCmp as HeroMoveCountdown;
					if (lCmp == null)
					{
						return false;
					}
					return lCmp.heroId.Equals(army.armyData.armyId) && lCmp.ownedId.Equals(army.OwnerId());
				}
				);
				
				if (CurrentItemExists < 0)
				{
					listSize++;
					GameObject hero = NGUITools.AddChild(moveTable.gameObject, heroPrefab);
					HeroMoveCountdown heroScript = hero.GetComponent<HeroMoveCountdown>();
					heroScript.itemClickedEvent += LaunchActionSummaryDialog;
					if (!army.IsCaravan ()) {
						// Returning player armies and all foreign armies count as incoming. Every
						// other player army is outgoing. The same rule applies to caravans.
						if (army.isReturning || !army.isPlayerArmy) {
							heroScript.id = INCOMING;
						}
						else {
							heroScript.id = OUTGOING;
						}
					} else {
						if (army.isReturning || !army.isPlayerArmy) {
							heroScript.id = INCOMING_CARAVAN;
						}
						else {
							heroScript.id = OUTGOING_CARAVAN;
						}
					}
					heroScript.heroId = army.armyData.armyId;
					heroScript.ownedId = army.OwnerId();
					heroScript.timeOfArrival = army.armyData.timeAtDestination;
					heroScript.originX = army.armyData.startX;
					heroScript.originY = army.armyData.startY;
					heroScript.targetX = army.armyData.destinationX;
					heroScript.targetY = army.armyData.destinationY;
					heroScript.timeTicksRemaining = army.armyData.timeAtDestination;
					heroScript.gameObject.name = army.armyData.timeAtDestination.ToString();
					string opponentName = heroScript.mode;
					string timeRemaining = army.TimeRemainingString();

					if (army.isPlayerArmy)
					{
						heroScript.isReinforce = army.isReinforcement;
						heroScript.isReturning = army.isReturning;
						heroScript.SetStatusType(army.armyData.state);
					}
					else
					{
						heroScript.isEnemyArmy = true;
						heroScript.SetStatusType(army.armyData.state);
						if (!army.IsCaravan ()) {
							// Foreign non-caravan rows get both labels in the error color. Foreign
							// caravans keep the default label colors.
							heroScript.namelabel.GetComponent<UIFontStyle> ().SetColor (UIFontStyle.ErrorFontColorDark (), false);
							heroScript.timeLabel.GetComponent<UIFontStyle> ().SetColor (UIFontStyle.ErrorFontColorDark (), false);
						}
					}
					
					string heroName = string.Empty;
					// An army with an empty name shows a run of spaces. Otherwise the row shows
					// the target player, not the army name.
					if (army.armyName == string.Empty)
					{
						heroName = "        ";
					}
					else
					{
						heroName = army.targetPlayer;

					}
					heroScript.mode = string.Empty;
					heroScript.name = heroName;
					heroScript.UpdateName();
					
					
					heroScript.timeLabel.text = timeRemaining;
					
					currentItems.Add(heroScript);
				}
			}
		}
		moveTable.Reposition();

		// For example, 20 new army rows plus a spell row give a listSize of 21 and a listCount of
		// 15.
		listCount = listSize <= 15 ? listSize : 15;

		// Rows past the cap stay in currentItems but inactive, so UpdateTable keeps their times
		// current.
		if (listCount < currentItems.Count)
		{
			for (var i = listCount; i < currentItems.Count; i++)
			{
				currentItems[i].gameObject.SetActive(false);
			}
		}
		// The background grows only for two or more rows; with exactly one row the original size
		// stays. Example: 4 rows at height 32 add 128 to the x scale and move the handle down by
		// 128.
		if(listCount > 1)
		{
				itemLossyScaleYMargin = 0;
				if (currentItems[0].statusBGIcon != null)
				{
					itemLossyScaleY = currentItems[0].statusBGIcon.transform.localScale.y;
				}
				else
				{
					itemLossyScaleY = 32;
				}
				
				backgroung.transform.localScale += new Vector3(listCount * (itemLossyScaleY - itemLossyScaleYMargin), 0f, 0f);
				backgroundHandle.transform.localPosition += new Vector3(0f, listCount * -(itemLossyScaleY - itemLossyScaleYMargin), 0f);
		}
		
		if (isHidden)
		{
			// While hidden, the container is shifted by the change in row height so it stays fully
			// off-screen, e.g. 3 to 5 rows at 32 moves it up by 64, and 3 to 1 moves it down by 64.
			container.transform.localPosition = new Vector3(container.transform.localPosition.x, container.transform.localPosition.y + ((listCount-previousListCount) * itemLossyScaleY), container.transform.localPosition.z);
		}

		// While the purchase dialog is open the panel stays hidden and skipUpdate stays set, so
		// ticks do nothing until a later rebuild happens with the dialog closed.
		if(purchaseDialog.opened)
		{
			LogError("purchaseDialog.opened");
			visibility = false;
			thisObject.SetActive (visibility);
		}
		else
		{
			skipUpdate = false;
			if (listSize <= 0 || zoomedIn) {
				visibility = false;
			}
			else {
				visibility = true;
			}
			thisObject.SetActive (visibility);
		}
	}
	
	/// <summary>
	/// Ignored while a slide is still running. It flips isHidden and aims the container listCount
	/// rows up when hiding or down when showing. For example, 3 rows at 32 give a 96-unit move. It
	/// also swaps the icons and stores the state in gameEngine.
	/// </summary>
	void ToggleHide()
	{
		LogError("CountdownOSD::ToggleHide");
		if(moveStatus == MoveStatus.Idle)
		{
			isHidden = !isHidden;

			if (isHidden)
			{
				moveStatus = MoveStatus.Hiding;
				targetPosition = new Vector3(container.transform.localPosition.x, container.transform.localPosition.y + (listCount * itemLossyScaleY), container.transform.localPosition.z);
			}
			else
			{
				moveStatus = MoveStatus.Showing;
				targetPosition = new Vector3(container.transform.localPosition.x, container.transform.localPosition.y - (listCount * itemLossyScaleY), container.transform.localPosition.z);
			}

			hideIconOpen.gameObject.SetActive(!isHidden);
			hideIconClosed.gameObject.SetActive(isHidden);

			gameEngine.leftCountdownHidden = isHidden;
		}
	}

	/// <summary>
	/// Moves the container by scrollSpeed times the frame time toward targetPosition. Once the
	/// target is reached or passed, it snaps exactly onto the target and returns to Idle. Hiding
	/// stops within 0.01 of the target and showing within 0.001.
	/// </summary>
	void Update()
	{
		if (moveStatus == MoveStatus.Showing)
		{
			container.transform.localPosition = new Vector3(container.transform.localPosition.x, container.transform.localPosition.y - Time.deltaTime * scrollSpeed);
			if (container.transform.localPosition.y - targetPosition.y < 0.001)
			{
				moveStatus = MoveStatus.Idle;
				container.transform.localPosition = targetPosition;
			}
		}
		else if (moveStatus == MoveStatus.Hiding)
		{
			container.transform.localPosition = new Vector3(container.transform.localPosition.x, container.transform.localPosition.y + Time.deltaTime * scrollSpeed);
			if (targetPosition.y - container.transform.localPosition.y < 0.01)
			{
				moveStatus = MoveStatus.Idle;
				container.transform.localPosition = targetPosition;
			}
		}
	}
}
