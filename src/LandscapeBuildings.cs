/*
 * Holds prefab references for buildings, construction states and walls. Start indexes the
 * buildings array by each prefab's BuildingDetails.buildingType and then drops the array, so later
 * lookups go through GetBuildingPrefab. StoredBuilding carries one building's server state.
 */
using UnityEngine;
using System.Collections.Generic;
using System; 

public class LandscapeBuildings : GameBaseObject {
	public struct StoredBuilding {
		public UInt16 buildBlockId;
		public UInt16 buildingType;
		public UInt16 buildingLevel;
		public byte buildingStatus;
		public UInt32 timeRemaining;

		/// <summary>
		/// The int arguments are cast to UInt16.
		/// </summary>
		public StoredBuilding(int bbid, int bt, int bl, UInt32 tr, byte status) {
			buildBlockId = (UInt16)bbid;
			buildingType = (UInt16)bt;
			buildingLevel = (UInt16)bl;
			buildingStatus = status;
			timeRemaining = tr;			
		}
	}
	
    public Transform emptyBuilding;
    public Transform constructingPrefab;
    public Transform upgradeConstruct;
    public Transform emptyBuildersHouse;
	
	public Transform emptyWall;
	public Transform[] wallConstructing;
	public Transform wallUpgrading;

	public Transform[] buildings = new Transform[7];
		
	private SortedDictionary<int,Transform> buildingsList;
	
	public void Start() {
		buildingsList = new SortedDictionary<int, Transform>();

		foreach(Transform item in buildings) {
			BuildingDetails details = item.gameObject.GetComponent<BuildingDetails>();
			// Every prefab needs a BuildingDetails component, and a duplicate buildingType throws.
			buildingsList.Add(details.buildingType, item);
		}
		// After Start, the array is null and only the dictionary is used.
		buildings = null;
	}

	public Transform GetBuildingPrefab(int buildingType) {
		// A missing type is caught and logged, and the method returns null.
		try {
			return buildingsList[buildingType];
		} catch(Exception exp) {
			Log("Exception while getting building prefab with type " + buildingType + ": " + exp.ToString());
			return null;
		}
	}

	public Transform GetEmptyBuildingPrefab() {
		return emptyBuilding;
	}

	public Transform GetConstructPrefab() {
		return constructingPrefab;
	}
	
	public Transform GetUpgradeConstructPrefab() {
		return upgradeConstruct;
	}
	
	public Transform GetWallUpgradeConstructPrefab(int level) {
		// Each band of 10 levels picks the next prefab: level 8 gives index 0, level 9 gives 1 and
		// level 19 gives 2. Indexes past the end use the last prefab.
		int index = (level+1) / 10;
		if(index >= wallConstructing.Length) {
			return wallConstructing[wallConstructing.Length-1];
		}
		return wallConstructing[index];
	}
	
	public Transform GetWallConstructConstructPrefab() {
		return wallUpgrading;
	}
	
	public Transform GetEmptyWallPrefab() {
		return emptyWall;
	}
	
	public Transform GetEmptyBuildersHouse() {
		return emptyBuildersHouse;
	}
}
