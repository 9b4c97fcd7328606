#region

using UnityEngine;

#endregion

/// <summary>
/// Details shown when the town wall is clicked. Sets up its production numbers for the stats area.
/// </summary>
public class WallDetails : BuildingDetails
{
    public GameObject[] walls;
    /// <summary>
    /// Starts at -1 so that any real level reads as a change.
    /// </summary>
    private int previousLevel = -1; //used to detect if we have a new building on a certain city slot

    private void Awake()
    {
        // Type is set before Init so that Init sees the wall type.
        buildingType = 9;
        Init();
        neededBuildings = new NeededBuilding[0];
        //check level & build list
        productions = new WallProducts();
        productions.Init();
    }

    public override bool LaunchDialog()
    {
        Log("WallDetails::LaunchDialog");

        //populate the list
        base.LaunchDialog();

        return true;
    }
}
