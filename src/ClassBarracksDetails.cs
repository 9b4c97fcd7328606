/*
 * Drives a class barracks building. Awake resolves the hero class it trains, subscribes to
 * barracks updates to keep soldier and injured counts current, and attaches production data.
 * LaunchDialog opens the shared building dialog and adds one card per hero of that class, plus one
 * unit card. Clicking a card opens a class barracks sub-dialog on demand. The sub-dialog shows
 * either one hero's details or the unit recruit slider with counts. Both click handlers create the
 * sub-dialog script once and then reuse it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ClassBarracksDetails : BuildingDetails 
{
    public byte classId;
    public GameObject soldierRecruitDialog;
    public GameObject recruitSoldiersBtn;
    private ClassBarrackDialogScript dialogScript;
    public GameObject heroCardPrefab;
    public GameObject unitCardPrefab;
    /// <summary>
    /// Soldiers of this class in town, refreshed by GetHeadcount.
    /// </summary>
    public uint myHeadCount = 0;
    /// <summary>
    /// Injured soldiers in town plus injured ones travelling, refreshed by GetHeadcount.
    /// </summary>
    public uint myInjuredCount = 0;
    private GameObject recruitBtnInstance;
    private bool extraZoom;

    void Awake()  
    {        
        Init();
        // buildingType must already hold the barracks type here, because classId is derived from
        // it and Init does not set it.
        classId = townServer.GetClassIdByBarracksType(buildingType);
        // Paired with the unsubscribe in OnDestroy, so a destroyed barracks is not called back.
        townServer.TownBarracksUpdated += GetHeadcount;

        // define dependancies
        neededBuildings = new BuildingDetails.NeededBuilding[0];
        productions = new ClassBarracksProducts();
        productions.Init();

        GetHeadcount();
    }

    public override bool CanDowngrade()
    {
        bool value = base.CanDowngrade();
        if (value)
        {
            // On top of the base rule, a level 1 barracks cannot be downgraded while units of its
            // class are in training. Above level 1, training does not block it.
            value = buildingLevel > 1 || !townServer.Queue().HasClassUnitsInTraining(classId);
        }

        return value;
    }

    void OnDestroy()
    {
        townServer.TownBarracksUpdated -= GetHeadcount;
    }

	/*
	 * Show the building dialog
	 * @return bool success or fail
	 */
	public override bool LaunchDialog()
	{ 
        Log("ClassBarracksDetails::LaunchDialog");
        base.LaunchDialog();

        // Counts are refreshed before the cards are built.
        GetHeadcount();

        HeroEngine engine = GameEngine.Instance().GetComponent<HeroEngine>();

        int i = 0;
        extraZoom = false;
        // i counts only heroes of this class and becomes each card's index, so the first matching
        // hero is 0.
        foreach (HeroDetails hero in engine.HeroList())
        {
            if (hero.heroData.classId == classId)
            {
                //Info Dialog - Fill Dialog
                GameObject heroElement = baseDialogScript.AddCustomHeroElement(heroCardPrefab);
                heroElement.name = "01";
                
                HeroCardScript script = heroElement.GetComponent<HeroCardScript>();
                script.button.buttonClickedActionEvent += LaunchHeroDetailsDialog;
                // LaunchHeroDetailsDialog uses the hero id to find the hero and parses the index
                // string back to highlight the card.
                script.button.buttonId = hero.heroData.heroId;
                script.button.buttonIdStr = i.ToString();
                i++;

                script.attackStrenght.text = hero.heroData.offencePower.ToString();
                script.defenseStrenght.text = hero.heroData.defencePower.ToString();
                script.name.text = hero.heroName;                
                script.level.text = hero.heroData.level.ToString();
                script.labelClass.text = definitions.HeroClass(hero.heroData.classId);
                script.maintenanceCost.text = hero.upkeep_food.ToString();
                script.recruitCost.text = hero.cost_gold.ToString();
                script.icon.spriteName = definitions.HeroIconName(hero.heroData.classId);
                // Each status badge shows only when the hero is in its matching state.
                script.iconInComa.gameObject.SetActive(hero.status == (byte)GameEngineLib.EnumHeroStates.STATE_COMA);
                script.iconAwaking.gameObject.SetActive(hero.status == (byte)GameEngineLib.EnumHeroStates.STATE_AWAKENING);
            }
        }

        uint soldiersInBattle = gameEngine.GetComponent<HeroEngine>().GetTravelingSoldiersByClass(classId);
        GameObject unitElement = baseDialogScript.AddCustomHeroElement(unitCardPrefab);
        unitElement.name = "02";
        UnitCardScript script1 = unitElement.GetComponent<UnitCardScript>();
        script1.labelClass.text = definitions.HeroClass(classId);
        // The unit card's four labels receive the class's attack, defense, loot and speed values.
        script1.unitsInBattle.text = engine.GetAttackPowerByClassId(classId) + string.Empty;
        script1.unitsIdle.text = engine.GetDefensePowerByClassId(classId) + string.Empty;
        script1.unitsInjured.text = engine.GetUnitLootByClassId(classId) + string.Empty;
        script1.unitsTraining.text = engine.GetUnitSpeedByClassId(classId) + string.Empty;

        script1.button.buttonClickedEvent += LaunchRecruitSlider;
        // Set to the index after the last hero card and passed back to LaunchRecruitSlider for
        // highlighting; with two heroes it is 2.
        script1.button.buttonId = i;

        script1.icon.spriteName = definitions.HeroUnitIconName(classId);

        return true; 
	}

    /// <summary>
    /// Creates the sub-dialog inside the base dialog's action grid, then tells the zoom camera to
    /// stop rotating and zoom in further.
    /// </summary>
    private void LaunchClassBarrackDialog()
    {
        LogError("ClassBarracksDetails::LaunchClassBarrackDialog");
        dialogScript = townServer.GetComponent<TownUIManager>().LaunchClassBarrackDialog(baseDialogScript.actionGrid);

        ZoomInBehaviour zoomInScript = GameObject.FindGameObjectWithTag(GameConstants.ObjectTags.ZoomInCamera).GetComponent<ZoomInBehaviour>();
        zoomInScript.StopRotateAndZoomMore(true);
    }

    private void LaunchRecruitSlider(int index)
    {
        LogError("ClassBarracksDetails::LaunchRecruitSlider");
        // The sub-dialog is created on first use and reused afterwards.
        if (dialogScript == null)
            LaunchClassBarrackDialog();

        UnitRecruitSlider slider = dialogScript.GetComponent<UnitRecruitSlider>();
        slider.myClassType = classId;
        SoldierRecruitDialogDetails details = dialogScript.GetComponent<SoldierRecruitDialogDetails>();

        ZoomInBehaviour zoomInScript = GameObject.FindGameObjectWithTag(GameConstants.ObjectTags.ZoomInCamera).GetComponent<ZoomInBehaviour>();
        // The camera update is skipped when the tagged camera has no ZoomInBehaviour.
        if (zoomInScript != null)
            zoomInScript.SetUnit(classId);

        // Only one of the two info panels is visible at a time; the hero handler flips them the
        // other way.
        dialogScript.heroInfoElement.SetActive(false);
        dialogScript.unitInfoElement.SetActive(true);

        details.titleLabel.text = GetHeroClassTitle(classId);
        details.dialogHeader.text = definitions.HeroClass(classId);        
        details.descriptionLabel.text = definitions.HeroClassDescription(classId);
        
        details.unitCount.text = Language.Get("%%NAME_SOLDIERS") + " " + myHeadCount;
        details.injuredCount.text = Language.Get("%%NAME_INJURED") + " " + myInjuredCount;
        uint inTravelCount = gameEngine.GetComponent<HeroEngine>().GetTravelingSoldiersByClass(classId);
        details.inTravelCount.text = Language.Get("%%NAME_SOLDIERS_TRAVELLING") + " " + inTravelCount;
        // The total is town soldiers plus injured plus travelling, for example 10 + 2 + 3 = 15.
        details.totalCount.text = Language.Get("%%NAME_SOLDIERS_TOTAL") + " " + (myHeadCount + myInjuredCount + inTravelCount);
        
        // Cleared before each SetupSlider call, after myClassType has been set above.
        slider.isInitialized = false;
        slider.SetupSlider();

        dialogScript.HighightSelected(index);
    }

    private void LaunchHeroDetailsDialog(int heroId, string index)
    {
        if (dialogScript == null)
            LaunchClassBarrackDialog();

        ArrayList heroList = gameEngine.GetComponent<HeroEngine>().HeroList();
        HeroDetails selectedHero = null;

        int i = 0;
        // A string that doesn't parse leaves i at 0, so the first card is highlighted.
        int.TryParse(index, out i);
        foreach (HeroDetails hero in heroList)
        {
            // Only a hero flagged as a player hero with the clicked id is shown; if none matches,
            // only an error is logged.
            if (hero.isPlayerHero && hero.heroData.heroId == heroId)
            {
                selectedHero = hero;
                break;
            }
        }

        if (selectedHero != null)
        {            
            HeroRecruitDialogScript heroScript = dialogScript.GetComponent<HeroRecruitDialogScript>();
            heroScript.isHeroRecruit = false;
            heroScript.classId = classId;
            heroScript.SetSelectionTarget(HeroRecruitDialogScript.SelectionTarget.Details);
            heroScript.FillHeroDetails(selectedHero);
            LogError("Hero selected, classbarracksDetails, class: " + selectedHero.heroData.classId);
            heroScript.gridTitleBannerLabel.text = GetHeroClassTitle(selectedHero.heroData.classId);
            heroScript.SetGrid(dialogScript.actionGrid, false);
            dialogScript.unitInfoElement.SetActive(false);
            dialogScript.heroInfoElement.SetActive(true);

            dialogScript.HighightSelected(i);
        }
        else
            LogError("GarrisonDetails::LaunchHeroListDialog - No heroes available");
    }
    
    /// <summary>
    /// Called on each barracks update, in Awake and when the dialog opens.
    /// </summary>
    private void GetHeadcount()
    {
        myHeadCount = townServer.GetCurrentHeadcountByClass(classId);
        myInjuredCount = gameEngine.GetComponent<HeroEngine>().GetInjuredHeadcountByClass(classId);
        myInjuredCount += gameEngine.GetComponent<HeroEngine>().GetTravelingInjuredSoldiersByClass(classId);
    }

    /// <summary>
    /// Maps a class id to its plural class name, with "Heroes" passed as the second argument. An
    /// unknown class returns an empty string.
    /// </summary>
    private string GetHeroClassTitle(byte classId)
    {
        string value = string.Empty;
        switch ((GameEngineLib.EnumHeroClassIds)classId)
        {
            case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_ARCHER:
                value = Language.Get("%%CLASS_ARCHER_MULTIPLE", "Heroes");
                break;
            case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_AXEMAN:
                value = Language.Get("%%CLASS_AXEMAN_MULTIPLE", "Heroes");
                break;
            case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_HEALER:
                value = Language.Get("%%CLASS_HEALER_MULTIPLE", "Heroes");
                break;
            case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_HORSEMAN:
                value = Language.Get("%%CLASS_HORSEMAN_MULTIPLE", "Heroes");
                break;
            case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_ROGUE:
                value = Language.Get("%%CLASS_ROGUE_MULTIPLE", "Heroes");
                break;
            case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_SPEARMAN:
                value = Language.Get("%%CLASS_SPEARMAN_MULTIPLE", "Heroes");
                break;
            case GameEngineLib.EnumHeroClassIds.g_HERO_CLASS_SWORDMAN:
                value = Language.Get("%%CLASS_SWORDMAN_MULTIPLE", "Heroes");
                break;

            default:
                break;
        }

        return value;
    }




}
