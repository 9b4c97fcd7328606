#region

using GameEngineLib;
using UnityEngine;

#endregion

/// <summary>
/// Details shown when a warehouse is clicked. Sets up its production numbers for the stats area.
/// </summary>
public class WarehouseDetails : BuildingDetails
{
    /// <summary>
    /// Creates the warehouse capacity table; the base dialog fills the stats from it.
    /// </summary>
    private void Awake()
    {
        Init();
        neededBuildings = new NeededBuilding[0];
        //check level & build list
        productions = new WarehouseProducts();
        productions.Init();
    }
}
