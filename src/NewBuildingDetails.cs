#region

using UnityEngine;

#endregion

/// <summary>
/// Details of a newly placed building. Loads the level 1 production numbers of its type
/// and populates the stats area.
/// </summary>
public class NewBuildingDetails : BuildingDetails
{
    private void Awake()
    {
        Init();
        neededBuildings = new NeededBuilding[0];
        //check level & build list
        productions = new BuildingProductionBase();
        productions.Init();
    }

    public override bool LaunchDialog()
    {
        Log("GarrisonDetails::LaunchDialog");

        //populate the list
        productions = townServer.GetBuildingProductions(buildingType, 1); //for now we always do level 1
        base.LaunchDialog();

        return true;
    }
}
