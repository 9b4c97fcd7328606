#region

using UnityEngine;

#endregion

/// <summary>
/// Details shown when a sawmill is clicked. Sets up its production numbers for the stats area.
/// </summary>
public class SawmillDetails : BuildingDetails
{
    /// <summary>
    /// Creates the sawmill production table; the base dialog fills the stats from it.
    /// </summary>
    private void Awake()
    {
        Init();
        neededBuildings = new NeededBuilding[0];
        //check level & build list
        productions = new SawmillProducts();
        productions.Init();
    }
}
