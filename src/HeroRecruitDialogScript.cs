/*
 * Shows a popup that lists heroes as cards in a grid and fills a detail panel for the chosen hero.
 * It works in three modes, held in target and isHeroRecruit: recruiting heroes offered by
 * TavernProducts, viewing and releasing the player's own heroes, and picking home heroes and idle
 * soldiers for a battle. Awake hooks the dialog to UI manager and hero engine events, and
 * OnDestroy unhooks them. Start settles the mode. HeroSelected builds the cards once, highlights
 * one and calls FillHeroDetails, which rewires the panel buttons for selectedHero. In battle mode,
 * SendAll and SendSelected pack hero ids into an 8 by 5 table and raise armySelectedForAttackEvent
 * with soldier counts.
 */
using UnityEngine;
using System.Collections;

public class HeroRecruitDialogScript : Popup
{
    /// <summary>
    /// The cards never sit directly under this object: every access goes through its first child,
    /// which carries the UIGrid that lays them out.
    /// </summary>
    public GameObject actionGrid;
    public GameObject gridTitleBanner;
    public UILabel gridTitleBannerLabel;
    public GameObject heroTemplate;
    /// <summary>
    /// Set to true, with setHeader and setDescr, by SetDialogHeaders.
    /// </summary>
    private bool headersSet = false;
    private int heroIndex = 0;
    public HeroDetailsScriptV2 heroDetails;
	public GameObject unitTemplate;
	public GameObject confirmationDialog;
	public UILabel arrivalTimeLabel;

    private string setHeader = string.Empty;
    private string setDescr = string.Empty;

    /// <summary>
    /// True only in recruit mode. Start and SetSelectionTarget clear it for every other target. It
    /// decides whether the panel shows cost or experience, whether rename is offered, and whether
    /// requirement checks run.
    /// </summary>
    public bool isHeroRecruit = true;
    /// <summary>
    /// Filled in Start from HasBuildingAtLevel(2, 1) in recruit mode. AddHeroItemOld reads it.
    /// </summary>
    public bool isAwailableHerohouses = true;

    /// <summary>
    /// The hero the detail panel shows. FillHeroDetails moves the heroUpdateEvent subscription onto
    /// it. Rename, wake, recruit and release all act on this hero, so they need a prior
    /// FillHeroDetails call.
    /// </summary>
    private HeroDetails selectedHero;
    /// <summary>
    /// Set by HeroRecruited in Details mode and cleared by ConfirmationFinished before it releases,
    /// so one acceptance releases at most one hero.
    /// </summary>
    private bool releaseConfirmationPending = false;

    /// <summary>
    /// Last id passed to HighlightSelected; CloseDialog sets it to -1.
    /// </summary>
    private int currentHighlighted = -1;

    /// <summary>
    /// Filter for HeroUpdated in Details mode: only player heroes whose class id equals this value
    /// are refreshed.
    /// </summary>
    public int classId = -1;

	/// <summary>
	/// None is the starting value. Start turns it into Details unless recruit mode applies.
	/// </summary>
	public enum SelectionTarget
	{
		None,
		Recruit,
		Details,
		Battle
	}
	private SelectionTarget target;

    public UILabel heroRecruitDescription;

    /// <summary>
    /// heroIds is the 8 by 5 table built by SendAll or SendSelected. soldiers holds a count per
    /// unit type index.
    /// </summary>
    public delegate void ArmySelectedForAttack(byte[,] heroIds, uint[] soldiers);
    public event ArmySelectedForAttack armySelectedForAttackEvent;
    /// <summary>
    /// Target position for the arrival-time estimate. The two-argument HeroSelected passes this
    /// value back in, so a card click keeps the destination set earlier.
    /// </summary>
    public Vector2 heroDestination = Vector2.zero;
	/// <summary>
	/// Copy of the idle soldier counts, taken in HeroSelected outside recruit mode.
	/// AddExistingHeroItemOld writes into it, so it must be filled first.
	/// </summary>
	uint[] idleSoldiers;
	
    private void Awake()
    { 
        // Missing references are only logged and Awake carries on; any later grid access then
        // throws.
        if (actionGrid == null)
        {
            LogError("HeroRecruitDialogScript::Start - Grid item is NULL!");
        }

        if (heroTemplate == null)
        {
            LogError("HeroRecruitDialogScript::Start - Hero item is NULL!");
        }

        // Runs before the first use of gUIStateManager, uiManager and gameEngine below.
        GuiCoreInit();
		if (arrivalTimeLabel != null)
		{
			arrivalTimeLabel.text = string.Empty;
		}

		if(gUIStateManager.state == ViewStates.viewStates.worldView)
		{
			GuiWorldViewInit();
		}
		else
		{
			GuiTownViewInit();
		}
        heroIndex = 0;
        // Each subscription here has a removal in OnDestroy. Removing works with a fresh delegate
        // instance because delegates compare equal by target and method.
        uiManager.confimationDialogAcceptedEvent += new UIManager.ConfimationDialogAccepted(ConfirmationFinished);
        uiManager.renameDialogAcceptedEvent += new UIManager.RenameDialogAccepted(RenameFinished);
        gameEngine.GetComponent<HeroEngine>().armyHeadcountUpdateEvent += new HeroEngine.ArmyHeadCountUpdated(InitUnitCard);
        gameEngine.GetComponent<HeroEngine>().heroInfoUpdated += new HeroEngine.HeroInfoUpdated (HeroUpdated);
        gameEngine.GetComponent<HeroEngine>().heroDataUpdated += new HeroEngine.HeroDataUpdated(HeroDataUpdated);
    }

    private void OnDestroy()
    {
        // The uiManager removals are not guarded by a null check, unlike the gameEngine ones
        // below.
        uiManager.confimationDialogAcceptedEvent -= new UIManager.ConfimationDialogAccepted(ConfirmationFinished);
        uiManager.renameDialogAcceptedEvent -= new UIManager.RenameDialogAccepted(RenameFinished);

        if (gameEngine != null)
        {
            gameEngine.GetComponent<HeroEngine>().armyHeadcountUpdateEvent -= new HeroEngine.ArmyHeadCountUpdated(InitUnitCard);
            gameEngine.GetComponent<HeroEngine>().heroInfoUpdated -= new HeroEngine.HeroInfoUpdated(HeroUpdated);
            // Also drops the battle arrival timer and the spell-cast and mana hooks that
            // HeroSelected, FillHeroDetails and the wake handler may have added. Removing a
            // handler that was never added has no effect.
            gameEngine.gameTime.OneSecChanged -= UpdateArrivalTimes;
            gameEngine.GetComponent<HeroEngine>().heroDataUpdated -= new HeroEngine.HeroDataUpdated(HeroDataUpdated);
            gameEngine.PlayerDetails().currentSpellCastFinishedEvent -= new PlayerData.CurrentSpellCastFinished(HeroUpdated);
            gameEngine.PlayerDetails().manaChangedEvent -= HeroUpdated;
        }

        // Undoes the subscription FillHeroDetails put on the last selected hero.
        if (selectedHero != null)
        {
            selectedHero.heroUpdateEvent -= new HeroDetails.HeroDetailsUpdate(HeroUpdated);
        }

        // Undoes the card button subscriptions made by SetGrid or HeroSelected. The null checks
        // skip children without a HeroCardScript.
        if (actionGrid != null)
        {
            int heroCount = actionGrid.transform.GetChild(0).transform.GetChildCount();

            for (int i = 0; i < heroCount; i++)
            {
                Transform heroContainer = actionGrid.transform.GetChild(0).transform.GetChild(i);
                if(heroContainer != null)
                {
                    HeroCardScript card = heroContainer.GetComponent<HeroCardScript>();
                    if(card != null)
                    {
                        card.button.buttonClickedActionEvent -= new ButtonInitScript.ButtonClickedAction(HeroSelected);
                    }
                }
            }
        }
    }
	
	public void SetDialogHeaders(string header, string descr)
	{
		headersSet = true;
		setHeader = header;
		setDescr = descr;
		// Makes the banner's parent object visible.
		gridTitleBanner.transform.parent.gameObject.SetActive(true);	
	}

	/// <summary>
	/// Unity runs Start after Awake and before the first frame, so a target set through
	/// SetSelectionTarget right after creation is already in place here and is kept.
	/// </summary>
	void Start() 
    {
        // Recruit mode also needs a town server. Without one, the dialog falls into the own-heroes
        // branch even when isHeroRecruit was set.
        if (isHeroRecruit && townGameServer != null)
        {
            target = SelectionTarget.Recruit;
            isAwailableHerohouses = townGameServer.HasBuildingAtLevel(2, 1);
        }
		else
		{
			if (target == SelectionTarget.None)
			{
				target = SelectionTarget.Details;
			}
	        isHeroRecruit = false;
			// Soldier counts are refreshed before InitUnitCard reads them. InitUnitCard fills the
			// unit card only when target is Battle.
			gameEngine.GetComponent<HeroEngine>().RefreshSoldiers();
			InitUnitCard();
		}

        if (heroDetails != null)
        {
            heroDetails.LocalizeLabels(isHeroRecruit);
        }
    }
	
	public void SetSelectionTarget(SelectionTarget trg)
	{
		Log("SetSelectionTarget - " + trg);
		target = trg;
        // Any target other than Recruit switches recruit mode off. Setting Recruit does not switch
        // it back on.
        if (target != SelectionTarget.Recruit)
        {
            isHeroRecruit = false;
        }

        // Battle mode swaps the dialog title and description for the home-heroes texts.
        if (target == SelectionTarget.Battle && heroRecruitDescription != null)
        {
            this.GetComponent<DialogCore>().SetDialogTitle(Language.Get("%%TITLE_HEROES_IN_TOWN"));
            heroRecruitDescription.text = Language.Get("%%TITLE_HEROES_LONG_DESCR");
        }
	}
	
	/// <summary>
	/// Adopts a grid built elsewhere. With modifyGrid false, only the reference is taken: the grid
	/// is not reparented, shown, or wired to HeroSelected.
	/// </summary>
	public void SetGrid(GameObject movedGrid, bool modifyGrid = true)
	{
		if (movedGrid != null)
		{
			actionGrid = movedGrid;
            if (modifyGrid)
            {
                actionGrid.transform.parent = transform;
                actionGrid.SetActive(true);
                int heroCount = actionGrid.transform.GetChild(0).transform.GetChildCount();

                for (int i = 0; i < heroCount; i++)
                {
                    Transform heroContainer = actionGrid.transform.GetChild(0).transform.GetChild(i);
                    HeroCardScript card = heroContainer.GetComponent<HeroCardScript>();
                    // Every card needs a HeroCardScript here, because the result is used without a
                    // null check.
                    card.button.buttonClickedActionEvent += new ButtonInitScript.ButtonClickedAction(HeroSelected);
                }
            }
		}
	}
	
	public void RemoveHeroItem(int heroId)
	{
		// Cards sit under the inner grid and are named by the bare id, as in HeroSelected.
		Transform child = actionGrid.transform.GetChild(0).FindChild(heroId.ToString());
		if(child != null)
		{
			// DestroyImmediate removes the card at once, so the reposition and the child count
			// below no longer see it. A deferred Destroy would leave it counted until the end of
			// the frame.
			DestroyImmediate(child.gameObject);
            actionGrid.transform.GetChild(0).GetComponent<UIGrid>().Reposition();
        }

        // This check runs whether or not a card was found. An already empty grid also closes the
        // dialog.
        if (actionGrid.transform.GetChild(0).GetChildCount() == 0)
        {
            uiManager.RemoveCurrentDialog(true);
        }
	}
	
	private void HeroDataUpdated(HeroDetails hero)
	{
		// Refills the panel only when the updated hero has the same heroId as selectedHero.
		// Updates for other heroes change nothing here.
		if(hero.heroData != null && selectedHero != null)
		{
            LogError("HeroRecruitDialogScript::HeroDataUpdated, hero id: " + hero.heroData.heroId + " vs " + selectedHero.heroData.heroId + ", status: " + hero.status + " vs " + selectedHero.status);
			if (hero.heroData.heroId == selectedHero.heroData.heroId)
			{
				FillHeroDetails(hero);
			}
		}
		else
		{
			LogError("HeroRecruitDialogScript::HeroDataUpdated, hero data null");
		}
	}
	
    /// <summary>
    /// Handler for several sources: hero engine info updates, the selected hero's heroUpdateEvent,
    /// spell-cast completion and mana changes. It syncs the card names and status icons with the
    /// hero engine's list.
    /// </summary>
    private void HeroUpdated()
    {
        Log("Hero Status updated");
        System.Collections.ArrayList fullList = gameEngine.GetComponent<HeroEngine>().HeroList();
		// In Details mode, only the player's heroes of the dialog's classId are considered. Cards
		// of other heroes keep their old text.
		if (target == SelectionTarget.Details)
		{
			System.Collections.ArrayList filteredList = new System.Collections.ArrayList();
			foreach(HeroDetails hero in fullList)
			{
				if (hero.isPlayerHero && hero.heroData.classId == classId)
				{
					filteredList.Add(hero);	
				}
			}
			fullList = filteredList;
		}
        if (actionGrid != null)
        {
            foreach (HeroDetails hero in fullList)
            {
                // Only the selected hero, if one has been filled, gets its details refilled.
                if (hero.isPlayerHero && selectedHero != null && hero.heroData.heroId == selectedHero.heroData.heroId)
                {
                    FillHeroDetails(hero);
                }

                // Every hero scans all cards. A card matches when its button id equals the heroId,
                // so cards with ids outside the list stay untouched.
                int heroCount = actionGrid.transform.GetChild(0).transform.GetChildCount();

                for (int i = 0; i < heroCount; i++)
                {
                    Transform heroContainer = actionGrid.transform.GetChild(0).transform.GetChild(i);
                    HeroCardScript card = heroContainer.GetComponent<HeroCardScript>();
                    if(card != null && card.button.buttonId == hero.heroData.heroId)
                    {
                        card.name.text = hero.heroName;
                        // Status 1 shows the coma icon and status 2 the awaking icon; any other
                        // status hides both.
                        card.iconInComa.gameObject.SetActive(hero.status == 1);
                        card.iconAwaking.gameObject.SetActive(hero.status == 2);
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// Rebinds the panel to this hero. It fills statistics, then sets the status or requirement
	/// text, the wake and heal controls, cost versus experience, and the recruit button state.
	/// Later steps override earlier ones, so the order matters.
	/// </summary>
	public void FillHeroDetails(HeroDetails hero)
	{
		Log("HeroRecruitDialogScript::Fill hero details: "+hero.heroData.heroId);
        // Detaches the previous hero first. Otherwise its updates would keep refreshing the panel
        // after the switch.
        if (selectedHero != null)
        {
            selectedHero.heroUpdateEvent -= new HeroDetails.HeroDetailsUpdate(HeroUpdated);
        }
        // The recruit handler is removed here and added back in FillStatistics. The rename handler
        // is re-added just below. This keeps one subscription per button, however often the panel
        // is filled.
        heroDetails.recruitBtn.buttonClickedEvent -= new ButtonInitScript.ButtonClicked(HeroRecruited);
        heroDetails.renameButton.buttonClickedEvent -= new ButtonInitScript.ButtonClicked(HeroRenameCalled);

		selectedHero = hero;
        selectedHero.heroUpdateEvent += new HeroDetails.HeroDetailsUpdate(HeroUpdated);
        heroDetails.renameButton.buttonClickedEvent += new ButtonInitScript.ButtonClicked(HeroRenameCalled);

        if (!isHeroRecruit)
        {
            heroDetails.renameButton.gameObject.SetActive(true);
        }
        else
        {
            heroDetails.renameButton.gameObject.SetActive(false);
        }
        FillStatistics(hero);
        // Cleared before any branch below may add it again, so repeated fills never stack
        // second-by-second refreshes.
        gameEngine.gameTime.OneSecChanged -= RefreshStatusText;

        bool showHeal = false;
        if(isHeroRecruit)
        {
            CheckRecruitRequirements(hero.heroData.classId);
        }
        else
        {
            // Status 0 or 1 with an armyId other than 300 keeps the status text ticking each
            // second. Any other status always ticks.
            heroDetails.recruitRequirements.text = hero.HeroStatusString(true);
            if (hero.status == 0 || hero.status == 1)
            {
                if (hero.armyId != 300)
                {
                    gameEngine.gameTime.OneSecChanged += new GameTime.OneSecTimerEventHandler(RefreshStatusText);
                }

                // Counts as a minor injury only when hit points are neither full nor zero. For
                // example, 40 of 100 shows heal; 0 or 100 of 100 does not.
                if (hero.heroData.hitPoints != hero.heroData.hitPointsMax && hero.heroData.hitPoints != 0)
                {
                    showHeal = true;
                    heroDetails.heroStatus.text = Language.Get("%%DESCRIPTION_HERO_MINOR_INJURY");
                }
            }
            else
            {
                gameEngine.gameTime.OneSecChanged += new GameTime.OneSecTimerEventHandler(RefreshStatusText);
            }
        }


        // Everything in the wake area is made visible first. The status branches below then hide
        // what does not apply.
        heroDetails.wakeButton.gameObject.SetActive(true);
        heroDetails.moonIcon.gameObject.SetActive(true);
        heroDetails.manaIcon.gameObject.SetActive(true);
        heroDetails.heroStatus.gameObject.SetActive(true);
        heroDetails.awakeCost.gameObject.SetActive(true);
        if (heroDetails.healButtonScript != null)
        {
            heroDetails.healButtonScript.gameObject.SetActive(false);
        }

        // Status 1 wakes with mana. The cost is the spell table value times the hero level; for
        // example, a table value of 10 at level 3 costs 30. The product is cast to ushort, so
        // values above 65535 wrap.
        if (hero.status == 1)
        {
            heroDetails.wakeButtonScript.buttonLabel.text = Language.Get("%%BTN_AWAKE");
			GameEngineLib.SharedConstantsSpellAttributes spellDefs = new GameEngineLib.SharedConstantsSpellAttributes();
			ushort heroAwakeCost = spellDefs.SpellAttributes[2, 1];
			ushort finalCost = (ushort) (heroAwakeCost * hero.heroData.level);
            heroDetails.heroStatus.text = string.Empty;
            heroDetails.awakeCost.text = finalCost.ToString();
            heroDetails.manaIcon.gameObject.SetActive(true);
            heroDetails.moonIcon.gameObject.SetActive(false);

            heroDetails.heroStatus.GetComponent<UIFontStyle>().DisableSetColor();

            // The casting check comes first, so its message wins over the mana message. Hooking
            // cast completion, removed then added so it stays single, refreshes the panel when the
            // cast ends.
            if (gameEngine.PlayerDetails().IsCastingSpell())
            {
                heroDetails.wakeButton.isEnabled = false;
                heroDetails.heroStatus.text = Language.Get("%%TITLE_ALREADY_CASTING");
                heroDetails.heroStatus.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
                gameEngine.PlayerDetails().currentSpellCastFinishedEvent -= new PlayerData.CurrentSpellCastFinished(HeroUpdated);
                gameEngine.PlayerDetails().currentSpellCastFinishedEvent += new PlayerData.CurrentSpellCastFinished(HeroUpdated);
            }
            else if (finalCost > gameEngine.PlayerDetails().mana)
            {
                heroDetails.wakeButton.isEnabled = false;
                heroDetails.heroStatus.text = Language.Get("%%DESCRIPTION_INSUFFICENT_MANA");
                heroDetails.heroStatus.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);

                heroDetails.awakeCost.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
            }
            else
            {
                heroDetails.wakeButton.isEnabled = true;
            }

            heroDetails.wakeButtonScript.buttonClickedEvent -= HandleScriptwakeButtonbuttonClickedEvent;
            heroDetails.wakeButtonScript.buttonClickedEvent += HandleScriptwakeButtonbuttonClickedEvent;
            // Applied after the mana checks, so an armyId other than 300 disables waking even with
            // enough mana.
            if (hero.armyId != 300)
            {
                heroDetails.wakeButton.isEnabled = false;
            }
        }
        else if(hero.status == 2)
        {
            // Status 2 wakes instantly. The price comes from the time left on the player's current
            // spell cast and is paid in virtual money, shown with the moon icon.
            uint awakeCost = CommonUtils.CalculateInstaBuildCost(gameEngine.RemainingTime(gameEngine.PlayerDetails().spellCastReadyAt));

            heroDetails.wakeButtonScript.buttonLabel.text = Language.Get("%%BTN_AWAKE_INSTANT");
            heroDetails.manaIcon.gameObject.SetActive(false);
            heroDetails.moonIcon.gameObject.SetActive(true);
            heroDetails.heroStatus.text = string.Empty;
            heroDetails.awakeCost.text = awakeCost.ToString();

            if(awakeCost  > gameEngine.PlayerDetails().virtualMoney)
            {
                heroDetails.wakeButton.isEnabled = false;
                heroDetails.heroStatus.text = Language.Get("%%DESCRIPTION_INSUFFICENT_MOONSTONE");
                heroDetails.heroStatus.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
                heroDetails.awakeCost.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
            }
            else
            {
                heroDetails.wakeButton.isEnabled = true;
            }

            heroDetails.wakeButtonScript.buttonClickedEvent -= HandleScriptwakeButtonbuttonClickedEvent;
            heroDetails.wakeButtonScript.buttonClickedEvent += HandleScriptwakeButtonbuttonClickedEvent;
        }
        else
        {
            // Any status other than 1 or 2 has no wake option, so the whole wake area is hidden.
            heroDetails.wakeButton.gameObject.SetActive(false);
            heroDetails.moonIcon.gameObject.SetActive(false);
            heroDetails.manaIcon.gameObject.SetActive(false);
            heroDetails.heroStatus.gameObject.SetActive(false);
            heroDetails.awakeCost.gameObject.SetActive(false);
        }

        // The heal controls appear only for own heroes with a minor injury, and not in a release
        // build. They reuse awakeCost to show the missing hit points: 40 of 100 shows 60, coloured
        // red when that exceeds the player's mana.
        if (showHeal && !isHeroRecruit)
        {
            heroDetails.heroStatus.gameObject.SetActive(true);
            if (!gameEngine.IsReleaseBuild())
            {
                heroDetails.healButtonScript.gameObject.SetActive(true);
                heroDetails.manaIcon.gameObject.SetActive(true);
                heroDetails.awakeCost.gameObject.SetActive(true);

                heroDetails.healButtonScript.buttonClickedEvent -= HandleHeroDetailshealButtonScriptbuttonClickedEvent;
                heroDetails.healButtonScript.buttonClickedEvent += HandleHeroDetailshealButtonScriptbuttonClickedEvent;

                heroDetails.healButtonScript.buttonLabel.text = Language.Get("%%BTN_HEAL_NOW");
                heroDetails.awakeCost.text = (hero.heroData.hitPointsMax - hero.heroData.hitPoints).ToString();

                if ((hero.heroData.hitPointsMax - hero.heroData.hitPoints) > gameEngine.PlayerDetails().mana)
                {
                    heroDetails.awakeCost.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
                }
            }
        }

        // The hero model is updated only when a camera tagged ZoomInCamera exists in the scene.
        GameObject heroModelStage = GameObject.FindGameObjectWithTag("ZoomInCamera");

        if(heroModelStage  != null)
        {
            ZoomInBehaviour zib = heroModelStage.GetComponent<ZoomInBehaviour>();
            zib.SetHero(hero.heroData.classId, hero.status, hero.armyId == 300);
        }

        // Recruit mode shows the gold cost and hides experience; the other modes do the reverse.
        if ( isHeroRecruit )
        {
            heroDetails.costLabel.gameObject.SetActive(true);
            heroDetails.costValue.gameObject.SetActive(true);

            if ( heroDetails.xpLabel != null )
            {
                heroDetails.xpLabel.gameObject.SetActive(false);
            }
            if ( heroDetails.xpValue != null )
            {
                heroDetails.xpValue.gameObject.SetActive(false);
            }
        }
        else
        {
            heroDetails.costLabel.gameObject.SetActive(false);
            heroDetails.costValue.gameObject.SetActive(false);

            if(heroDetails.xpLabel != null)
            {
                heroDetails.xpLabel.gameObject.SetActive(true);
            }
            if(heroDetails.xpValue != null)
            {
                heroDetails.xpValue.gameObject.SetActive(true);
            }
        }
		// A running cast of spell 2 disables waking for a status 1 hero. Because this comes after
		// the status branch, it overrides the enable set there.
		if ( gameEngine.PlayerDetails().spellCastId == 2 &&  gameEngine.RemainingTime( gameEngine.PlayerDetails().spellCastReadyAt ) > 0 &&  hero.status == 1 )
		{
			heroDetails.wakeButton.isEnabled = false;
		}


        if (heroDetails != null)
		{
            heroDetails.LocalizeLabels(isHeroRecruit);
        }
		// Outside recruit mode, the recruit button serves release and is enabled only while the
		// hero is at home. In recruit mode, its state is left as FillStatistics and
		// CheckRecruitRequirements set it.
		if (!selectedHero.IsHeroAtHome() && !isHeroRecruit)
		{
			heroDetails.recruitBtn.GetComponent<UIButton>().isEnabled = false;
		}
		else if (!isHeroRecruit)
		{
			heroDetails.recruitBtn.GetComponent<UIButton>().isEnabled = true;
		}
	}

    private void HandleHeroDetailshealButtonScriptbuttonClickedEvent(int id)
    {
        LogError("HeroRecruitDialogScript::HandleHeroDetailshealButtonScriptbuttonClickedEvent - not implemented");
    }

    /// <summary>
    /// Called every second while subscribed. It rewrites the status line from selectedHero, so it
    /// relies on a selection being present.
    /// </summary>
    private void RefreshStatusText()
    {
        Log("HeroRecruitDialogScript::RefreshStatusText");
        heroDetails.recruitRequirements.text = selectedHero.HeroStatusString( true );
    }
	
	// Fill hero statistics
	private void FillStatistics(HeroDetails hero)
	{
		Log("HeroRecruitDialog::FillStatistics");
        heroDetails.heroClass.text = defs.HeroClass(hero.heroData.classId);
        if (!isHeroRecruit && heroDetails.xpValue != null)
        {
            // Shown as current experience over the cap for the next level, for example "120/200".
            heroDetails.xpValue.text = hero.heroData.experience + "/" + CommonUtils.GetHeroNextLevelCap(hero.heroData.level);
        }
		heroDetails.heroDescription.text = defs.HeroClassDescription(hero.heroData.classId);
		heroDetails.attackValue.text = hero.heroData.offencePower.ToString();
		heroDetails.defenseValue.text = hero.heroData.defencePower.ToString();
        heroDetails.healthValue.text = hero.heroData.hitPoints + " / " + hero.heroData.hitPointsMax.ToString();
        if (heroDetails.boostValue != null)
        {
            heroDetails.boostValue.text = CommonUtils.GetHeroBoost(hero.heroData.level) + "%";
        }
		heroDetails.lootValue.text = hero.heroLootMax.ToString();
		heroDetails.speedValue.text = hero.heroSpeed.ToString();
		heroDetails.upkeepValue.text = hero.upkeep_food.ToString();
		heroDetails.costValue.text = hero.cost_gold.ToString();
		heroDetails.heroName.text = hero.heroName;
		heroDetails.heroLevel.text = string.Format(Language.Get("%%NAME_LEVEL_HERO"), hero.heroData.level.ToString());
        // The button carries the class id, though HeroRecruited reads the class from selectedHero
        // rather than from this id.
        heroDetails.recruitBtn.buttonId = hero.heroData.classId;
        heroDetails.recruitBtn.buttonClickedEvent -= new ButtonInitScript.ButtonClicked(HeroRecruited);
        heroDetails.recruitBtn.buttonClickedEvent += new ButtonInitScript.ButtonClicked(HeroRecruited);

        // Colours are reset and the button enabled before the checks, so a previous hero's red
        // marks do not carry over. CheckRecruitRequirements runs after this and can disable the
        // button again.
        heroDetails.costValue.GetComponent<UIFontStyle>().ChangeToOriginalColor();
        heroDetails.costLabel.GetComponent<UIFontStyle>().ChangeToOriginalColor();
        heroDetails.upkeepValue.GetComponent<UIFontStyle>().ChangeToOriginalColor();
        heroDetails.upkeepLabel.GetComponent<UIFontStyle>().ChangeToOriginalColor();
        heroDetails.recruitButton.isEnabled = true;
        // Both checks apply only in recruit mode. Upkeep is compared with the town's food delta;
        // for example, upkeep 5 against a delta of 3 blocks recruiting.
        if (hero.cost_gold > gameEngine.PlayerDetails().gold && isHeroRecruit)
        {
            heroDetails.costValue.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
            heroDetails.costLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
            heroDetails.recruitButton.isEnabled = false;
        }

        if (townGameServer != null && isHeroRecruit && hero.upkeep_food > townGameServer.townData.food_delta)
        {

            heroDetails.upkeepValue.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
            heroDetails.upkeepLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
            heroDetails.recruitButton.isEnabled = false;
        }
	}

    /// <summary>
    /// Each failed check calls SetErrorText, which replaces the text. When both fail, the
    /// hero-limit message is the one shown.
    /// </summary>
    private void CheckRecruitRequirements(int classId)
    {
        Log("CheckRecruitRequirements::CheckClassBarracks");
        heroDetails.recruitRequirements.text = string.Empty;
        if (townGameServer != null && isHeroRecruit)
        {
            // Finds the class-specific barracks type and requires it at level 1 or above.
            int buildingId = townGameServer.GetBarracksTypeByClassId(classId);
            if (!townGameServer.HasBuildingAtLevel((ushort)buildingId, 1))
            {
                SetErrorText(string.Format(Language.Get("%%RECRUIT_HERO_NO_CLASSBARRACKS"), defs.BuildingName(buildingId)));
            }
        }

        if (gameEngine != null)
        {
            HeroEngine hEngine = gameEngine.GetComponent<HeroEngine>();
            int hCount = 0;
            // Counts heroes owned by the current player. At 5 or more, for example with five
            // already owned, recruiting is blocked.
            foreach (HeroDetails h in hEngine.HeroList())
            {
                if (h.ownerId == gameEngine.PlayerId())
                {
                    hCount++;
                }
            }
            Log("Hero count: " + hCount + ", max: " + 5);
            if (hCount >= 5)
            {
                SetErrorText(Language.Get("%%DESCR_MAX_HEROES"));
            }
        }
    }

    private void SetErrorText(string errorText)
    {
        // Replaces, rather than appends to, any earlier message and disables the recruit button.
        heroDetails.recruitRequirements.text = errorText;
        heroDetails.recruitRequirements.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
        heroDetails.recruitButton.isEnabled = false;
    }

    /// <summary>
    /// Opens the rename dialog prefilled with the current name. The result returns through
    /// renameDialogAcceptedEvent to RenameFinished.
    /// </summary>
    private void HeroRenameCalled(int id)
    {
        Log("Launch hero rename");
        uiManager.LaunchRenameDialog(selectedHero.heroName);
    }

    /// <summary>
    /// An unchanged name does nothing. Otherwise the name is set on selectedHero and on the hero
    /// engine entry with the same heroId, which may be the same object, before the server is told.
    /// </summary>
    private void RenameFinished(string name)
    {
        if (name != selectedHero.heroName)
        {
            Log("Set name to: " + name);
            selectedHero.heroName = name;
            HeroEngine heroEngine = gameEngine.GetComponent<HeroEngine>();
            for (int i = 0; i < heroEngine.HeroList().Count; i++)
            {
                HeroDetails h = (HeroDetails)heroEngine.HeroList()[i];
                if (h.heroData.heroId == selectedHero.heroData.heroId)
                {
                    h.heroName = name;
                    break;
                }
            }
            gameServer.HeroInfoSet(gameEngine.PlayerId(), selectedHero.heroData.heroId, name);
        }
    }

    public void FinalizeDialog()
    {
        // Lays out the cards again after they were added or removed from outside.
        actionGrid.transform.GetChild(0).GetComponent<UIGrid>().Reposition();
    }

	/// <summary>
	/// Signature used by card buttons, which pass their buttonId and buttonIdStr, the hero level.
	/// The stored destination is kept.
	/// </summary>
	public void HeroSelected(int id, string level)
	{
		HeroSelected(id, level, heroDestination);
	}
    
	public void HeroSelected(int id, string level, Vector2 destination)
    {
        Log("Hero selected: " + id + " destination: "+destination);
		heroDestination = destination;
		
		HeroDetails[] playerCreatedHeroList;
        // Recruit mode lists the heroes of a freshly initialised TavernProducts. The other modes
        // list the player's heroes.
        if (isHeroRecruit && townGameServer != null)
        {
            UIGrid grid = actionGrid.transform.GetChild(0).GetComponent<UIGrid>();
            TavernProducts tp = new TavernProducts();
            tp.Init();
			playerCreatedHeroList = tp.heroList;
        }
        else
        {
			System.Collections.ArrayList heroList = gameEngine.GetComponent<HeroEngine>().HeroList();
			System.Collections.Generic.List<HeroDetails> newList = new System.Collections.Generic.List<HeroDetails>();
			// Taken here because AddExistingHeroItemOld, called below in battle mode, writes into
			// this copy.
			idleSoldiers = GameEngine.Instance().GetComponent<HeroEngine>().CopyOfIdleSoldiers();
			foreach (HeroDetails hero in heroList)
			{
				if (hero.isPlayerHero)
				{
					if (target == SelectionTarget.Battle)                   //Defenders
					{
						// Battle mode offers only heroes with armyId 300 and hit points above
						// zero.
						if (hero.heroData.armyId == 300 && hero.heroData.hitPoints > 0)
						{
							newList.Add(hero);
						}
					}
					else if (target != SelectionTarget.Battle)			//All
					{
						newList.Add(hero);
					}
				}
			}
			playerCreatedHeroList = newList.ToArray();
        }
		
        // Add new items if grid is empty
        if (actionGrid.transform.GetChild(0).transform.GetChildCount() == 0)
        {
			foreach(HeroDetails hero in playerCreatedHeroList)
            {
				// Outside battle mode, cards use HeroCardScript and are named by heroId, which
				// RemoveHeroItem relies on. Battle mode adds cards only for status 0 heroes.
				if (target != SelectionTarget.Battle)
				{
						GameObject newHeroObject = NGUITools.AddChild(actionGrid.transform.GetChild(0).gameObject, heroTemplate);

						newHeroObject.name = hero.heroData.heroId.ToString();

                        HeroCardScript newItem = newHeroObject.GetComponent<HeroCardScript>();
                        newItem.attackStrenght.text = hero.heroData.offencePower.ToString();
                        newItem.defenseStrenght.text = hero.heroData.defencePower.ToString();
                        newItem.maintenanceCost.text = hero.upkeep_food.ToString();
                        newItem.recruitCost.text = hero.cost_gold.ToString();
                        newItem.labelClass.text = defs.HeroClass(hero.heroData.classId);
                        newItem.level.text = hero.heroData.level.ToString();

                        newItem.name.text = hero.heroName;
                        newItem.icon.spriteName = defs.HeroIconName(hero.heroData.classId);

                        newItem.button.buttonId = hero.heroData.heroId;
                        newItem.button.buttonIdStr = hero.heroData.level.ToString();
                        newItem.iconInComa.gameObject.SetActive(hero.status == 1);
                        newItem.iconAwaking.gameObject.SetActive(hero.status == 2);
                        
                        // Removing before adding keeps a single subscription.
                        newItem.button.buttonClickedActionEvent -= new ButtonInitScript.ButtonClickedAction(HeroSelected);
                        newItem.button.buttonClickedActionEvent += new ButtonInitScript.ButtonClickedAction(HeroSelected);
				}
				else if (hero.status == 0)
				{
					AddExistingHeroItemOld(hero, Language.Get("%%BTN_SEND_SHORT"));
				}
            }
			if (target == SelectionTarget.Battle)
			{
				// Two removals clear up to two earlier subscriptions. The addition then leaves the
				// arrival timer subscribed once.
				gameEngine.gameTime.OneSecChanged -= UpdateArrivalTimes;
				gameEngine.gameTime.OneSecChanged -= UpdateArrivalTimes;
				gameEngine.gameTime.OneSecChanged += UpdateArrivalTimes;
			}

            actionGrid.transform.GetChild(0).GetComponent<UIGrid>().Reposition();
        }
		
		// Cards are built only while the grid is empty. Later calls only move the highlight and
		// pick the hero whose id and level text both match; for example, id 3 with level "2"
		// selects heroId 3 at level 2. If nothing matches, the panel keeps its previous hero.
		if (target != SelectionTarget.Battle)
		{
			HighlightSelected(id, level);
			foreach (HeroDetails hero in playerCreatedHeroList)
			{
				if (hero.heroData.heroId == (ushort)id && hero.heroData.level.ToString() == level)
				{
					FillHeroDetails(hero);
					break;
				}
			}
		}
    }

    /// <summary>
    /// Status 1 wakes with mana and hooks mana changes so the panel refreshes once the mana is
    /// spent. Any other status, in practice 2 since the button shows only then, buys an instant
    /// wake.
    /// </summary>
    private void HandleScriptwakeButtonbuttonClickedEvent(int id)
    {
        if (selectedHero.status == 1)
        {
            gameEngine.PlayerDetails().manaChangedEvent -= HeroUpdated;
            gameEngine.PlayerDetails().manaChangedEvent += HeroUpdated;
            gameServer.HeroAwake(selectedHero.heroData.heroId);
        }
        else
        {
            gameServer.HeroAwakeInstant(selectedHero.heroData.heroId);
        }
    }
    
	/// <summary>
	/// The card lifted is the one whose 1-based position in the grid equals heroId, not the one
	/// whose button id matches. For example, heroId 3 lifts the third card, and -1 lowers every
	/// card.
	/// </summary>
	private void HighlightSelected(int heroId, string level)
    {
        LogError("HeroRecruitDialogScript::HighlightSelected - " + heroId);
        currentHighlighted = heroId;
        if (actionGrid != null)
        {
            int amount = actionGrid.transform.GetChild(0).transform.GetChildCount();
            for (int i = 0; i < amount; i++)
            {
                Transform item = actionGrid.transform.GetChild(0).transform.GetChild(i);

                HeroCardScript heroItem = item.GetComponent<HeroCardScript>();
                GameObject containerItem = null;
                if (heroItem != null)
                {
                    containerItem = heroItem.containerItem;
                }
                else
                {

                    UnitCardScript unitItem = item.GetComponent<UnitCardScript>();
                    if (unitItem != null)
                    {
                        containerItem = unitItem.containerItem;
                    }
                }

                if (containerItem != null)
                {
                    if (heroId == (i + 1))
                    {
                        LogError("HeroRecruitDialogScript::HighlightSelected - move card up: " + i);
                        // Moves the card's inner container 20 units up in local space over half a
                        // second; the branch below returns it to the origin.
                        iTween.MoveTo(containerItem, iTween.Hash("position", new Vector3(0f, 20f, 0f), "time", .5f, "islocal", true));
                    }
                    else
                    {
                        LogError("HeroRecruitDialogScript::HighlightSelected - move card down: " + i);
                        iTween.MoveTo(containerItem, iTween.Hash("position", Vector3.zero, "time", .5f, "islocal", true));
                    }
                }
                else
                {
                    LogError("HeroRecruitDialogScript::HighlightSelected - container null");
                }
            }
        }
        else
        {
            LogError("HeroRecruitDialogScript::HighlightSelected - action grid null");
        }
    }

    /// <summary>
    /// Recruit mode recruits at once from the selected hero's class, level and name, closes the
    /// dialog and refreshes town resources. Details mode asks for confirmation first. Battle mode
    /// does nothing.
    /// </summary>
    private void HeroRecruited(int id)
    {
        Log("hero recruit pressed, id: " + id);

        if (target == SelectionTarget.Recruit)
        {
            gameEngine.GetComponent<HeroEngine>().RecruitNewHero(selectedHero.heroData.classId, selectedHero.heroData.level, selectedHero.heroName);
            CloseHeroRecruitDialogDialog(true);
            townGameServer.UpdateTownResources();
        }
        else if (target == SelectionTarget.Details)
        {
			releaseConfirmationPending = true;
			uiManager.LaunchConfirmationDialog(Language.Get("%%HERO_RELEASE_DIALOG_TITLE"), string.Format(Language.Get("%%HERO_RELEASE_CONFIRMATION_DESCRIPTION"), selectedHero.heroName));
        }
    }

    /// <summary>
    /// Lowers every card before closing, except in battle mode.
    /// </summary>
    public override void CloseDialog()
    {
        LogError("HeroRecruitDialogScript::CloseDialog");
        if (target != SelectionTarget.Battle)
        {
            HighlightSelected(-1, "-1");
        }
        CloseHeroRecruitDialogDialog();
    }

    public void CloseHeroRecruitDialogDialog(bool closeAnyway = false)
    {
        LogError("HeroRecruitDialogScript - CloseDialog");
	    // Removal goes through the town UI manager.
	    townUIManager.RemoveCurrentDialog ();
    }
    
    /// <summary>
    /// Runs for every accepted confirmation dialog while this dialog is subscribed, and releases
    /// the currently selected hero only when HeroRecruited asked for that confirmation.
    /// </summary>
    private void ConfirmationFinished()
    {
        if (!releaseConfirmationPending)
        {
            return;
        }
        releaseConfirmationPending = false;
        // Finds the selected hero's card by button id, releases that hero and removes only this
        // card.
        int amount = actionGrid.transform.GetChild(0).transform.GetChildCount();
        for (int i = 0; i < amount; i++)
        {
            Transform item = actionGrid.transform.GetChild(0).transform.GetChild(i);

            HeroCardScript heroItem = item.GetComponent<HeroCardScript>();
            if (heroItem != null && heroItem.button.buttonId == selectedHero.heroData.heroId)
            {
                gameEngine.GetComponent<HeroEngine>().ReleaseHero(selectedHero);
                Destroy(item.gameObject);
                // Destroy takes effect at the end of the frame, so index i still holds the
                // destroyed card. Moving it out of the grid keeps the pending reposition from
                // counting it.
                actionGrid.transform.GetChild(0).GetComponent<UIGrid>().transform.GetChild(i).parent = transform;
                actionGrid.transform.GetChild(0).GetComponent<UIGrid>().repositionNow = true;
                break;
            }
        }
        // Resources and the hero list are refreshed even when no card matched.
        townGameServer.UpdateTownResources();
        gameEngine.GetComponent<HeroEngine>().RefreshHeroes();	
    }

    /// <summary>
    /// Builds a HeroItemScript card under the grid, named by heroId. It fills texts, sliders and
    /// shortage colours.
    /// </summary>
    public HeroItemScript AddHeroItemOld(HeroDetails newHero)
    {
        Log("HeroRecruitDialogScript::AddHeroItem -With Hero Details");
        GameObject newItem = NGUITools.AddChild(actionGrid.transform.GetChild(0).gameObject, heroTemplate);
        newItem.name = newHero.heroData.heroId.ToString();
        HeroItemScript hItemScrpt = newItem.GetComponent<HeroItemScript>();
        hItemScrpt.heroNameLabel.text = newHero.heroName;
        hItemScrpt.heroDescriptionLabel.text = newHero.heroSlogan;
        hItemScrpt.heroIcon.spriteName = defs.HeroIconName(newHero.heroData.classId);
        hItemScrpt.heroLevelLabel.text = newHero.heroData.level + "";
        hItemScrpt.classId = newHero.heroData.classId;
        hItemScrpt.classLabel.text = defs.HeroClass(newHero.heroData.classId);
        hItemScrpt.costGoldLabel.text = Language.Get("%%UNIT_COST");
        hItemScrpt.costGold.text = newHero.cost_gold + "";
        hItemScrpt.costGoldIcon.SetActive(true);

        if (isHeroRecruit)
        {
            hItemScrpt.upkeepCostLabel.text = Language.Get("%%HERO_UPKEEP");
            hItemScrpt.upkeep.text = newHero.upkeep_food + "";
        }

        // Fill is power divided by 20 times level; for example, 50 offence at level 2 gives 50 /
        // 40 = 1.25. Level 0 divides by zero in float and gives infinity or NaN.
        float offenseFillVal = (float)newHero.heroData.offencePower / (20f * newHero.heroData.level);
        float defenseFillVal = (float)newHero.heroData.defencePower / (20f * newHero.heroData.level);
        Log("HeroRecruit - Off and Def fillers: " + offenseFillVal + ", " + defenseFillVal);
        hItemScrpt.offenceSlider.sliderValue = offenseFillVal;
        hItemScrpt.defenceSlider.sliderValue = defenseFillVal;
        Log("HeroRecruit - Actual Off and Def fillers: " + hItemScrpt.offenceSlider.sliderValue + ", " + hItemScrpt.defenceSlider.sliderValue);

        bool canRecruit = true;
        // Insufficient gold colours the cost red, and upkeep above the town's food delta colours
        // the upkeep red.
        if (newHero.cost_gold > gameEngine.PlayerDetails().gold)
         {
            hItemScrpt.costGold.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
            canRecruit = false;
        }

        if (townGameServer != null && newHero.upkeep_food > townGameServer.townData.food_delta)
        {
            hItemScrpt.upkeep.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
            canRecruit = false;
        }

        if (!isAwailableHerohouses)
        {
            canRecruit = false;
        }

        return hItemScrpt;
    }

    public HeroItemScript AddExistingHeroItemOld(HeroDetails newHero, string buttonLabel)
    {
		Log("HeroRecruitDialogScript::AddExistingHeroItem -With Hero Details");
        // Zeroes the idle soldier entry at the index equal to the hero's class id. idleSoldiers
        // must already be filled by HeroSelected, and the class id must fall inside it.
        idleSoldiers[(int)newHero.heroData.classId] = 0;
        HeroItemScript hItemScrpt = AddHeroItemOld(newHero);
        GameEngineLib.SharedConstantsUnitAttributes unitDefs = new GameEngineLib.SharedConstantsUnitAttributes();
        uint heroMaxLoot = newHero.heroLootMax;
		hItemScrpt.heroDetailsElement.GetComponent<HeroDetailsList>().FillDetails(newHero, heroMaxLoot);
		hItemScrpt.heroDetailsElement.SetActive(false);
		hItemScrpt.heroDescriptionLabel.text = newHero.HeroStatusString(true);
        hItemScrpt.heroCardButton.buttonId = newHero.heroData.heroId;

        // The cost slot is reused for soldiers and always shows 0 here.
        hItemScrpt.costGoldLabel.text = Language.Get("%%NAME_SOLDIERS");
        uint expectedLoot = 0;
        hItemScrpt.hpLabel.text = Language.Get("%%PREFIX_HITPOINTS");
        hItemScrpt.hp.text = newHero.heroData.hitPoints + " / " + newHero.heroData.hitPointsMax;
        hItemScrpt.costGold.text = expectedLoot + "";
        hItemScrpt.costGoldIcon.SetActive(false);

        hItemScrpt.upkeepCostLabel.text = Language.Get("%%HERO_UPKEEP");

        hItemScrpt.costGold.GetComponent<UIFontStyle>().DisableSetColor();
        hItemScrpt.upkeep.GetComponent<UIFontStyle>().DisableSetColor();
        // A click on the card toggles its detail element through SwitchElements.
        hItemScrpt.heroCardButton.buttonClickedEvent -= hItemScrpt.SwitchElements; //Remove previous event if set
        hItemScrpt.heroCardButton.buttonClickedEvent += hItemScrpt.SwitchElements; //Add event

        hItemScrpt.timeToDestinationLabel.text = string.Empty;
        hItemScrpt.timeToDestinationValue.text = string.Empty;
        hItemScrpt.arrivalLabel.text = string.Empty;
        hItemScrpt.arrivalValue.text = string.Empty;
		// SendAll, SendSelected and UpdateArrivalTimes read this reference to find the hero behind
		// the card.
		hItemScrpt.heroDetails = newHero;
        return hItemScrpt;
    }
	
	/// <summary>
	/// Called every second in battle mode. The army moves at the speed of its slowest selected
	/// member, counting heroes marked for attack and unit rows with a selected amount above zero.
	/// </summary>
	private void UpdateArrivalTimes()
	{
		LogError("UpdateArrivalTimes - Heroes does not move alone anymore");

		//Set target team speed per slowest member
		ushort armySpeed = 65535;
		
			int heroCount = actionGrid.transform.GetChild(0).transform.GetChildCount();

			for (int i = 0; i < heroCount; i++)
			{
				Transform heroContainer = actionGrid.transform.GetChild(0).transform.GetChild(i);

				HeroItemScript heroItem = heroContainer.GetComponent<HeroItemScript>();
				if(heroItem != null && heroItem.heroDetails != null && heroItem.isSelectedForAttack)
				{
					if (heroItem.heroDetails.heroSpeed < armySpeed)
					{
						armySpeed = heroItem.heroDetails.heroSpeed;
					}
				}
			}
			
			UnitItemScript unitItemScrpt = unitTemplate.gameObject.GetComponent<UnitItemScript>();
			if (unitItemScrpt != null)
			{
				for (int i = 0; unitItemScrpt.unitItemList.Count > i; i++)
				{
					UnitForAttackItem ui = unitItemScrpt.unitItemList[i];
					if (ui.selectedAmount > 0 && ui.speed < armySpeed)
					{
						armySpeed = ui.speed;
					}
				} 
			}

			LogError("HerorecruitDialogScript::UpdateArrivalTimes - army speed: " + armySpeed);
			if (armySpeed == 65535)
			{
				LogError("HerorecruitDialogScript::UpdateArrivalTimes - none was selected");
				arrivalTimeLabel.text = string.Empty;
			}
			else
			{
				// Estimated from the player's own position to heroDestination at the computed
				// speed.
				arrivalTimeLabel.text = Language.Get("%%DESCR_TRAVEL_ARRIVAL") + ": " + CommonUtils.ArrivalTimeToDestination(armySpeed, new Vector2((float)gameEngine.CurrentOwnX(), (float)gameEngine.CurrentOwnY()), heroDestination, true);
			}
	}

	/// <summary>
	/// Rebuilds the unit card from the current idle soldier counts, only in battle mode with a unit
	/// template. It runs from Start and on every army headcount update.
	/// </summary>
	private void InitUnitCard()
	{
		if (unitTemplate != null && target == SelectionTarget.Battle)
		{
			GameEngineLib.SharedConstantsUnitAttributes unitDefs = new GameEngineLib.SharedConstantsUnitAttributes();
			UnitItemScript unitItemScrpt = unitTemplate.gameObject.GetComponent<UnitItemScript>();
			unitItemScrpt.ClearAll();
			uint[] s = GameEngine.Instance().GetComponent<HeroEngine>().CopyOfIdleSoldiers();
			for (int i = 0; i < s.Length; i++)
			{
				// Only unit type indexes 1 to 8 with soldiers are listed. Column 5 of the unit
				// table supplies the value given to each row.
				if (i > 0 && i < 9 && s[i] > 0)
				{
					unitItemScrpt.AddItem(i, s[i], (ushort)unitDefs.UnitAttributes[i, 5]);
				}
			}
		} 
	}
	
	private void SendAll()
	{
		//0-indexed, 8 units, up to 5 heroes each
		byte[,] soldiers = new byte[8,5];
		for (int i = 0; i < 8; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				//50 is empty, other defaults to 0-7 for corresponding units
				soldiers[i, j] = 50;
			}
		}
		// Next free column for each class row.
		int[] filledIndexes = new int[8];
		for (int i = 0; i < 8; i++)
		{
			filledIndexes[i] = 0;
		}
		
		for (int i = 0; i < actionGrid.transform.GetChild(0).transform.GetChildCount(); i++)
		{
			Transform item = actionGrid.transform.GetChild(0).transform.GetChild(i);
			
			HeroItemScript heroItem = item.GetComponent<HeroItemScript>();
			if (heroItem != null && heroItem.heroDetails != null )
			{
				// Each hero goes into the row of its class at the next free column. For example,
				// two class 3 heroes with ids 11 and 14 give [3,0] = 11 and [3,1] = 14. A sixth
				// hero of one class, or a class id of 8 or more, is out of range.
				soldiers[heroItem.heroDetails.heroData.classId, filledIndexes[heroItem.heroDetails.heroData.classId]] =  heroItem.heroDetails.heroData.heroId;
				filledIndexes[heroItem.heroDetails.heroData.classId]++;
				// Detaching first drops the child count at once, since Destroy is deferred. The
				// index is then stepped back so the card that moved into this slot is not skipped.
				item.transform.parent = null;
				Destroy(item.gameObject);
				i--;
			}
		}
        actionGrid.transform.GetChild(0).GetComponent<UIGrid>().Reposition();
        unitTemplate.gameObject.GetComponent<UnitItemScript>().ClearAll();
		if (armySelectedForAttackEvent != null)
		{
			// Sends every hero card along with the full idle soldier copy.
			armySelectedForAttackEvent(soldiers, GameEngine.Instance().GetComponent<HeroEngine>().CopyOfIdleSoldiers());
		}

	}

	/// <summary>
	/// Like SendAll, but only heroes marked for attack and the selected soldier amounts are sent.
	/// The unit card is refilled with what remains.
	/// </summary>
	private void SendSelected()
	{
		//0-indexed, 8 units, up to 5 heroes each
		byte[,] soldiers = new byte[8,5];
		for (int i = 0; i < 8; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				//50 is empty, other defaults to 0-7 for corresponding units
				soldiers[i, j] = 50;
			}
		}
		int[] filledIndexes = new int[8];
		for (int i = 0; i < 8; i++)
		{
			filledIndexes[i] = 0;
		}
		
		for (int i = 0; i < actionGrid.transform.GetChild(0).transform.GetChildCount(); i++)
		{
			Transform item = actionGrid.transform.GetChild(0).transform.GetChild(i);
			
			HeroItemScript heroItem = item.GetComponent<HeroItemScript>();
			if (heroItem != null && heroItem.heroDetails != null && heroItem.isSelectedForAttack)
			{
				soldiers[heroItem.heroDetails.heroData.classId, filledIndexes[heroItem.heroDetails.heroData.classId]] =  heroItem.heroDetails.heroData.heroId;
				filledIndexes[heroItem.heroDetails.heroData.classId]++;
				item.transform.parent = null;
				Destroy(item.gameObject);
				i--;
			}
		}
        actionGrid.transform.GetChild(0).GetComponent<UIGrid>().Reposition();
		UnitItemScript unitItemScrpt = unitTemplate.gameObject.GetComponent<UnitItemScript>();
		uint[] selectedSoldiers = new uint[8];
		uint selectedSoldiersCount = 0;
		uint[] residualSoldiers = GameEngine.Instance().GetComponent<HeroEngine>().CopyOfIdleSoldiers();
		
		// Each unit row sets its type's selected count and takes it off the idle copy. The uint
		// subtraction wraps if a row selects more than is idle.
		foreach(UnitForAttackItem unitFromCard in unitItemScrpt.unitItemList)
		{
			selectedSoldiers[(byte) unitFromCard.unitType] = unitFromCard.selectedAmount;
			selectedSoldiersCount += unitFromCard.selectedAmount;
			residualSoldiers[(byte) unitFromCard.unitType] -= unitFromCard.selectedAmount;
		}

		unitItemScrpt.ClearAll();
		GameEngineLib.SharedConstantsUnitAttributes unitDefs = new GameEngineLib.SharedConstantsUnitAttributes();
		
		// Rebuilds the unit card from the leftover counts, with the same 1 to 8 index filter as
		// InitUnitCard.
		for (int i = 0; i < residualSoldiers.Length; i++)
		{
			if (i > 0 && i < 9 && residualSoldiers[i] > 0)
			{
				unitItemScrpt.AddItem(i, residualSoldiers[i], (ushort)unitDefs.UnitAttributes[i, 5]);
			}
		}
		
		if (armySelectedForAttackEvent != null)
		{
			armySelectedForAttackEvent(soldiers, selectedSoldiers);
		}
	}
}
