/*
 * Holds the per-building state that a town building shows and acts on, plus the shared dialog
 * flow. Subclasses set buildingType, then call Init, which finds the engine, town server and
 * Definitions by tag and spawns decorations; they then assign productions. LaunchDialog later
 * copies these fields into a newly created building dialog and fills its benefit list from
 * productions. Level changes go through BuildingLevelChanged, so the decorations follow the level.
 */
using UnityEngine;

public class BuildingDetails : GameBaseObject
{
    public struct GuiButtons
    {
        public string labelText;
        public bool enabled;
    }
    public int buildingType;
    
    private int _blockId;
    /// <summary>
    /// Every assignment, even of the same value, calls the BlockIdUpdated hook, which does nothing
    /// here and lets subclasses react.
    /// </summary>
    public int blockId
    {
        get 
        {
            return _blockId;
        }
        set 
        { 
            _blockId = value;
            BlockIdUpdated();
        }
    }
    public int buildingLevel;
    public uint timeAtReadyTicks;
    public byte buildingStatus;
    public string buildingName = string.Empty;
    public string description = string.Empty;
    public GameObject builder;
    public BuildingBehavior myBuildingSlot;
    public GameObject decoratorCollection;
    private DecoratorCollection decor;
    public Vector3 zoomInPosition = new Vector3(55, 0, 0);
    public Vector3 zoomInRotation = new Vector3(0, 0, 0);
    
    // shared objects
    protected ServerConnector server;
    protected GameEngine gameEngine;
    protected TownGameServer townServer;
    protected Definitions definitions;

    public GameObject baseDialogPrefab;
    protected BaseBuildingDialogScriptV2 baseDialogScript;
    protected GameObject baseDialogInstance;
    public GameObject heroPosition;

    public struct NeededBuilding
    {
        public int buildingType;
        public int minLevel;
    }

    public NeededBuilding[] neededBuildings;
    public BuildingProductionBase productions;

    /// <summary>
    /// Converts the time left until timeAtReadyTicks into the instant-build price; this needs
    /// gameEngine from Init.
    /// </summary>
    public virtual uint CostToFinish()
    {
        return CommonUtils.CalculateInstaBuildCost(gameEngine.RemainingTime(timeAtReadyTicks));
	}

    /// <summary>
    /// A building at level 0 or below cannot be downgraded. Subclasses add stricter checks on top
    /// of this one.
    /// </summary>
    public virtual bool CanDowngrade()
    {
        if (buildingLevel <= 0)
            return false;

        return true;
    }

    public virtual void BlockIdUpdated()
    {
    }

	/*
	 * Show the building dialog
	 * @return bool success or fail
	 */
	public virtual bool LaunchDialog()
	{
        // Without a prefab no dialog is opened, and the caller gets false.
        if (baseDialogPrefab == null)
            return false;

        baseDialogInstance = townServer.GetComponent<TownUIManager>().LaunchBuildingDialog(baseDialogPrefab, true);
        baseDialogScript = baseDialogInstance.GetComponent<BaseBuildingDialogScriptV2>();
        baseDialogScript.blockId = (ushort)blockId;
        baseDialogScript.buildingLevel = (ushort)buildingLevel;
        baseDialogScript.buildingType = (ushort)buildingType;
        baseDialogScript.timeAtReady = timeAtReadyTicks;

        // Walls take their name from the current level; every other type uses its name from
        // Definitions.
        if ( buildingType == (int)GameEngineLib.EnumBuildingIds.WALLS )
            baseDialogScript.buildingName = LanguageWrapper.GetWallname(buildingLevel);
        else
            baseDialogScript.buildingName = definitions.BuildingName(buildingType);

        baseDialogScript.descriptionText = definitions.BuildingLongDescription(buildingType);
        baseDialogScript.upgradeDescription = definitions.BuildingUpgradeDescription(buildingType);
        baseDialogScript.instantCost = CostToFinish();
        baseDialogScript.currentBuildingStatus = this.buildingStatus;

        // Benefit rows are rebuilt for the current level each time the dialog opens. productions
        // must already be assigned, as the subclasses do in Awake.
        productions.InitBuildingProduct(buildingLevel);
        baseDialogScript.buildingProduct = productions;

        LogError ("BuildingDetails::LaunchDialog - time at ready " + timeAtReadyTicks);

        baseDialogScript.myDetails = this;
        // Called last, after every field the dialog reads has been set.
        baseDialogScript.FinalizeDialog();
        return true; 
	}

    
    /// <summary>
    /// Order matters here. definitions comes from the engine object, so a missing engine tag leaves
    /// definitions null, and the name and description keep their previous values. buildingType must
    /// be set before this call, since the name is chosen from it.
    /// </summary>
    public void Init()
    {
        GameObject gameObj = GameObject.FindGameObjectWithTag(GameConstants.ObjectTags.GameEngineTag);
		if (gameObj != null)
			gameEngine = gameObj.GetComponent<GameEngine>();
				
		gameObj = GameObject.FindGameObjectWithTag(GameConstants.ObjectTags.LandScapeTag);
		if (gameObj != null)
			townServer = gameObj.GetComponent<TownGameServer>();

		if (gameEngine != null)
			definitions = gameEngine.GetComponent<Definitions>();

        if (buildingType == (int)GameEngineLib.EnumBuildingIds.WALLS)
            buildingName = LanguageWrapper.GetWallname(buildingLevel);
        else if (definitions != null)
            buildingName = definitions.BuildingName(buildingType);

        if ( definitions != null )
            description = definitions.BuildingLongDescription(buildingType);

        // The decorator copy is parented to this building and synced to the current level at once.
        if (decoratorCollection != null)
        {
            GameObject createObj = (GameObject)Instantiate(decoratorCollection, transform.position, transform.rotation);
            createObj.transform.parent = transform;
            decor = createObj.GetComponent<DecoratorCollection>();
            UpdateDecorations();
        }
    }

    private void UpdateDecorations()
    {
        if (decor != null)
            decor.SetCurrentValue(buildingLevel);
    }

    /// <summary>
    /// Route level updates through here rather than writing buildingLevel directly, or the
    /// decorations stay at the old level.
    /// </summary>
    public virtual void BuildingLevelChanged(int level)
    {
        buildingLevel = level;
        UpdateDecorations();
        
    }

    /// <summary>
    /// Clicks are forwarded to the building slot, if one is linked.
    /// </summary>
    public void OnObjectClicked()
    {
        Log("BuildingBehaviour - OnObjectClicked: " + buildingType);
        if (myBuildingSlot != null)
            myBuildingSlot.OnObjectClicked();
    }
}
