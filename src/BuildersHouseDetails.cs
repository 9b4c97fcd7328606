/*
 * Sets up the builders hut building. Awake fixes its type, runs the shared Init, gives it no
 * prerequisites and attaches builders-house production data, so the base dialog can list its
 * benefits.
 */
using UnityEngine;

public class BuildersHouseDetails : BuildingDetails
{
    public GameObject[] walls;
    private int previousLevel = -1;

    void Awake()
    {
        buildingType = (int)GameEngineLib.EnumBuildingIds.BUILDERS_HUT;
        Init();     
        neededBuildings = new BuildingDetails.NeededBuilding[0];
        productions = new BuildersHouseProducts();
        productions.Init();
    }

    public override bool CanDowngrade()
    {
        // A hut cannot go below level 1, while the base rule only blocks level 0.
        if (buildingLevel <= 1)
            return false;
        return base.CanDowngrade();
    }

	/*
	 * Show the building dialog
	 * @return bool success or fail
	 */
	public override bool LaunchDialog()
	{ 
        Log ("BuildersHouseDetails::LaunchDialog");
        base.LaunchDialog();

	 	return true;
	}
}
