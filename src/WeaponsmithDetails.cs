#region

using UnityEngine;

#endregion

/// <summary>
/// Details shown when a weaponsmith is clicked. Sets up its production numbers for the stats area.
/// </summary>
public class WeaponsmithDetails : BuildingDetails
{
    private void Awake()
    {
        // Type is set before Init so that Init sees the weaponsmith type.
        buildingType = 6;
        Init();
        neededBuildings = new NeededBuilding[0];
        //check level & build list
        productions = new WeaponsmithProducts();
        productions.Init();
    }

    public override bool LaunchDialog()
    {
        Log("ArmorsmithDetails::LaunchDialog");

        //populate the list
        base.LaunchDialog();

        return true;
    }
}
