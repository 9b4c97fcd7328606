/*
 * Registers every object tagged BuildingArea by its BuildingBehavior block id and tags itself
 * Landscape so other components can find it and its TownGameServer. It serves block lookups and
 * passes prefab requests through to LandscapeBuildings. UpdateBuildings applies server state to
 * each block, queues the ones still in progress and then re-batches static geometry. Construction
 * requests go to TownGameServer, and the replies come back through InitConstructingResponse.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LandscapeController : GameBaseObject {
    private LandscapeBuildings buildingMaterials;
    private TownGameServer gameServer;
    public GameObject buildingInfoBox = null;
    public StaticBatcherRT batcher;
    
	private SortedDictionary<int, GameObject> buildingBlocks;
    
    private void Awake() {
        gameObject.tag = "Landscape"; // for server to find us...
        buildingMaterials = GetComponent<LandscapeBuildings>();
        gameServer = GetComponent<TownGameServer>();

        GameObject[] children = GameObject.FindGameObjectsWithTag("BuildingArea");
        buildingBlocks = new SortedDictionary<int, GameObject>();
		
        foreach(GameObject child in children) {
			
		
            int key = child.GetComponent<BuildingBehavior>().blockIdNumber;
			
			bool insert = true;
			// Outside an alpha release, six listed block ids are deactivated and left out of the
			// map, so lookups for them return null.
			if(!GameEngine.Instance().IsAlphaRelease()) {
				if(key == 34 || key == 37 || key == 38 || key == 42 || key == 43 || key == 45) {
					child.SetActive(false);
					LogError("LandscapeContoller::Awake - beta release, hide slot " + key);
					insert = false;
				}
			}
			if(insert) {
				// A duplicate block id is logged, and the later object is not registered but stays
				// active.
				try {
					buildingBlocks.Add(key, child);
				} catch(Exception) {
					LogError("LandscapeController::Awake - failed to insert key");
				}
			}
        }
		
		// The UI is notified only after all blocks are registered.
		GameEngine.Instance().uiManager.SceneChanged();
    }

    public int BuildingCount() {
        return buildingBlocks.Count;
    }

    public GameObject GetInfoBoxPrefab() {
        return buildingInfoBox;
    }

    public GameObject BuildingBlockAt(int blockId) {
        GameObject block = null;
		bool found = buildingBlocks.TryGetValue(blockId, out block);
		if(!found) {
			Log("No building block at " + blockId);
		}
        return block;
    }
	
	public BuildingBehavior BuildingScriptAt(int blockId) {
        GameObject block = null;
        bool found = buildingBlocks.TryGetValue(blockId, out block);		
		if(!found) {
			Log("No building block at " + blockId);
            return null;
		}
        return (BuildingBehavior)block.GetComponent<BuildingBehavior>();
    }
	
	public ArrayList ListOfBuildingTypes(UInt16 buildingType) {
		ArrayList result = new ArrayList();
		
        foreach(KeyValuePair<int, GameObject> buildingEntry in buildingBlocks) {
			BuildingBehavior script = (BuildingBehavior)buildingEntry.Value.GetComponent<BuildingBehavior>();
			// Scans every registered block in ascending block id order.
			if(buildingType == script.BuildingType()) {
				result.Add(script);
			}
        }
		
		return result;
	}

    public void UpdateBuildings(ArrayList storedBuildings) {
        for(int i = 0; i < storedBuildings.Count; i++) {
        
            LandscapeBuildings.StoredBuilding listing = (LandscapeBuildings.StoredBuilding)storedBuildings[i];
            BuildingBehavior script = BuildingScriptAt(listing.buildBlockId);
			if(script != null) {
				// Blocks that are skipped here are neither updated nor queued.
				if((!gameServer.HasBuildersHouse()) && (script.blockIdNumber != 2) && (script.blockIdNumber != 0)) continue; // we want ignore structures because builders are sit in main building
                script.InitBuildingArea(listing);
				// A positive remaining time means work is in progress. The target is the current
				// level plus one when Status is 1 and minus one otherwise: level 4 with status 1
				// queues 5, any other status queues 3.
				if(GameEngine.Instance().RemainingTime(listing.timeRemaining) > 0) {
					LogError("LandscapeController::UpdateBuildings - building is under construction: block: " + script.blockIdNumber + ", type: " + script.BuildingType() + 
						", level: " + script.BuildingLevel() + ", status: " + script.Status());
					int targetLevel = script.BuildingLevel();
					if(script.Status() == 1) {
						targetLevel++;
					} else {
						targetLevel--;
					}
					// Uses the block's timeAtReady as set by InitBuildingArea.
					gameServer.Queue().AddBuilding(script.BuildingType(), script.blockIdNumber, script.timeAtReady, targetLevel, script.Status());
				}
			}
        }
		
        // Batching runs once, after every block has been updated.
        if(batcher != null) {
			batcher.Batch();
		}
    }
	
	public void InitConstructing(int blockIdNumber, int buildingType, int buildingLevel) {
		gameServer.InitConstructing((ushort)blockIdNumber, (ushort)buildingType, (ushort)buildingLevel);
    }
	
	public void InitConstructingResponse(int blockNumber, uint constructionTime) {
		Log("Got response for constructing [" + blockNumber + "], time remaining is " + constructionTime);
		GameObject block = null;
		bool found = buildingBlocks.TryGetValue(blockNumber, out block);
		if(found) {
			((BuildingBehavior)block.GetComponent<BuildingBehavior>()).ConstructBuilding(constructionTime);
		} else {
			// For an unknown block, the reply is only logged and no construction starts.
			Log("LandscapeController::InitConstructingResponse - failed to find block");
		}
	}

	public Transform GetBuildingPrefab(int buildingType) {
		return buildingMaterials.GetBuildingPrefab(buildingType);
	}

	public Transform GetEmptyBuilding() {
		return buildingMaterials.GetEmptyBuildingPrefab();
	}

	public Transform GetConstructPrefab() {
		return buildingMaterials.GetConstructPrefab();
	}
	
	public Transform GetUpgradeConstructPrefab() {
		return buildingMaterials.GetUpgradeConstructPrefab();
	}
	
	public Transform GetUpgradeWallConstructPrefab(int level) {
		return buildingMaterials.GetWallUpgradeConstructPrefab(level);
	}
	
	public Transform GetConstructWallConstructPrefab() {
		return buildingMaterials.GetWallConstructConstructPrefab();
	}
	
	public Transform GetEmptyWall() {
		return buildingMaterials.GetEmptyWallPrefab();
	}
	
	public Transform GetEmptyBuildersHouse() {
		return buildingMaterials.GetEmptyBuildersHouse();
	}
}
