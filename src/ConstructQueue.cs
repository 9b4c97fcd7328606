/*
 * Keeps the building, army unit and research queues. Adding a building or unit subscribes
 * LoopQueues to the engine's one-second timer. On each tick, LoopQueues removes items whose ready
 * time has passed, asks TownGameServer to refresh, promotes the status of the new head building
 * and raises constructQueueChangedEvent. It unsubscribes once all three queues are empty. The
 * building queue is re-sorted by ready time on every add.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ConstructQueue : GameBaseObject 
{
	/// <summary>
	/// Statuses of a queue item, numbered as EnumBuildingStateIds. Which name goes with which
	/// state was chosen so that the cost level ResourcesOSDScript shows moves with the queued
	/// change: the two raising names are the upgrades, the two lowering ones the downgrades.
	/// </summary>
	public static class QueueStatus
	{
		public const byte WaitForServer				= (byte)GameEngineLib.EnumBuildingStateIds.g_TOWN_BUILDING_STATE_UPGRADING;
		public const byte DecreaseAndWaitForSync	= (byte)GameEngineLib.EnumBuildingStateIds.g_TOWN_BUILDING_STATE_QUEUE_UPGRADE;
		public const byte IncreaseAndWaitForSync	= (byte)GameEngineLib.EnumBuildingStateIds.g_TOWN_BUILDING_STATE_DOWNGRADING;
		public const byte Failed					= (byte)GameEngineLib.EnumBuildingStateIds.g_TOWN_BUILDING_STATE_QUEUE_DOWNGRADE;
	}

	/// <summary>
	/// Raised with the block id of the changed building; after a timer sweep it is the block of the
	/// last removed item.
	/// </summary>
	public delegate void ConstructQueueChanged( int block );
    public event ConstructQueueChanged constructQueueChangedEvent;
	
	public class BuildingQueueItem {
		public int type;
		public int blockIdNumber;
		public uint timeAtReady;
		public int level;
		public byte status;
		
		public BuildingQueueItem( int ty, int block, uint time, int lvl, byte sta ) {
			type = ty;
			blockIdNumber = block;
			timeAtReady = time;
			level = lvl;
			status = sta;
		}
	}
	
	/// <summary>
	/// Holds BuildingQueueItem objects, while unitQueue holds ArmyUnitDetails; researchQueue is
	/// only counted and cleared here.
	/// </summary>
	private ArrayList buildingQueue;
	private ArrayList unitQueue;
	private ArrayList researchQueue;
	private GameEngine gameEngine;
	public TownGameServer townServer;
	private CompareConstructQueue compareConstructQueue;
	
	private UInt16 queueCount;
	
	/// <summary>
	/// Non-null exactly while LoopQueues is subscribed to OneSecChanged, which lets AddLoopHandler
	/// avoid subscribing twice.
	/// </summary>
	private GameTime.OneSecTimerEventHandler loopHandler;

	private void Awake() {
		buildingQueue = new ArrayList();
		unitQueue = new ArrayList();
		researchQueue = new ArrayList();
		gameEngine = GameEngine.Instance();
		loopHandler = null;
		compareConstructQueue = new CompareConstructQueue();
	}
	
	private void OnDestroy() {
		if(loopHandler != null) {
			gameEngine.gameTime.OneSecChanged -= LoopQueues;
		}
	}
	
	public ArrayList BuildingQueue() {
		return buildingQueue;
	}
	
	public ArrayList UnitQueue() {
		return unitQueue;
	}
	
	public ArrayList ResearchQueue() {
		return researchQueue;
	}
	
	public UInt16 QueueCount() {
		return (UInt16)(buildingQueue.Count + unitQueue.Count + researchQueue.Count);
	}
	
	public void ClearQueues() {
		buildingQueue.Clear();
		unitQueue.Clear();
		researchQueue.Clear();
	}
	
	public void AddBuilding(int type, int blockId, uint timeAtready, int targetlevel, byte status) {
		Log("ConstructQueue::AddBuilding - type: " + type + ", level: " + targetlevel + ", block: " + blockId);
		bool found = false;
		// Items with status 0 are ignored entirely, and no event is raised for them.
		if(status == 0) {
			return;
		}
		// Entries are matched on block plus target level; a match has its time and status updated
		// in place instead of being added again.
		for(int i = 0; i < buildingQueue.Count; i++) {
			if(((BuildingQueueItem)buildingQueue[i]).blockIdNumber == blockId && ((BuildingQueueItem)buildingQueue[i]).level == targetlevel ) {
				Log("ConstructQueue::AddBuilding - Building found from queue");
				found = true;
				
				((BuildingQueueItem)buildingQueue[i]).timeAtReady = timeAtready;
				((BuildingQueueItem)buildingQueue[i]).status = status;
				break;
			}
		}
		// A new item is added only if its ready time has not yet passed. The sort and the event
		// still happen even when nothing was added.
		if(!found && gameEngine.RemainingTime(timeAtready) >= 0) {
			Log("ConstructQueue::AddBuilding - Add new item to queue");
			buildingQueue.Add(new BuildingQueueItem(type, blockId, timeAtready, targetlevel, status));
			AddLoopHandler();
		}
		
		buildingQueue.Sort(compareConstructQueue);
	
		if(constructQueueChangedEvent != null) {
			constructQueueChangedEvent(blockId);
		}
	}
	
	public void RemoveBuilding(int blockId, int level) {
	
		Log("ConstructQueue::RemoveBuilding - block: " + blockId  + ", level: " + level);
		Log("ConstructQueue::RemoveBuilding - current count: " + buildingQueue.Count);
		
		BuildingQueueItem foundItem = null;
		
		// Only the first matching entry is removed, and the event fires only when one was found.
		foreach(BuildingQueueItem item in buildingQueue) {
			if( item.blockIdNumber == blockId &&
				level == item.level ) {
				LogError("Building found from queue");
				foundItem = item;
				break;
			}
		} 
	
		if(foundItem != null) {
			LogError("Building removed from queue");
			buildingQueue.Remove(foundItem);
			LogError("ConstructQueue::RemoveBuilding - current count: " + buildingQueue.Count);
			if(constructQueueChangedEvent != null) {
				constructQueueChangedEvent(blockId);
			}
		}
	}
	
	public void RemoveArmyUnit(HeroDetails details) {
		Log("RemoveArmyUnit");
		for(int i = 0; i < unitQueue.Count; i++) {
			ArmyUnitDetails item = unitQueue[i] as ArmyUnitDetails;
			// Removes the first queued unit whose type equals the hero's id.
			if(item.type == details.heroData.heroId) {
				Log("RemoveArmyUnit - army unit found");
				unitQueue.RemoveAt(i);
				break;
			}
		}
	}
	
	public void AddArmyUnit(ArmyUnitDetails unit) {
		// A uint.MaxValue time or headcount counts as invalid, and the unit is not queued.
		if(unit != null && unit.timeAtReadyAll != uint.MaxValue && unit.headcount != uint.MaxValue) {
			bool found = false;
			ArmyUnitDetails old = null;
			int index = 0;
			foreach(ArmyUnitDetails item in unitQueue) {
				if(item.type == unit.type) {
					old = item;
					found = true;
					break;
				}
				index++;
			}
			
			// An existing entry of the same type is replaced by the new one, which keeps its own
			// times and adds the old headcount (old 5 plus new 3 gives 8). The replacement goes to
			// the end of the list.
			if(found && old != null) {
				unitQueue.RemoveAt(index);
				unit.headcount += old.headcount;
				unit.timeAtReadyAll = unit.timeAtReadyAll; 
			}

			unitQueue.Add(unit);
			AddLoopHandler();	
			Log("Added army unit to queue: " + unit.type);		
		} else {
			LogWarning("ConstructingQueue.AddArmyUnit - Got NULL unit or invalid time");
		}
	}
	
	public bool HasClassUnitsInTraining(int classId) {
		bool found = false;
		foreach(ArmyUnitDetails item in unitQueue) {
			if(item.type == classId) {
				found = true;
				break;
			}
		}
		return found;
	}
	
	private void AddLoopHandler() {
		if(loopHandler == null) {
			loopHandler = new GameTime.OneSecTimerEventHandler(LoopQueues);
			gameEngine.gameTime.OneSecChanged += loopHandler;
		}
	}
	
	private void LoopQueues() {
		bool remove = false;
		bool removeUnit = false;
		bool reloadAll = false;
		ArrayList removeBuilding = new ArrayList();
		ArrayList removeUnits = new ArrayList();
		
		foreach(BuildingQueueItem item in buildingQueue) {
			// An item counts as finished one second after its timeAtReady.
			if(gameEngine.RemainingTime(item.timeAtReady + 1) <= 0) {
				remove = true;
				// Finishing type 15 triggers a full data reload and clears the building queue
				// further down.
				if(item.type == 15) {
					reloadAll = true;
				}
				removeBuilding.Add(item);
			}
		}
		
		foreach(ArmyUnitDetails item in unitQueue) {
			if(gameEngine.RemainingTime(item.timeAtReady + 1) <= 0) {
				removeUnit = true;
				removeUnits.Add(item);
			}
		}
		
		if(remove) {
			// The refresh and the barracks check run before removal, so the head checked may still
			// be a finished item.
			townServer.GetTownBuildings();
			
			// if first building in queue is class of barracks, refresh barracks status 
			if(buildingQueue.Count > 0) {
				BuildingQueueItem item = (BuildingQueueItem)buildingQueue[0];
				if(CommonUtils.IsClassBarracks((UInt16)item.type)) {
					townServer.GetBarracksStatus();
				}
			}

			int blockNumber = 0;
			foreach(BuildingQueueItem item in removeBuilding) {
				blockNumber = item.blockIdNumber;
				buildingQueue.Remove(item);
			}
			
			// Only the new head is promoted: status 4 becomes 2 and status 3 becomes 1.
			if(buildingQueue.Count > 0) {
				BuildingQueueItem item = (BuildingQueueItem)buildingQueue[0];
				if(item.status == 4) {
					item.status = 2;
				} else if(item.status == 3) {
					item.status = 1;
				}
			}
			
			if(constructQueueChangedEvent != null) {
				constructQueueChangedEvent(blockNumber);
			}
		}
		
		// The queue is emptied after the event, so GetAllData has to refill it.
		if(reloadAll) {
			buildingQueue.Clear();
			townServer.GetAllData();
		}
		
		if(removeUnit) {
			townServer.GetBarracksStatus();
			
			foreach(ArmyUnitDetails item in removeUnits) {
				unitQueue.Remove(item);
			}
		}
		
		// When all three queues are empty, the handler is removed and nulled so that the next add
		// subscribes again.
		queueCount = (UInt16)(buildingQueue.Count + unitQueue.Count + researchQueue.Count);
		if(queueCount <= 0) {
			gameEngine.gameTime.OneSecChanged -= loopHandler;
			loopHandler = null;
		}
	}
}
