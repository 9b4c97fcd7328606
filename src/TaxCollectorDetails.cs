#region

using UnityEngine;

#endregion

/// <summary>
/// Details shown when a tax collector is clicked. Sets up its production numbers for the stats area.
/// </summary>
public class TaxCollectorDetails : BuildingDetails
{
    /// <summary>
    /// Creates the tax collector benefit table; the base dialog shows it when launched.
    /// </summary>
    private void Awake()
    {
        Init();
        neededBuildings = new NeededBuilding[0];
        //check level & build list
        productions = new TaxCollectorproductions();
        productions.Init();
    }

    public override bool LaunchDialog()
    {
        LogError("TaxCollectorDetails::LaunchDialog");

        //populate the list
        base.LaunchDialog();

        return true;
    }
}
