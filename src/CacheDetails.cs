/*
 * Sets up the cache building with stash-based production data and opens the shared building
 * dialog. It reports true even when the base call opens no dialog.
 */
using UnityEngine;

public class CacheDetails : BuildingDetails 
{
    void Awake()
    {
        buildingType = (int)GameEngineLib.EnumBuildingIds.CACHE;
        Init();        
        neededBuildings = new BuildingDetails.NeededBuilding[0];
        productions = new CacheProducts();
        productions.Init();
    }

	/*
	 * Show the building dialog
	 * @return bool success or fail
	 */
	public override bool LaunchDialog()
	{
        Log("CacheDetails::LaunchDialog");
        base.LaunchDialog();
        return true;
	}
	
}
