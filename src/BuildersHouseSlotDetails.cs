/*
 * Handles a builders hut slot. The first click lazily runs Initialize. A click with no building
 * there opens the new-building dialog with a builders hut card placed at the slot's empty-building
 * transform.
 */
using UnityEngine;

public class BuildersHouseSlotDetails : BuildingDetails 
{
    public GameObject buildinDetailsPrefab;
    public GameObject buildinUpgradeDetailsPrefab;
    private NewBuildingDialogScript mainDialogScript;
    /// <summary>
    /// Set by Initialize, so the production setup runs only once, on the first click rather than in
    /// Awake.
    /// </summary>
    private bool initialized = false;

    void Start()
    {
    }

    void Awake()
    {
        Init();
    }

    private void Initialize()
    {
        Init();       
        neededBuildings = new BuildingDetails.NeededBuilding[0];
        productions = new AvailableBuildingsList();
        productions.Init();
 
        initialized = true;
    }

    public void BuildersHouseClicked(bool hasBuilding)
    {
        if (!initialized)
            Initialize();

        // When the slot already has a building, nothing happens here.
        if (!hasBuilding)
        {
            GameObject baseDialogInstance = townServer.GetComponent<TownUIManager>().AddDialog(buildinDetailsPrefab, true);
            NewBuildingDialogScript detailScript = baseDialogInstance.GetComponent<NewBuildingDialogScript>();
            detailScript.blockId = 2;
            detailScript.BuildinCardRequested((ushort)GameEngineLib.EnumBuildingIds.BUILDERS_HUT,
                                                                            this.gameObject.GetComponent<BuildingBehavior>().EmptyBuildingTransform());

        }
    }

    /// <summary>
    /// Closes the current GUI object before asking the town server for a new builders hut at this
    /// slot's block.
    /// </summary>
    private void BuildButtonPressed(int selectedType)
    {
        townServer.GetComponent<TownUIManager>().RemoveGuiObject();
        townServer.NewBuildingAt((ushort)this.blockId, (ushort)GameEngineLib.EnumBuildingIds.BUILDERS_HUT, false );
    }
}
