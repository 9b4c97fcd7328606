#region

using GameEngineLib;
using UnityEngine;

#endregion

/// <summary> 	
/// Special slot for the town wall. Instantiates the dialog to purchase the wall building.
/// </summary>
public class WallSlotDetails : BuildingDetails
{
    //the following variables need to be set from the editor
    public GameObject buildinDetailsPrefab;
    public GameObject buildinUpgradeDetailsPrefab;
    private NewBuildingDialogScript mainDialogScript;
    private bool initialized = false;
    
    void Start()
    {
    }

    void Awake()
    {
    }

    /// <summary>
    /// Runs on the first click, not in Awake, so setup waits until the slot is used.
    /// </summary>
    private void Initialize()
    {
        Init();
        neededBuildings = new NeededBuilding[0];
        //populate productions list -> manually, since we don't use de definition
        //of units like barracs ot archery range
        productions = new AvailableBuildingsList();
        productions.Init();

        initialized = true;
    }

    /// <summary>
    /// Only an empty slot opens the build dialog, and only when the town has a builders house.
    /// </summary>
    public void WallClicked(bool hasBuilding)
    {
        if (!initialized)
        {
            Initialize();
        }
        if (!hasBuilding)
        {
            #region AVAILABLE BUILDINGS DIALOG
            if(townServer.HasBuildersHouse()){
                GameObject mainDialog = townServer.GetComponent<TownUIManager>().AddDialog(buildinDetailsPrefab, true);
                mainDialogScript = mainDialog.GetComponent<NewBuildingDialogScript>();

                // Block id and type 9 tell the dialog this is the wall slot; the card is placed at
                // the empty building's transform.
                mainDialogScript.blockId = 1;
                mainDialogScript.BuildinCardRequested (9, gameObject.GetComponent<BuildingBehavior>().EmptyBuildingTransform());
            }
            #endregion
        }
    }

    /// <summary>
    /// Notifies the town server to build the wall at this slot.
    /// </summary>
    /// <param name="selectedType"></param>
    private void BuildButtonPressed(int selectedType)
    {
        townServer.GetComponent<TownUIManager>().RemoveGuiObject();
        // The last argument is true when other buildings are already queued, so the wall is queued
        // behind them.
        townServer.NewBuildingAt((ushort)blockId, (byte)Buildings.WALLS, townServer.Queue().BuildingQueue().Count > 0);
    }
}
