using UnityEngine;


/// <summary>
/// Manages the unit summary OSD element.
/// </summary>
public class UnitSummaryOSD : OSD
{
    public GameObject container;

    public UILabel labelHeroSummary;				// shows total number of heroes in town
    public UILabel labelUnitSummary;				// shows total number of unit in town
    public UILabel labelReinforceSummary;           // shows total number of heroes and units in reinforcements
    public GameObject reinforceDecorPrefab;         // prefab instantiated when there are some heroes/unit contributing to reinforcements

    GameObject reinforceInstance = null;            // instance of the prefab

    private HeroEngine				heroEngine;
    private bool					zoomedIn = false;

    uint heroCount = 0;
    uint soldierCount = 0;
    uint reinforceHeroCount = 0;
    uint reinforceUnitCount = 0;


    void Start()
    {
        if(labelHeroSummary==null)
        {
            Debug.LogError("labelHeroSummary not assigned. Check the inspector!!",this);
        }
        if (labelUnitSummary == null)
        {
            Debug.LogError("labelUnitSummary not assigned. Check the inspector!!",this);
        }

        GuiCoreInit();
        GuiTownViewInit();
        // Assumes the GuiCore/GuiTownView init calls set gameEngine and townGameServer, which are
        // used right after.
        heroEngine = gameEngine.GetComponent<HeroEngine>();

        // crrently, when any of the following events happen, we recalculate total unit summary
        heroEngine.armyListUpdatedEvent += CalculateUnitSummary;
        heroEngine.heroDataUpdated += HeroDataUpdated;
        townGameServer.TownBarracksUpdated += CalculateUnitSummary;
        townGameServer.TownDataChanged += Refresh;

        TownUIManager townUIManager = townGameServer.GetComponent<TownUIManager>();
        townUIManager.dialogLaunchedEvent +=ZoomedIn;
        townUIManager.dialogClosedEvent += ZoomedOut;
        
        // Initial count so the labels are filled before any event fires.
        CalculateUnitSummary();
    }

   

    /// <summary>
    /// Every subscription made in Start is removed here so destroyed overlays are not called back.
    /// </summary>
    void OnDestroy()
    {
        if (heroEngine != null)
        {
            heroEngine.armyListUpdatedEvent -= CalculateUnitSummary;
            heroEngine.heroDataUpdated -= HeroDataUpdated;
        }
        if (townGameServer != null)
        {
            townGameServer.TownDataChanged -= Refresh;
            townGameServer.TownBarracksUpdated -= CalculateUnitSummary;
            TownUIManager townUIManager = townGameServer.GetComponent<TownUIManager>();
            if (townUIManager != null)
            {
                townUIManager.dialogLaunchedEvent -= ZoomedIn;
                townUIManager.dialogClosedEvent -= ZoomedOut;
            }
        }
    }

    /// <summary>
    /// While a town dialog is open the overlay is hidden; Refresh applies that.
    /// </summary>
    private void ZoomedIn()
    {
        zoomedIn = true;
        Refresh();
    }
    private void ZoomedOut()
    {
        zoomedIn = false;
        Refresh();
    }
    private void HeroDataUpdated(HeroDetails heroDetails)
    {
        // when a hero is updated, we need to recalculate the total unit summary
        CalculateUnitSummary() ;
    }

	// when reinforcement count changes, this instantiates/destroys the 'reinforce' icon depending on whether or not we have any reinforcements. If we have some reinforcements
    // we show reinforce prefab.
    void CalculateReinforcements()
    {
        // Counts and the decor are only updated for the player's own town; elsewhere the previous
        // values stay.
        if (heroEngine != null && gameEngine.IsMyTown())
        {
            reinforceHeroCount = 0;
            reinforceUnitCount = 0;
            foreach (ArmyDetails reinforcement in heroEngine.Reinforcements())
            {
                // if this reinforcement is doing reinforcement, increment hero count and unit count
                if (reinforcement.IsReinforcing())
                {
                    reinforceHeroCount += reinforcement.GetArmyHeroCount();
                    reinforceUnitCount += reinforcement.GetArmySoldierCount();
                }
            }

            // if we have some reinforcements, we show reinforce icon
            if (reinforceHeroCount + reinforceUnitCount > 0)
            {
                if (reinforceInstance == null)
                {
                    // Created once and reused; never duplicated while reinforcements stay above
                    // zero.
                    reinforceInstance = Instantiate(reinforceDecorPrefab) as GameObject;
                }
            }
            else // we don't have any reinforcements, so we destroy reinforce decor
            {
                if (reinforceInstance != null)
                {
                    Destroy(reinforceInstance);
                    reinforceInstance = null;
                }
            }
            
        }
    }

    // This calculates total number of Heroes and Soldiers the player owns, which includes own heroes/soldiers being in towns, attached to towers etc and any heroes/soldiers 
    // attched to reinforcements
    void CalculateUnitSummary()
    {
        if (heroEngine != null)
        {
            heroCount = 0;
            foreach (HeroDetails heroDetails in heroEngine.HeroList())
            {
                // Counts only heroes that are idle, at home, and whose home is the town currently
                // owned at these coordinates.
                if (heroDetails.IsHeroAtHome() && heroDetails.status == (int)HERO_STATUS.IDLE && heroDetails.IsHomeTown(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY()))
                {
                    heroCount++;
                }
            }
            soldierCount = 0;
            // Sums the idle soldiers across all entries of the copied array.
            uint[] availableSoldier = heroEngine.CopyOfIdleSoldiers();
            for(int i = 0;i < availableSoldier.Length;i++)
            {
                soldierCount += availableSoldier[i];
            }
            CalculateReinforcements();
        }
        
        // Refresh runs even without a hero engine so visibility still follows the town state.
        Refresh();
    }

    public void LaunchUnitSummaryDialog()
    {
        if (townGameServer != null)
        {
            System.Collections.ArrayList garrisons = townGameServer.FindBuildings((int)BUILDING_TYPES.GARRISON); ;
            if (garrisons.Count > 0)
            {
                // Sets the flag before zooming so the garrison opens straight into the unit
                // summary.
                GarrisonDetails details = (garrisons[0] as BuildingBehavior).Details() as GarrisonDetails;
                details.launchUnitSummary = true;
                (garrisons[0] as BuildingBehavior).ZoomIn();
            }
        }
    }
    
    void SetText()
    {
        labelHeroSummary.text = " " + heroCount;
        labelUnitSummary.text = " " + soldierCount;
        labelReinforceSummary.text = reinforceHeroCount + " + " + reinforceUnitCount;



    }
        
    // Refresh this when needed
    private void Refresh()
    {
        // Shown only in the player's own town with no dialog open; labels only appear once a level
        // 1 garrison exists.
        if (!zoomedIn && townGameServer.playerOwnedTown)
        {
            this.visibility = true;
            
            if (townGameServer.HasBuildingAtLevel((int)BUILDING_TYPES.GARRISON, 1))
            {
                container.SetActive(true);
                SetText();
            }
            else
            {
                container.SetActive(false);
            }
        }
        else
        {
            this.visibility = false;
        }

        // Enable/Disable overlay
        if (thisObject != null)
        {
            // Visibility is applied to the object last, after the labels are set.
            thisObject.SetActive(visibility);
        }

    }
}
