#region

using UnityEngine;

#endregion

/// <summary>
/// Details shown when a stone mason is clicked. Sets up its production numbers for the stats area.
/// </summary>
public class StoneMasonDetails : BuildingDetails
{
    /// <summary>
    /// Creates the stone mason production table; the base dialog fills the stats from it.
    /// </summary>
    private void Awake()
    {
        Init();
        neededBuildings = new NeededBuilding[0];
        //check level & build list
        productions = new StoneMasonProducts();
        productions.Init();
    }
}
