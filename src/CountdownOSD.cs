/*
 * Keeps an on-screen list of running countdowns (town protection, queued buildings, unit training
 * and an active spell cast) in step with the town's queues and the player's details. Start wires
 * Refresh to the one-second tick, the army move queue, view changes, town data changes and dialog
 * launch and close. Refresh calls SetText only while the countdown view is enabled and no dialog
 * is open. SetText matches currentItems against the queues by id string, creating, updating or
 * destroying child widgets of countdownTable, and then sums the item heights to size the
 * background. Clicking an item calls ZoomIn on its building, and ToggleHide with Update slides the
 * container up or down by the summed height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngineLib;
using UnityEngine;

public class CountdownOSD : OSD
{
    /// <summary>
    /// Parent of every countdown widget; Reposition is called on it after items are added or
    /// removed so the rows are laid out again.
    /// </summary>
    public UITable countdownTable;
    public GameObject traningPrefab;
    public GameObject buildingPrefab;
    public GameObject castingPrefab;
    public UISprite spriteBackground;
    public GameObject backgroundHandle;
    public GameObject emptyBackgroundHandle;
    private HeroEngine heroEngine;
    public ButtonInitScript quickLinkButton;
    /// <summary>
    /// Baseline scale taken in Start; SetText restores it before AdjustBackground adds the new
    /// height, so growth does not pile up across refreshes.
    /// </summary>
    private Vector3 backgroundLocalScale;
    /// <summary>
    /// Baseline handle position, restored by SetText for the same reason as the background scale.
    /// </summary>
    private Vector3 backgroundHandleOriginalPosition;
    /// <summary>
    /// True while a TownUIManager dialog is open; Refresh hides the whole OSD during that time.
    /// </summary>
    private bool zoomedIn;
    /// <summary>
    /// Set after a click zooms to a building; further clicks are ignored until a dialog launch or
    /// close clears it.
    /// </summary>
    private bool zoomInActivated;
    /// <summary>
    /// One entry per live widget, found by its id string; new entries go at the end, and entry 0 is
    /// used for background sizing.
    /// </summary>
    private List<CountdownItemBaseObject> currentItems = new List<CountdownItemBaseObject>();
    public GameObject container;
    private Vector3 targetPosition;
    /// <summary>
    /// ToggleHide only acts when this is Idle, so a slide already in progress cannot be reversed
    /// halfway.
    /// </summary>
    private MoveStatus moveStatus = MoveStatus.Idle;
    private bool isHidden = false;
    public UISprite hideIconOpen;
    public UISprite hideIconClosed;
    /// <summary>
    /// Distance per second that Update moves the container while hiding or showing.
    /// </summary>
    public float scrollSpeed = 1f;
    private float itemLossyScaleY;
    private float itemLossyScaleYMargin;
    /// <summary>
    /// Sum of the local y scale of each remaining item's background or status icon, rebuilt by
    /// every SetText; ToggleHide slides the container by this amount.
    /// </summary>
    private float totalHeight = 0;
    private UIAnchor anchor;

    private void Start()
    {
        if (spriteBackground == null)
        {
            Debug.LogError("spriteBackground not assigned. Check the inspector!!", this);
        }

        GuiCoreInit();
        GuiTownViewInit();

        anchor = this.GetComponent<UIAnchor>();
        heroEngine = gameEngine.GetComponent<HeroEngine>();
        heroEngine.Queue().armyMoveQueueUpdatedEvent += Refresh;
        gameEngine.gameTime.OneSecChanged += Refresh;
        gUIStateManager.GUIViewChanged += Refresh;
        townGameServer.TownDataChanged += Refresh;
        quickLinkButton.buttonClickedEvent += OnClick;
        // Baselines are captured before the first Refresh because SetText restores them on every
        // call.
        backgroundLocalScale = spriteBackground.transform.localScale;
        backgroundHandleOriginalPosition = backgroundHandle.transform.localPosition;
        TownUIManager uIManager = townGameServer.GetComponent<TownUIManager>();
        uIManager.dialogLaunchedEvent += ZoomedIn;
        uIManager.dialogClosedEvent += ZoomedOut;


        // Initial pass, so the list shows the current state before any event fires.
        Refresh();

        // The hidden state is read from rightCountdownHidden, the same flag ToggleHide writes.
        if (gameEngine.rightCountdownHidden)
        {
            // Runs after Refresh so totalHeight already holds the distance to slide.
            ToggleHide();
        }
    }

    /// <summary>
    /// Turns the item container on or off. The empty-background handle stays on while the container
    /// is hidden, and while it is shown it is on only when there are no items.
    /// </summary>
    public void SetVisible(bool isVisible)
    {
        container.SetActive(isVisible);

        if (isVisible)
        {
            emptyBackgroundHandle.SetActive(currentItems.Count <= 0);
        }
        else
        {
            emptyBackgroundHandle.SetActive(true);
        }
    }

    /// <summary>
    /// Handler for dialogLaunchedEvent; zoomedIn makes Refresh hide the OSD, and clearing
    /// zoomInActivated lets a later click zoom again.
    /// </summary>
    private void ZoomedIn()
    {
        LogError("CountdownOSD::ZoomedIn");
        zoomedIn = true;
        zoomInActivated = false;
        Refresh();
    }

    /// <summary>
    /// Handler for dialogClosedEvent; clears both zoom flags and refreshes, so the list reappears
    /// if the countdown view is enabled.
    /// </summary>
    private void ZoomedOut()
    {
        zoomedIn = false;
        zoomInActivated = false;
        Refresh();
    }

    /// <summary>
    /// Removes the handlers that Start added; any exception thrown while unsubscribing is swallowed
    /// so destruction goes on.
    /// </summary>
    void OnDestroy()
    {
        try
        {
            gameEngine.gameTime.OneSecChanged -= Refresh;
            gUIStateManager.GUIViewChanged -= Refresh;
            townGameServer.TownDataChanged -= Refresh;
            TownUIManager uIManager = townGameServer.GetComponent<TownUIManager>();
            uIManager.dialogLaunchedEvent -= ZoomedIn;
            uIManager.dialogClosedEvent -= ZoomedOut;
            heroEngine.Queue().armyMoveQueueUpdatedEvent -= Refresh;

        }
        catch (Exception) { }
    }

    /// <summary>
    /// Rebuilds the list in passes: town protection, pruning of building and training items no
    /// longer queued, building updates, training updates, the spell cast, and finally removal of
    /// expired items while summing heights. It then sizes the background and sets visibility.
    /// </summary>
    private void SetText()
    {
        if (townGameServer == null)
        {
            LogError("ContdownOSD::SetText - townGameServer == null");
            return;
        }

        // Assumed visible; set back to false near the end only if no item remains.
        this.visibility = true;

        // Counts are read once here and used as bounds by the loops that index the queues below.
        int queuedBuildings = townGameServer.Queue().BuildingQueue().Count;
        int queuedUnits = townGameServer.Queue().UnitQueue().Count;

        // Handle the background adjustments
        if (spriteBackground != null)
        {
            // Example: with 72 of summed height, AdjustBackground later adds 72 to this baseline
            // rather than to last refresh's scale.
            spriteBackground.transform.localScale = backgroundLocalScale;
            backgroundHandle.transform.localPosition = backgroundHandleOriginalPosition;
        }
        else
        {
            // Without a background sprite nothing else is updated and visibility stays true.
            return;
        }

        // Kept so that a hidden container can be shifted by the change in height.
        float previousHeight = totalHeight;
        totalHeight = 0;

        //
        // Town Protection Times
        //
        if (gameEngine.IsMyTown() && (townGameServer.TownDetails().townState == 1 &&
            gameEngine.RemainingTime(townGameServer.TownDetails().stateTimeRemaining) > 0))
        {
            // Days are folded into hours: 90000 seconds gives Days 1, Hours 1, so the label shows
            // 25 hours, 0 minutes and 0 seconds.
            TimeSpan ts = TimeSpan.FromSeconds(gameEngine.RemainingTime(townGameServer.TownDetails().stateTimeRemaining));
            int idx = 0;
            // Fixed id, so at most one protection widget exists and FindIndex reuses it on later
            // refreshes.
            string itemid = "TownPotection";
            idx = currentItems.FindIndex(obj => obj.id.Equals(itemid));
            bool removed = false;
            if (idx < 0)
            {
                // The protection countdown reuses the casting prefab and its SpellCastCountdown
                // component.
                currentItems.Add(NGUITools.AddChild(countdownTable.gameObject, castingPrefab).GetComponent<SpellCastCountdown>());
                currentItems[currentItems.Count - 1].itemType = CountdownItemBaseObject.ItemType.TownProtection;

                idx = currentItems.Count - 1;
            }
            else
            {
                if (gameEngine.RemainingTime(townGameServer.TownDetails().stateTimeRemaining) < 0)
                {
                    removed = true;
                    currentItems[idx].gameObject.transform.parent = null;
                    GameObject.Destroy(currentItems[idx].gameObject);
                    currentItems.RemoveAt(idx);
                    countdownTable.Reposition();
                }
            }
            if (!removed)
            {
                // timeTicksRemaining set here lets the final pass remove the widget once
                // protection runs out.
                currentItems[idx].namelabel.text = Language.Get("%%TITLE_TOWN_PROTECTED");
                currentItems[idx].timeLabel.text = string.Format(LanguageWrapper.GetShortTimeFormat(), ts.Hours + (ts.Days * 24), ts.Minutes, ts.Seconds);
                currentItems[idx].timeTicksRemaining = townGameServer.TownDetails().stateTimeRemaining;
                currentItems[idx].gameObject.name = townGameServer.TownDetails().stateTimeRemaining.ToString();
                currentItems[idx].itemType = CountdownItemBaseObject.ItemType.TownProtection;
                currentItems[idx].id = itemid;
            }
        }


        //
        // remove building and training items that are no longer queued
        //
        for (int i = 0; i < currentItems.Count; i++)
        {
            Boolean found = false;
            if (currentItems[i].itemType == CountdownItemBaseObject.ItemType.Building)      // buildings
            {
                for (int b = 0; b < queuedBuildings; b++)
                {
                    ConstructQueue.BuildingQueueItem bbi = (ConstructQueue.BuildingQueueItem)townGameServer.Queue().BuildingQueue()[b];
                    // Must be built the same way as the id at the building loop below. For
                    // example, type 9 in slot 3 at level 2 gives "Building,type:9,slot:3,
                    // level:2".
                    String item = CountdownItemBaseObject.ItemType.Building + ",type:" + bbi.type +
                        ",slot:" + bbi.blockIdNumber + ", level:" + bbi.level;
                    if (currentItems[i].id == item)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    currentItems[i].transform.parent = null;
                    GameObject.Destroy(currentItems[i].gameObject);
                    // Stepping i back keeps the element that shifted into slot i from being
                    // skipped. Casting and protection items are not touched by this pass.
                    currentItems.RemoveAt(i); i--;
                }
            }
            else if (currentItems[i].itemType == CountdownItemBaseObject.ItemType.Training)
            {
                for (int b = 0; b < queuedUnits; b++)
                {
                    ArmyUnitDetails bbi = (ArmyUnitDetails)townGameServer.Queue().UnitQueue()[b];
                    String item = CountdownItemBaseObject.ItemType.Training + ",class:" + bbi.type;
                    if (currentItems[i].id == item)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    currentItems[i].transform.parent = null;
                    GameObject.Destroy(currentItems[i].gameObject);
                    currentItems.RemoveAt(i); i--;
                }
            }
        }

        // Creates or updates one widget per building queue entry.
        for (int k = 0; k < queuedBuildings; k++)
        {
            ConstructQueue.BuildingQueueItem bbi = (ConstructQueue.BuildingQueueItem)townGameServer.Queue().BuildingQueue()[k];
            TimeSpan ts = TimeSpan.FromSeconds(gameEngine.RemainingTime(bbi.timeAtReady));
            // A negative seconds part is reset to zero before formatting.
            if (ts.Seconds < 0)
            {
                ts = TimeSpan.FromSeconds(0);
            }
            string strTimeLeft = string.Format(LanguageWrapper.GetShortTimeFormat(), ts.Hours + (ts.Days * 24), ts.Minutes, ts.Seconds);

            int idx = 0;
            string itemid = CountdownItemBaseObject.ItemType.Building + ",type:" + bbi.type +
                ",slot:" + bbi.blockIdNumber + ", level:" + bbi.level;
            idx = currentItems.FindIndex(obj => obj.id.Equals(itemid));

            if (idx < 0)
            {
                currentItems.Add(NGUITools.AddChild(countdownTable.gameObject, buildingPrefab).GetComponent<HeroMoveCountdown>());
                idx = currentItems.Count - 1;
                // Only newly created widgets subscribe, so each widget has a single click handler.
                currentItems[idx].itemClickedEvent += HandleitemClickedEvent;
            }
            else
            {
                // An existing widget whose ready time has passed is destroyed, and the entry is
                // skipped.
                if (gameEngine.RemainingTime(bbi.timeAtReady) < 0)
                {
                    currentItems[idx].itemClickedEvent -= HandleitemClickedEvent;

                    currentItems[idx].gameObject.transform.parent = null;
                    GameObject.Destroy(currentItems[idx].gameObject);

                    currentItems.RemoveAt(idx);
                    countdownTable.Reposition();
                    continue;
                }
            }
            // blockId is what HandleitemClickedEvent passes to ZoomToBuilding.
            currentItems[idx].blockId = bbi.blockIdNumber;
            currentItems[idx].timeLabel.text = strTimeLeft;
            currentItems[idx].timeTicksRemaining = bbi.timeAtReady;
            currentItems[idx].gameObject.name = bbi.timeAtReady.ToString();
            currentItems[idx].itemType = CountdownItemBaseObject.ItemType.Building;
            currentItems[idx].id = itemid;


            if (bbi.status == 2 ||
                bbi.status == 4)
            {
                // Type 9 shows the wall name for the level plus the level, type 25 a fixed forge
                // name, and any other type its building name plus the level.
                switch (bbi.type)
                {
                    case 9://wall
                        string wallText = LanguageWrapper.GetWallname(bbi.level);
                        currentItems[idx].namelabel.text = string.Format(wallText) + " " + bbi.level.ToString();
                        break;
                    case 25://Repair Forge
                        currentItems[idx].namelabel.text = Language.Get("%%NAME_REPAIRING_FORGE");
                        break;
                    default:
                        currentItems[idx].namelabel.text = string.Format(defs.BuildingName(bbi.type)) + " " + bbi.level.ToString();
                        break;
                }
            }
            else
            {
                switch (bbi.type)
                {
                    case 9://wall
                        string wallText = LanguageWrapper.GetWallname(bbi.level);
                        currentItems[idx].namelabel.text = string.Format(wallText) + " " + bbi.level.ToString();
                        break;
                    case 25://Repair Forge
                        currentItems[idx].namelabel.text = Language.Get("%%NAME_REPAIRING_FORGE");
                        break;
                    default:
                        currentItems[idx].namelabel.text = string.Format(defs.BuildingName(bbi.type)) + " " + bbi.level.ToString();
                        break;
                }
            }

            // In non-release builds, status 4 adds " (d)" and status 3 adds " (u)" to the name.
            if (!gameEngine.IsReleaseBuild())                     // in testmode add some texts to queue
            {
                if (bbi.status == 4)
                    currentItems[idx].namelabel.text = currentItems[idx].namelabel.text + " (d)";
                else if (bbi.status == 3)
                    currentItems[idx].namelabel.text = currentItems[idx].namelabel.text + " (u)";
            }
        }


        // One widget per unit class, showing the time until the whole batch (timeAtReadyAll) is
        // ready.
        for (int i = 0; i < queuedUnits; i++)
        {
            ArmyUnitDetails bbi = (ArmyUnitDetails)townGameServer.Queue().UnitQueue()[i];
            TimeSpan subts = TimeSpan.FromSeconds(gameEngine.RemainingTime(bbi.timeAtReady));
            TimeSpan ts = TimeSpan.FromSeconds(gameEngine.RemainingTime(bbi.timeAtReadyAll));
            if (subts.Seconds < 0)
            {
                subts = TimeSpan.FromSeconds(0);
            }

            if (ts.Seconds < 0)
            {
                ts = TimeSpan.FromSeconds(0);
            }

            string strTimeLeft = string.Format(LanguageWrapper.GetShortTimeFormat(), ts.Hours + (ts.Days * 24), ts.Minutes, ts.Seconds);

            int idx = 0;
            // The id depends only on the class, so two queue entries of the same class share one
            // widget and the later entry's values win.
            string itemid = CountdownItemBaseObject.ItemType.Training + ",class:" + bbi.type;
            idx = currentItems.FindIndex(obj => obj.id.Equals(itemid));

            if (idx < 0)
            {
                // Training widgets use the training prefab with its HeroMoveCountdown component.
                currentItems.Add(NGUITools.AddChild(countdownTable.gameObject, traningPrefab).GetComponent<HeroMoveCountdown>());
                idx = currentItems.Count - 1;
                currentItems[idx].itemClickedEvent += HandleitemClickedEvent;
            }

            // classId is used on click to look up the barracks type to zoom to.
            currentItems[idx].classId = bbi.type;
            currentItems[idx].namelabel.text = string.Empty + bbi.headcount + " " + defs.HeroClassShort(bbi.type);
            currentItems[idx].timeLabel.text = strTimeLeft;
            currentItems[idx].timeTicksRemaining = bbi.timeAtReadyAll;
            currentItems[idx].gameObject.name = bbi.timeAtReadyAll.ToString();
            currentItems[idx].itemType = CountdownItemBaseObject.ItemType.Training;
            currentItems[idx].id = itemid;

            // The widget is filled in first and then removed if the batch time has passed or if
            // timeAtReadyAll or headcount equals uint.MaxValue.
            if (gameEngine.RemainingTime(bbi.timeAtReadyAll) < 0 || bbi.timeAtReadyAll == uint.MaxValue || bbi.headcount == uint.MaxValue)
            {
                currentItems[idx].itemClickedEvent -= HandleitemClickedEvent;

                currentItems[idx].gameObject.transform.parent = null;
                GameObject.Destroy(currentItems[idx].gameObject);

                currentItems.RemoveAt(idx);
                countdownTable.Reposition();
            }
        }

        //
        // Update SpellCasting Times
        //
        if (gameEngine.PlayerDetails().spellCastId > 0)
        {
            // Adding 2 to the ready value keeps this block running for a short time after the cast
            // finishes, so the removal branch below can be reached. Spell id 1 never gets a
            // casting widget.
            if (gameEngine.RemainingTime(gameEngine.PlayerDetails().spellCastReadyAt + 2) > 0 &&
                gameEngine.PlayerDetails().spellCastId != 1)          // exclude town protection!!
            {
                TimeSpan ts = TimeSpan.FromSeconds(gameEngine.RemainingTime(gameEngine.PlayerDetails().spellCastReadyAt));
                int idx = 0;
                // The spell id is part of the id, so a different spell gets a new widget and the
                // old one is left to expire in the final pass.
                string itemid = CountdownItemBaseObject.ItemType.Casting + ",spell:" + gameEngine.PlayerDetails().spellCastId;
                idx = currentItems.FindIndex(obj => obj.id.Equals(itemid));
                bool removed = false;
                if (idx < 0)
                {
                    // Casting widgets are not subscribed to clicks; HandleitemClickedEvent ignores
                    // this type anyway.
                    SpellCastCountdown scc = (NGUITools.AddChild(countdownTable.gameObject, castingPrefab).GetComponent<SpellCastCountdown>());
                    currentItems.Add(scc);
                    idx = currentItems.Count - 1;
                }
                else
                {
                    if (gameEngine.RemainingTime(gameEngine.PlayerDetails().spellCastReadyAt) < 0)
                    {
                        removed = true;
                        currentItems[idx].gameObject.transform.parent = null;
                        GameObject.Destroy(currentItems[idx].gameObject);
                        currentItems.RemoveAt(idx);
                        countdownTable.Reposition();
                    }
                }
                if (!removed)
                {
                    currentItems[idx].timeLabel.text = string.Format(LanguageWrapper.GetShortTimeFormat(), ts.Hours + (ts.Days * 24), ts.Minutes, ts.Seconds);
                    currentItems[idx].timeTicksRemaining = gameEngine.PlayerDetails().spellCastReadyAt;
                    currentItems[idx].gameObject.name = gameEngine.PlayerDetails().spellCastReadyAt.ToString();
                    currentItems[idx].itemType = CountdownItemBaseObject.ItemType.Casting;
                    currentItems[idx].id = itemid;
                    // Only hero awake, with the hero name or an empty name if the hero is unknown,
                    // and scout set a name; other spells keep the prefab's label text.
                    switch (gameEngine.PlayerDetails().spellCastId)
                    {
                        case (byte)EnumSpellIds.g_SPELL_HERO_AWAKE:
                            HeroDetails heroDetails = gameEngine.GetHeroDetails((ushort)gameEngine.PlayerDetails().spellCastTarget);
                            string heroName = string.Empty;
                            if (null != heroDetails)
                            {
                                heroName = heroDetails.heroName;
                            }

                            currentItems[idx].namelabel.text = Language.Get("%%TITLE_HERO_AWAKING") + " " + heroName + "\n";
                            break;
                        case (byte)EnumSpellIds.g_SPELL_SCOUT:
                            currentItems[idx].namelabel.text = Language.Get("%%TITLE_AUTOSCOUT_RUNNING");
                            break;
                    }
                }
            }

        }
        else	 // sc has been removed, remove gui element too
        {
            // With no spell active, every Casting item is destroyed, stepping i back after each
            // removal.
            for (int i = 0; i < currentItems.Count; i++)
            {
                if (currentItems[i].itemType == CountdownItemBaseObject.ItemType.Casting)
                {
                    currentItems[i].itemClickedEvent -= HandleitemClickedEvent;

                    currentItems[i].gameObject.transform.parent = null;
                    GameObject.Destroy(currentItems[i].gameObject);

                    currentItems.RemoveAt(i);
                    countdownTable.Reposition();
                    i--;
                }
            }
        }

        //
        // check current items if timer already stopped and remove them if so...
        //
        for (int i = 0; i < currentItems.Count; i++)
        {
            // Final pass over all kinds. Any item, town protection included, whose stored ready
            // value has passed is removed here, and survivors add their icon height to
            // totalHeight.
            if (gameEngine.RemainingTime(currentItems[i].timeTicksRemaining) < 0)
            {
                currentItems[i].itemClickedEvent -= HandleitemClickedEvent;

                currentItems[i].gameObject.transform.parent = null;
                GameObject.Destroy(currentItems[i].gameObject);

                currentItems.RemoveAt(i);
                countdownTable.Reposition();
                i--;
            }
            else
            {
                if (currentItems[i].statusBGIcon != null)
                    totalHeight += currentItems[i].statusBGIcon.transform.localScale.y;
                else
                    totalHeight += currentItems[i].statusIcon.transform.localScale.y;
            }
        }

        // While hidden, the container moves by the change in height, so that showing it brings it
        // back to where it was.
        if (isHidden)
        {
            // Example: if the container is hidden with 108 of height and one 36-high item expires,
            // it moves by -36.
            container.transform.localPosition += new Vector3(0f, totalHeight - previousHeight, 0f);
        }

        // Hide everything
        if (currentItems.Count <= 0)
        {
            // Refresh then deactivates thisObject because visibility is false.
            this.visibility = false;
        }
        else
        {
            // find bg sizing info
            if (currentItems[0].statusBGIcon != null)
                itemLossyScaleY = currentItems[0].statusBGIcon.transform.localScale.y;
            else
                itemLossyScaleY = 36f;

            // A single reposition after all adds and removals lays out the final set.
            countdownTable.Reposition();

            itemLossyScaleYMargin = 0;

            AdjustBackground(totalHeight);
        }

        // The handle is only changed while the container is active; when SetVisible has hidden it,
        // the handle stays on.
        if (container.activeSelf)
        {
            emptyBackgroundHandle.SetActive(currentItems.Count <= 0);
        }


    }

    /// <summary>
    /// Finds the clicked item by id. An id that is not found (index -1), a zoom already taken, or a
    /// Casting or protection item does nothing. Building and Training items zoom once and then
    /// block further clicks until ZoomedIn or ZoomedOut resets the flag.
    /// </summary>
    private void HandleitemClickedEvent(string id)
    {
        LogError("CoundownOSD::HandleitemClickedEvent - id: " + id);
        int idx = 0;
        idx = currentItems.FindIndex(obj => obj.id.Equals(id));
        LogError("CoundownOSD::HandleitemClickedEvent - found index: " + idx);
        if (idx >= 0 && !zoomInActivated)
        {
            switch (currentItems[idx].itemType)
            {
                case CountdownItemBaseObject.ItemType.Building:
                    ZoomToBuilding(currentItems[idx].blockId);
                    zoomInActivated = true;
                    break;
                case CountdownItemBaseObject.ItemType.Training:
                    ZoomToClassBarrack(townGameServer.GetBarracksTypeByClassId(currentItems[idx].classId));
                    zoomInActivated = true;
                    break;
            }

        }
    }

    /// <summary>
    /// Goes through the building queue, and for each entry searches the built buildings of that
    /// type. It calls ZoomIn on the first whose block id matches both the entry and slotId, then
    /// stops. If the slot is no longer queued, nothing happens.
    /// </summary>
    private void ZoomToBuilding(int slotId)
    {
        LogError("ContdownOSD::ZoomToBuilding - slot: " + slotId);
        bool foundSlot = false;
        for (int k = 0; k < townGameServer.Queue().BuildingQueue().Count; k++)
        {
            ConstructQueue.BuildingQueueItem bbi = (ConstructQueue.BuildingQueueItem)townGameServer.Queue().BuildingQueue()[k];

            ArrayList buildings = townGameServer.FindBuildings(bbi.type);
            foreach (BuildingBehavior curbbi in buildings)
            {
                if (bbi.blockIdNumber == curbbi.blockIdNumber && bbi.blockIdNumber == slotId)
                {
                    curbbi.ZoomIn();
                    foundSlot = true;
                    break;
                }
            }
            if (foundSlot)
            {
                break;
            }
        }

    }

    /// <summary>
    /// Calls ZoomIn on the first entry of the given type that is a BuildingBehavior. Other entries
    /// are skipped, and an empty result does nothing.
    /// </summary>
    private void ZoomToClassBarrack(int buildingType)
    {
        ArrayList buildings = townGameServer.FindBuildings(buildingType);

        for (int k = 0; k < buildings.Count; k++)
        {
            BuildingBehavior curbbi = buildings[k] as BuildingBehavior;
            if (curbbi != null)
            {
                curbbi.ZoomIn();

                break;
            }
        }
    }

    /// <summary>
    /// Grows the background by the summed height and moves the handle down by the same amount. For
    /// example, 72 adds 72 to the x scale and takes 72 off the handle's y; zero or less keeps the
    /// baselines SetText restored.
    /// </summary>
    private void AdjustBackground(float height)
    {
        if (height > 0)
        {
            spriteBackground.transform.localScale += new Vector3(height, 0, 0);
            backgroundHandle.transform.localPosition += new Vector3(0, -height, 0);
        }
    }

    /// <summary>
    /// Handler for the quick link button; it only logs.
    /// </summary>
    private void OnClick(int btn)
    {
        Log("CountdownOSD clicked");
    }

    /// <summary>
    /// Common target of every subscribed event. It rebuilds the list when the countdown view is
    /// enabled and no dialog is open, and otherwise hides it. It then matches thisObject's active
    /// state to visibility.
    /// </summary>
    private void Refresh()
    {
        if (gUIStateManager == null)
        {
            LogError("CountdownOSD::Refresh - gUIStateManager == null");
            return;
        }
        if (gUIStateManager.showCountdownOSD && !zoomedIn)
        {
            SetText();
        }
        else
        {
            this.visibility = false;
        }

        if (thisObject != null)
        {
            thisObject.SetActive(visibility);
        }
    }

    /// <summary>
    /// Ignored while a slide is running. It flips isHidden, aims totalHeight above or below the
    /// current position, swaps the open and closed icons and stores the state for the next Start.
    /// Example: at y 0 with totalHeight 72, hiding targets y 72.
    /// </summary>
    private void ToggleHide()
    {
        LogError("CountdownOSD::ToggleHide");
        if (moveStatus == MoveStatus.Idle)
        {
            isHidden = !isHidden;
            if (isHidden)
            {
                moveStatus = MoveStatus.Hiding;
                // Hiding moves up by totalHeight and showing moves back down; SetText moves a
                // hidden container by any change in between.
                targetPosition = new Vector3(
                    container.transform.localPosition.x,
                    container.transform.localPosition.y + totalHeight,
                    container.transform.localPosition.z
                    );
            }
            else
            {
                moveStatus = MoveStatus.Showing;
                targetPosition = new Vector3(
                    container.transform.localPosition.x,
                    container.transform.localPosition.y - totalHeight,
                    container.transform.localPosition.z
                    );
            }

            hideIconOpen.gameObject.SetActive(!isHidden);
            hideIconClosed.gameObject.SetActive(isHidden);

            gameEngine.rightCountdownHidden = isHidden;
        }

    }

    /// <summary>
    /// Moves the container by deltaTime times scrollSpeed each frame toward targetPosition. With
    /// scrollSpeed 1 at 60 frames per second, that is about 0.0167 per frame.
    /// </summary>
    private void Update()
    {
        if (moveStatus == MoveStatus.Showing)
        {
            container.transform.localPosition = new Vector3(
                container.transform.localPosition.x,
                container.transform.localPosition.y - Time.deltaTime * scrollSpeed
                );
            // Once within the threshold, the container snaps exactly onto the target and the slide
            // ends, which also makes ToggleHide usable again.
            if (container.transform.localPosition.y - targetPosition.y < 0.001)
            {
                moveStatus = MoveStatus.Idle;
                container.transform.localPosition = targetPosition;
            }

        }

        else if (moveStatus == MoveStatus.Hiding)
        {
            container.transform.localPosition = new Vector3(
                container.transform.localPosition.x,
                container.transform.localPosition.y + Time.deltaTime * scrollSpeed
                );
            if (targetPosition.y - container.transform.localPosition.y < 0.01)
            {
                moveStatus = MoveStatus.Idle;
                container.transform.localPosition = targetPosition;
            }

        }
    }

    /// <summary>
    /// Slide state shared by ToggleHide and Update; only Idle lets ToggleHide start a new slide.
    /// </summary>
    enum MoveStatus
    {
        Idle,
        Hiding,
        Showing,
    }
}
