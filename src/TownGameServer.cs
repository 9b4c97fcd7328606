/*
 * Keeps the state of the town currently on screen and applies the server's replies to it. Each
 * frame `Update` drains the connector's town messages into `HandleMessage`, which parses them into
 * `townData`, the landscape buildings and the construction and recruit queues, then raises
 * `TownDataChanged`. Public methods send build, recruit and setting requests through
 * `serverConnector`; their results only arrive later as messages. Between server resource fetches,
 * `UpdateClientResources` ticks stone, iron and lumber up locally using per-hour deltas from the
 * last reply. Every resource reply reschedules the next fetch.
 */
using System;
using System.Collections;
using UnityEngine;
using GameEngineLib;
using MessageIds = GameEngineLib.EnumMessageIds;

public class TownGameServer : GameBaseObject
{
/// <summary>
/// Raised after each message that `HandleMessage` recognises, including error replies, and when
/// `TownInfoUpdated` fills in the town name. Unknown message ids do not raise it.
/// </summary>
public delegate void TownDataUpdatedEventHandler();
public event TownDataUpdatedEventHandler TownDataChanged;
/// <summary>
/// Set from `gameEngine.IsMyTown()` on each full town reply. It gates resource fetches and barracks
/// status requests, and decides how `hasBuildersHouse` is derived.
/// </summary>
public bool playerOwnedTown = false;
/// <summary>
/// Prefab instantiated in `Awake` as a child of this object. Its `DecoratorCollection` receives the
/// population count on each full town reply.
/// </summary>
public GameObject decoratorCollection;
DecoratorCollection decorator;
bool hasBuildersHouse = false;
public delegate void TownResourceChangedEventHandler();
/// <summary>
/// Raised by the local resource tick only when a value actually grew, and by every resource reply.
/// </summary>
public event TownResourceChangedEventHandler TownResourceChanged;
public delegate void TownBarracksStatusUpdate();
public event TownBarracksStatusUpdate TownBarracksUpdated;
/// <summary>
/// Sum of the stash buildings' capacity benefits. It is recomputed only for the player's own town
/// in `UpdateTownBuildings`, so a visited town keeps the last own-town value.
/// </summary>
private uint currentStashCapacity;
ServerConnector serverConnector;
GameEngine gameEngine;
HeroEngine heroEngine;

//***** resource refresh times in seconds
public float townInfoRefreshRate = 10;
/// <summary>
/// Seconds between server resource fetches: 600. `CheckAndInvokeNextRefresh` schedules
/// `UpdateTownResources` with this delay after every resource reply.
/// </summary>
public float resourceRefreshRate = (60 * 10);

public TownDetails townData;
protected GUIStateManager gUIStateManager;
LandscapeController townArea;
ConstructQueue buildingQueue;
ConstructionCosts constructionCosts;
public RandomVillagerEngineNavMesh villagerEngine;

public UIPanel _3dGuiPanel;


/// <summary>
/// Each resource has a countdown in seconds until the client adds one unit, and the full period it
/// is reset to. The 720 defaults stand until the first resource reply sets the period to 3600
/// divided by the per-hour delta; for example, a delta of 5 gives 720.
/// </summary>
private float lumberRefreshCountdown = 720;
private float lumberRefreshTime = 720;
private float ironRefreshCountdown = 720;
private float ironRefreshTime = 720;
private float stoneRefreshCountdown = 720;
private float stoneRefreshTime = 720;


/// <summary>
/// False until the first resource reply. After that, later replies shift the running countdowns
/// instead of restarting them.
/// </summary>
private bool countdownsSet = false;

//used for demo mode, because town data comes from JSON, but building orders comes from server
public bool disableMessages = false;

/// <summary>
/// Without an object tagged GameEngine, the method returns to scene 0 before any field is set.
/// Otherwise it gives the construct queue a back-reference to this server. It also subscribes to
/// dialog launches (so a resource fetch follows) and to hero removal; `OnDestroy` undoes both.
/// </summary>
void Awake(){

	if(GameObject.FindGameObjectWithTag("GameEngine") == null){
		Application.LoadLevel(0);
		return;
	}

	Log ("GameServer started!");
	countdownsSet = false;
	gameEngine = GameEngine.Instance();
	serverConnector = gameEngine.Server();
    gUIStateManager = gameEngine.GetComponent<GUIStateManager>();
	Log ("Server Connector: "+serverConnector);
	townArea = GameObject.FindGameObjectWithTag("Landscape").GetComponent<LandscapeController>();
	// An empty `TownDetails` until the first full town reply parses into it. Requests sent before
	// then use its default coordinates.
	townData = new TownDetails();

	buildingQueue = gameObject.GetComponent<ConstructQueue>();
	buildingQueue.townServer = this;
	constructionCosts = gameObject.GetComponent<ConstructionCosts>();
	
	GetComponent<TownUIManager>().dialogLaunchedEvent += UpdateTownResources;
	
	heroEngine = gameEngine.GetComponent<HeroEngine>();
	heroEngine.heroRemoved += HeroRemoved;

	// Without the prefab, `decorator` stays null and population updates are skipped.
	if(decoratorCollection != null){
	   GameObject newObj = Instantiate(decoratorCollection, this.transform.position,this.transform.rotation) as GameObject;
	   newObj.transform.parent = this.transform;
		decorator  = newObj.GetComponent<DecoratorCollection>();
		

	}else{
		LogError ("************ NO Decorator *************");
	}

}



/// <summary>
/// The hero engine is only touched when `gameEngine` was assigned, because `Awake` can return early
/// before setting it.
/// </summary>
void OnDestroy(){
	GetComponent<TownUIManager>().dialogLaunchedEvent -= UpdateTownResources;
	if(gameEngine != null){
		gameEngine.GetComponent<HeroEngine>().heroRemoved -= HeroRemoved;

    }

}



/// <summary>
/// Called every frame. Each countdown loses the frame time. When one reaches zero, its resource
/// gains one unit if it is below its max, and the countdown restarts at the full period; any
/// overshoot is dropped. For example, with a period of 720 and a countdown reaching -0.02, stone
/// goes up by one and the countdown becomes 720. At the max the countdown still restarts, but
/// nothing changes and no event fires for that resource.
/// </summary>
void UpdateClientResources(){
    
	stoneRefreshCountdown -= Time.deltaTime;
	ironRefreshCountdown -= Time.deltaTime;
	lumberRefreshCountdown -= Time.deltaTime;
	bool dataUpdated = false;
	if(stoneRefreshCountdown <= 0){
		if(townData.stone < townData.stone_max){
			townData.stone++;
			dataUpdated = true;
		}
		stoneRefreshCountdown = stoneRefreshTime;
	}

	if(ironRefreshCountdown <= 0){
		if(townData.iron < townData.iron_max){
			townData.iron++;
			dataUpdated = true;
		}
		ironRefreshCountdown = ironRefreshTime;
	}

	if(lumberRefreshCountdown <= 0){
		if(townData.lumber < townData.lumber_max){
			townData.lumber++;
			dataUpdated = true;
		}
		lumberRefreshCountdown = lumberRefreshTime;
	}

	if(dataUpdated && TownResourceChanged != null){
		TownResourceChanged(); // Invoke event: TownResourceChanged()
	}
}


public ConstructQueue Queue() {
	return this.buildingQueue;
}


/// <summary>
/// Building is allowed while fewer than 5 items are in the building queue.
/// </summary>
public bool OkToBuild(){
	if(this.Queue().BuildingQueue().Count < 5){
		return true;
	}else{
		return false;
	}
}


public bool HasBuildersHouse(){
	
	return hasBuildersHouse;
}

/// <summary>
/// Server messages are applied before the local tick, so a fresh resource reply replaces values
/// before they are ticked this frame.
/// </summary>
public void Update(){

	if(gameEngine.CanProcessMessages() && serverConnector.TownMessageCount() > 0 && !disableMessages){
		HandleMessageQueue();
	}
      
	UpdateClientResources();
}


public TownDetails TownDetails(){
	
	return townData;
}

public ArrayList FindBuildings(int type){
	
	// The int type is narrowed to ushort for the landscape lookup.
	return townArea.ListOfBuildingTypes((ushort)type);
}

public struct CurrentResourceList{
	public uint food;
	public uint iron;
	public uint lumber;
	public uint stone;
	public uint gold;
}

/// <summary>
/// Resets the building on every object tagged BuildingArea, then empties the construct queues.
/// `HandleMessage` calls this when a full town reply arrives for different coordinates, so the
/// previous town's buildings do not carry over.
/// </summary>
public void ClearTownBuildings(){
	LogError("TownGameServer::ClearTownBuildings");
    GameObject[] buildingAreas = GameObject.FindGameObjectsWithTag("BuildingArea");
	foreach(GameObject spot in buildingAreas){
		BuildingBehavior bld = spot.GetComponent<BuildingBehavior>();
		bld.ResetBuildingBlock();
		
	}
	buildingQueue.ClearQueues();
	
}

private void UpdateTownBuildings(){
	// Towns the player does not own are treated as having a builders house. For owned towns the
	// flag follows the town data.
	if(!playerOwnedTown){
		hasBuildersHouse = true;
	}else{
		hasBuildersHouse = townData.HasBuildersHouse();
	}
	// The landscape is rebuilt from the stored slots first. Stash capacity and
	// `RefreshTownDetails` read buildings back from the landscape through `FindBuildings`.
	townArea.UpdateBuildings(townData.BuildingSlots());
	
	if(gameEngine.IsMyTown()){
		this.currentStashCapacity = CalculateStashCapacity();
		RefreshTownDetails();
        gameEngine.GetComponent<MissionEngine>().RefreshMissionsNow();
	}
}


/// <summary>
/// For weapon smiths, armor smiths and walls, the hero engine bonus is set to the first benefit
/// divided by 100; for example, a benefit of 15 gives 0.15. If several buildings of one type exist,
/// the last one visited sets the value. If none exist, the previous value is left as it was.
/// </summary>
private void RefreshTownDetails(){
	
	ArrayList smithBuildings = FindBuildings((int)EnumBuildingIds.g_TOWN_BUILDING_WEAPON_SMITH);
	foreach(BuildingBehavior bld in smithBuildings){
		BuildingProductionBase prod = GetBuildingProductions((int)bld.BuildingType(),(int)bld.BuildingLevel());
		if(prod.benefitList != null && prod.benefitList.Length > 0){
			heroEngine.weaponSmithIncrease = (float)prod.benefitList[0].benefitValue / 100f;

		}
	}
	
	ArrayList armorSmithBuildings = FindBuildings((int)EnumBuildingIds.g_TOWN_BUILDING_ARMOR_SMITH);
	foreach(BuildingBehavior bld in armorSmithBuildings){
		BuildingProductionBase prod = GetBuildingProductions((int)bld.BuildingType(),(int)bld.BuildingLevel());
		if(prod.benefitList != null && prod.benefitList.Length > 0){
			heroEngine.armorSmithIncrease = (float)prod.benefitList[0].benefitValue / 100f;
			
		}
	}	
	
				  
	ArrayList wallBuildings = FindBuildings((int)EnumBuildingIds.g_TOWN_BUILDING_WALLS);
	foreach(BuildingBehavior bld in wallBuildings){
		BuildingProductionBase prod = GetBuildingProductions((int)bld.BuildingType(),(int)bld.BuildingLevel());
		if(prod.benefitList != null && prod.benefitList.Length > 0){
		   heroEngine.wallIncrease = (float)prod.benefitList[0].benefitValue / 100f;
			
		}
	}	
	
	//tradecenter
	ArrayList tradeBuildings = FindBuildings((int)EnumBuildingIds.g_TOWN_BUILDING_MARKET_PLACE);
	// The caravan limit is the sum of all market place levels. For example, markets at levels 3
	// and 2 allow 5 caravans.
	ushort maxCaravans = 0;
	foreach(BuildingBehavior bld in tradeBuildings){
		   maxCaravans +=  (ushort)bld.BuildingLevel();
	}
	gameEngine.TradeEngine().SetMaxCaravans(maxCaravans);
	gameEngine.MissionEngine().RefreshLocalMissions();
	
}
public void GetBarracksStatus(){
  if(playerOwnedTown){
   serverConnector.TownBarrackStatusGet(townData.townX,townData.townY);
  }
}



/// <summary>
/// `CancelInvoke` drops any pending scheduled call, so only one fetch chain is alive at a time. The
/// resource reply then schedules the next call through `CheckAndInvokeNextRefresh`. Towns the
/// player does not own are never fetched.
/// </summary>
public void UpdateTownResources(){
	if(playerOwnedTown){
		CancelInvoke("UpdateTownResources");
		serverConnector.GetTownResources(townData.townX,townData.townY);
		serverConnector.GetPlayerData();
	}
}

/// <summary>
/// Zeros the slot's type, level, time and status in local town data only; nothing is sent to the
/// server.
/// </summary>
public void ResetBuildingSlotAt(ushort block){
    townData.UpdateBuildingSlot(block,0,0,0,0);

}

public void GetTownBuildings(){
		serverConnector.GetTownBuildings(townData.townX,townData.townY);
}

public void GetAllData(){
		serverConnector.GetTownAll(townData.townX,townData.townY,false);
}

/// <summary>
/// The request goes out first; the queue and landscape update only when the modify reply arrives.
/// The analytics event fires only for non-downgrading buildings whose target level is 10, 20, 30,
/// 40 or 50.
/// </summary>
public void InitConstructing(ushort buildingBlock, ushort buildingType, ushort targetLevel){
	
	serverConnector.SetTownDetails(townData.townX,townData.townY,buildingBlock,buildingType,targetLevel);
	BuildingBehavior bb = townArea.BuildingScriptAt(buildingBlock);
    if(!bb.IsDowngrading()){
        if(targetLevel == 10 || targetLevel == 20 || targetLevel == 30 || targetLevel == 40 || targetLevel == 50){
            GA_WarCaster.DesignEvent("BuildingUpgradeTo"+targetLevel+":Building_"+buildingType);
        }
    }	
	
}



/// <summary>
/// The instant build is sent only if more than 2 seconds remain on the block's timer. For a
/// barracks type, barracks status is requested again. The analytics event is labelled as a
/// downgrade or an upgrade according to the block's current state.
/// </summary>
private void InstantBuild(ushort buildingBlock, ushort buildingType, ushort targetLevel){
	
	Log("TownGameServer::InstantBuild - at block "+buildingBlock+", type "+buildingType);
	BuildingBehavior bb = townArea.BuildingScriptAt(buildingBlock);
	
	if(GameEngine.Instance().RemainingTime(bb.timeAtReady) > 2){
		serverConnector.BuildTownInstant(townData.townX,townData.townY,buildingBlock,buildingType,targetLevel);
		if(CommonUtils.IsClassBarracks(buildingType)){
		   serverConnector.TownBarrackStatusGet(townData.townX,townData.townY);
		}

        if(bb.IsDowngrading()){
            GA_WarCaster.DesignEvent("VirtualMoneyUse:InstantDowngrade:Building_"+bb.BuildingType(),targetLevel);
        }else{
            GA_WarCaster.DesignEvent("VirtualMoneyUse:InstantUpgrade:Building_"+bb.BuildingType(),targetLevel);
        }

	}


}


public ConstructionCosts.BuildingCost GetBuildingCosts(ushort type, ushort level){
	 return constructionCosts.BuildingCostFor(type ,level );
	
}

public ConstructionCosts.BuildingCost GetUnitCosts(ushort type, ushort level){
	return constructionCosts.UnitCostFor(type ,level );
	
}

/// <summary>
/// A null cost counts as affordable. Otherwise the town compares the cost against its resources and
/// the player's gold.
/// </summary>
public bool IsEnoughResources(ConstructionCosts.BuildingCost cost){
	if(cost == null){
		return true;
	}
	return townData.IsEnoughResources(cost, gameEngine.PlayerDetails().gold);
}

/// <summary>
/// True as soon as one building of the type is at `minLevel` or above; false if none exist.
/// </summary>
public bool HasBuildingAtLevel(ushort type,ushort minLevel){
	bool found2 = false;
	 ArrayList buildings = townArea.ListOfBuildingTypes(type);
	foreach(BuildingBehavior bld in buildings){
		if(bld.BuildingLevel() >= minLevel ){
			found2 = true;
			break;

		}
	}
	return found2;
}

/// <summary>
/// Returns the level of the first barracks of the class's type, or 0 if none exist. An unknown
/// class maps to -1, which becomes 65535 after the ushort cast.
/// </summary>
public int LevelOfClassBarrack(ushort classId){
	ushort classType = (ushort)GetBarracksTypeByClassId(classId);
	
	ArrayList buildings = townArea.ListOfBuildingTypes(classType);
	foreach(BuildingBehavior bld in buildings){
		return bld.BuildingLevel();


	}
	return 0;
}



public BuildingDetails GetBuildingDetails(ushort blockId){
	
	BuildingDetails details = townArea.BuildingScriptAt(blockId).Details();
	return details;
}

/// <summary>
/// Without queueing, the block is set up locally: status 1, the given type, then initialised. With
/// queueing, a level 1 queue entry is requested, then a full town reload picks up the server's
/// queue state.
/// </summary>
public void NewBuildingAt(ushort blockId,ushort type, bool addToQueue){
	LogError ("New building at "+blockId+", type: "+type+", add to queue: "+addToQueue);
	
	if(addToQueue == false){
		BuildingBehavior bb = townArea.BuildingScriptAt(blockId);
		bb.SetBuildingStatus(1);
		bb.SetBuildingType(type);
		bb.InitBuilding();
	}else{
		serverConnector.BuildTownQueueAdd(townData.townX,townData.townY,blockId,type,1);
		serverConnector.GetTownAll(townData.townX,townData.townY,false);
	}

	
}

/// <summary>
/// The price grows with the current queue length: 1 item costs 1, 2 cost 3, 3 cost 5 and 4 cost 7.
/// An empty queue, or one with 5 or more items, costs 0.
/// </summary>
public int MoonStoneCostToQueue(){
	int retVal = 0;
	switch (Queue().BuildingQueue().Count){
		case 1:
			retVal = 1;
		break;
		case 2:
			retVal = 3;
		break;
		case 3:
			retVal = 5;
		break;
		case 4:
			retVal = 7;
		break;
		default:
		   break;
	}


	return retVal;
}


/// <summary>
/// Without queueing, the block starts upgrading locally with status 1.
/// </summary>
public void UpgradeBuildingAt(ushort blockId,bool addToqueue){
	Log ("Upgrade building at "+blockId);
	BuildingBehavior bb = townArea.BuildingScriptAt(blockId);
	if(addToqueue == false){
		bb.SetBuildingStatus(1);
		bb.InitBuilding();
	}else{
		// The target level starts one above the current level. It goes back down by one if the
		// block is downgrading (status 2) and up one more if it is already upgrading (status 1).
		// For example, level 3 while upgrading requests level 5.
		int buildingLevel = bb.BuildingLevel()+1;
		//handle case where current is downgrading (take costs of one building)
		if(bb.Status() == 2){
			buildingLevel --;
		}else if(bb.Status() == 1){
			buildingLevel++;
		}
		
		if(Queue().BuildingQueue().Count == 1){
			LogError("TowngameServer::UpgradeBuildingAt - only one in queue");
			serverConnector.BuildTownQueueAdd(townData.townX,townData.townY,blockId,(ushort)bb.BuildingType(),(ushort)buildingLevel);
		}else{
			// When the queue holds any count other than one, each entry for the same block moves
			// the target: status 4 lowers it by one and status 3 raises it by one. These are the
			// statuses the modify reply gives for a lower and a higher queued level. For example,
			// level 3, upgrading, plus one status 3 entry gives 6.
			foreach(ConstructQueue.BuildingQueueItem item in Queue().BuildingQueue()){
				if(item.blockIdNumber == blockId){
					if(item.status == 4){
						buildingLevel--;
					}else if(item.status == 3){
						buildingLevel++;
					}
					
					
				}
			}
			LogError("TowngameServer::UpgradeBuildingAt - queue had building from same block, requesting level: "+buildingLevel);
			serverConnector.BuildTownQueueAdd(townData.townX,townData.townY,blockId,(ushort)bb.BuildingType(),(ushort)buildingLevel);
		}
		GA_WarCaster.DesignEvent("VirtualMoneyUse:BuildingQueue:Upgrade:Building_"+bb.BuildingType());
	}
	 
}


/// <summary>
/// Mirrors `UpgradeBuildingAt`, but locally it uses status 2 and the target starts one below the
/// current level.
/// </summary>
public void DowngradeBuildingAt(ushort blockId,bool addToQueue){
	LogError ("DowngradeBuildingAt building at "+blockId+", add to queue: "+addToQueue);
	BuildingBehavior bb = townArea.BuildingScriptAt(blockId);
	if(addToQueue == false){
		bb.SetBuildingStatus(2);
		bb.InitBuilding();
	}else{
		int buildingLevel = bb.BuildingLevel()-1;
		
		//handle case where current is downgrading (take costs of one building)
		if(bb.Status() == 2){
			buildingLevel --;
		}else if(bb.Status() == 1){
			buildingLevel++;
		}
		
		//it's on the queue - make sure how many downgrades or upgrades there are before , e.g if current level is 3, and lvl five is under construction, and we want to downgrade, then must send area level 4 - it means that upgrading building is downgraded one and we could reuse other levels. on server there might be locks and that's why we don't handle this on server side
		//if this is the only one in queue,then send the target level to server as it is
		if(Queue().BuildingQueue().Count == 1){
			LogError("TowngameServer::DowngradeBuildingAt - only one in queue");
			// Targets below zero are not sent, but the analytics event below still fires. For
			// example, level 1 while downgrading gives -1.
			if(buildingLevel >= 0){
			serverConnector.BuildTownQueueAdd(townData.townX,townData.townY,blockId,(ushort)bb.BuildingType(),(ushort)buildingLevel);
			}
		}else{
			bool found = false;
			foreach(ConstructQueue.BuildingQueueItem item in Queue().BuildingQueue()){
				if(item.blockIdNumber == blockId){
					if(item.status == 4){
						buildingLevel--;
						found = true;
					}else if(item.status == 3){
						buildingLevel++;
						found = true;
					}
					
					
				}
			}
			
			if(found == true){
				LogError("TowngameServer::DowngradeBuildingAt - queue had building from same block, requesting level: "+buildingLevel);
			}else{
				LogError("TowngameServer::DowngradeBuildingAt - queue did not have same blocks, requesting level: "+buildingLevel);
			}
			if(buildingLevel >= 0){
			serverConnector.BuildTownQueueAdd(townData.townX,townData.townY,blockId,(ushort)bb.BuildingType(),(ushort)buildingLevel);
			}
		}
		GA_WarCaster.DesignEvent("VirtualMoneyUse:BuildingQueue:Downgrade:Building_"+bb.BuildingType());
	}
	
}


/// <summary>
/// The target is one level below the current level when `BuildingStatus()` is 2, and one above
/// otherwise.
/// </summary>
public void InstantBuildingAt(ushort blockId){
	Log ("Upgrade building at "+blockId);
	BuildingBehavior bb = townArea.BuildingScriptAt(blockId);
	
	int buildingLevel = bb.BuildingLevel();

    if(bb.BuildingStatus() == 2){
        buildingLevel -=1;
    }else{
        buildingLevel+=1;
    }
	
	
	InstantBuild((ushort)bb.blockIdNumber,(ushort)bb.BuildingType(),(ushort)buildingLevel);
}



void HandleMessageQueue(){
	// if there are any messages on the queue, look at them
	ArrayList msgs = serverConnector.TownMessages();

	// loop over all messages
	foreach(GameEngineMsgBase msg in msgs){
		HandleMessage(msg);
	}
}

/// <summary>
/// Each case casts the message to its reply type. After a recognised case, `TownDataChanged` is
/// raised.
/// </summary>
void HandleMessage(GameEngineMsgBase msg){
	// handle message based on msgs id
	switch(msg.messageId){
		// Full town reply. A different town's buildings are cleared before the new details are
		// parsed, and the engine's current coordinates are set before the ownership check.
		case (ushort)MessageIds.MSG_TOWN_ALL_GET_RESP:
		gameEngine.RequestTransition(false);
		LogError("*MSG* Handle Message, MSG_TOWN_ALL_GET_RESP! error: "+msg.errorId);
		
		TownAllGetMessage tadm = (TownAllGetMessage)msg;
			if(townData.townX != tadm.townX || townData.townY != tadm.townY )
		    {
                ClearTownBuildings();
			    
			
			}
			
			townData.ParseTownDetails(tadm);

			if(decorator != null){
				decorator.SetCurrentValue((int)townData.population_count);

			}
			gameEngine.SetCurrentTownCoordinates(townData.townX,townData.townY);
			if(gameEngine.IsMyTown()){
				gUIStateManager.state = ViewStates.viewStates.homeTownView;
				playerOwnedTown = true;
				UpdateTownResources();
				gameEngine.SetCapitalSetails(townData);
				
				
			}else{
				gUIStateManager.state = ViewStates.viewStates.otherTownView;
				playerOwnedTown = false;
			}
			
			// In a foreign town on level 3, the scout bird is moved to its spawn point and the
			// camera zooms in. In the player's own town, a pending battle view is launched
			// instead.
			if(playerOwnedTown == false){
				if(gameEngine.currentLevel == 3){
					ScoutBirdMoveScript bird = GameObject.FindGameObjectWithTag("ScoutBird").GetComponent<ScoutBirdMoveScript>();
					bird.SetToScoutSpawn();
					bird.cameraLauncher.ZoomIn();
				}
			}else if(gameEngine.launchBattleViewOnLoad){
				gameEngine.LaunchBattleVisualization(gameEngine.battleViewReportIdToBeLoaded);
			}
			LogError("TownGameServer::Handle message - town state: "+townData.townState);
			if(playerOwnedTown == true){
				gameEngine.SetTownState((EnumTownStateIds)townData.townState);
				
			}

			//fetch town name and owner name
			WorldTownEngine wte = gameEngine.GetComponent<WorldTownEngine>();
			// If the name is not yet known, this subscribes to `TownNameUpdated`;
			// `TownInfoUpdated` unsubscribes once the matching town arrives.
			TownInfo townInfo = wte.GetOrCreateTownInfo(townData.townX,townData.townY,townData.owner_player,townData.townState == 1 ,townData.townState == 2,10000,false,0);
			if(townInfo.name != String.Empty){
				LogWarning ("TownGameServer - Got town name:"+townInfo.name);
				townData.name = townInfo.name;
				
				townData.owner_name = townInfo.owner_name;
			}else{
				LogWarning ("TownGameServer - Order town info update event");
				wte.TownNameUpdated += new WorldTownEngine.TownNameUpdateEvent(TownInfoUpdated);
			}
			

			Log ("Player owns this town: "+playerOwnedTown);
			if(playerOwnedTown){
				GetBarracksStatus();
			}
			
			// Runs after `playerOwnedTown` is set, because `UpdateTownBuildings` derives
			// `hasBuildersHouse` from it.
			UpdateTownBuildings();
			
			// Queue entries with status 3 or 4 are added to the building queue. The building queue
			// itself is emptied here only through `ClearTownBuildings` when the coordinates
			// changed.
			foreach(TownBuildingsGetMessage.TownBuilding bld in tadm.TownBuildings.buildings){
				if(bld.status == 4 || bld.status == 3){
					
					LogError ("TownGameServer::handleMessages - queue items found, block: "+bld.slotIndex+", type: "+bld.type+", level: "+bld.level+", status: "+bld.status);
					buildingQueue.AddBuilding(bld.type, bld.slotIndex, bld.timeToReady, bld.level,bld.status);
					BuildingBehavior bb = townArea.BuildingScriptAt(bld.slotIndex);
					// Only blocks with no running timer (`RemainingTime` returns `UInt32.MaxValue`
					// or is not positive) are started. Their stored slot also takes the queued
					// entry's ready time and status, so town data agrees with the queue.
					if(gameEngine.RemainingTime(bb.timeAtReady) ==  System.UInt32.MaxValue || gameEngine.RemainingTime(bb.timeAtReady) <= 0 ){
						bb.SetBuildingType(bld.type);
						bb.SetBuildingStatus(bld.status);
						bb.ConstructBuilding(bld.timeToReady);
						 foreach(LandscapeBuildings.StoredBuilding sbld in townData.BuildingSlots()){
							
							
							if(sbld.buildBlockId == bld.slotIndex){
								
								if(gameEngine.RemainingTime(sbld.timeRemaining) ==  System.UInt32.MaxValue || gameEngine.RemainingTime(sbld.timeRemaining) <= 0 ){
									
									//disable bug in data - should not be possible to have item in queue, and able to complete when processing data
									LogError("TownGameServer::HandleMessages - found a building that was not constructing but on queue");
								
									townData.UpdateBuildingSlot(sbld.buildBlockId,sbld.buildingType,sbld.buildingLevel,bld.timeToReady,bld.status);
									LogError("TownGameServer::HandleMessages - set time remaining: "+sbld.timeRemaining);
									
								
								}
							}
						}
					}
				}
			}
			gameEngine.MissionEngine().RefreshLocalMissions();
			break;
		// Modify reply. It is applied only when there is no error and the coordinates match the
		// current town.
		case (ushort)MessageIds.MSG_TOWN_BUILDING_MODIFY_RESP:
			Log("*MSG* Handle Message, Town details Set response! error: "+msg.errorId);
			TownDetailsSetMessage tdade = (TownDetailsSetMessage)msg;
			
			if(tdade.errorId == 0 && tdade.town_x == gameEngine.CurrentTownX() && tdade.town_y == gameEngine.CurrentTownY() ){
				
				// Modes 0 and 2 add an entry to the building queue; any other mode is treated as a
				// finished instant build.
				if(tdade.mode == 0 || tdade.mode ==2){
					if(tdade.time_to_ready > 0){
						tdade.time_to_ready +=2;//add two seconds to time, as client is bit ahead
					}
				    if( tdade.mode == 0){
						townArea.InitConstructingResponse(tdade.slot_index,tdade.time_to_ready);
					}
					
					BuildingBehavior bb = townArea.BuildingScriptAt(tdade.slot_index);
					
					if(tdade.mode == 0){
						buildingQueue.AddBuilding(tdade.slot_type, tdade.slot_index, tdade.time_to_ready,tdade.slot_level,bb.Status());
					}else{
						// In queue mode, the status is 3 if the reply's level is above the block's
						// level and 4 otherwise. For example, slot level 4 on a level 3 block
						// gives 3. Only an idle block starts constructing; an empty block first
						// gets level 0 and the reply's type.
						byte status = 0;
						if(tdade.slot_level > bb.BuildingLevel()){
							status = 3;
							buildingQueue.AddBuilding(tdade.slot_type, tdade.slot_index, tdade.time_to_ready,tdade.slot_level,3);
						}else{
							status = 4;
							buildingQueue.AddBuilding(tdade.slot_type, tdade.slot_index, tdade.time_to_ready,tdade.slot_level,4);
						}
						if(gameEngine.RemainingTime(bb.timeAtReady) == UInt32.MaxValue || gameEngine.RemainingTime(bb.timeAtReady) <= 0 ){
							if(bb.hasBuilding){
							    bb.SetBuildingStatus(status);
							    bb.ConstructBuilding(tdade.time_to_ready);
							}else{
								bb.SetBuildingLevel(0);
								bb.SetBuildingStatus(status);
								bb.SetBuildingType(tdade.slot_type);
								bb.ConstructBuilding(tdade.time_to_ready);
							}
						}
					}
					
					
					UpdateTownResources();
				}else{
					LogError ("TowngameServer::handleMessages - instabuild done, remove this from queue");
					// The finished entry is removed by slot and level, then the buildings are
					// fetched again.
					Queue().RemoveBuilding(tdade.slot_index,tdade.slot_level);
					GetTownBuildings();
				}
			}else{//error or not my data
				
				
				LogError("TownGameServer::HandleMessages - building mod command failed OR Not my town");
					
					// On error, resources are fetched again and the stored slots are reapplied to
					// the landscape, replacing building state set locally before the request.
					if(tdade.errorId != 0){
						UpdateTownResources();
						UpdateTownBuildings();
					}
				
				else{
					LogError("TownGameServer::HandleMEssages, message was not intented to this town...");
				}
			}
			// Player data is refreshed after every modify reply, whatever its outcome.
			gameEngine.GetPlayerData(false);
			break;
		// Resource reply. Parsing updates the deltas that `CheckAndInvokeNextRefresh` turns into
		// tick periods. Villagers number one tenth of `food_max`; for example, 250 gives 25.
		case (ushort)MessageIds.MSG_TOWN_RESOURCES_GET_RESP:
			Log("*MSG* Handle Message, Town resources get response! error: "+msg.errorId);
			TownResourcesGetMessage trgme = (TownResourcesGetMessage)msg;
			townData.ParseResourceData(trgme);
			
			
			CheckAndInvokeNextRefresh();
			villagerEngine.StartVillagers((int)this.townData.food_max/10);
			
			//check if there is an active campaign that this town takes part in
			CampaignTownData ctd = gameEngine.Campaings().CampaignTownByCoordinates(trgme.townX,trgme.townY);
			CampaignData currentCampaign = gameEngine.Campaings().CurrentCampaign();
			if(ctd != null && currentCampaign != null){
				
					// The claimable level is the lowest resource divided by the point cost, capped
					// at `valuePerTown` divided by the point cost. Progress is the remainder as a
					// percentage of one level. For example, lowest 350, point cost 100 and value
					// 500 give level 3 and progress 50.
					uint lowestRes = townData.GetLowestResourceAmount();
					ctd.claimableLevel =(byte)( lowestRes / currentCampaign.pointCost);
					if(ctd.claimableLevel > (currentCampaign.valuePerTown / currentCampaign.pointCost)){
						ctd.claimableLevel = (byte)(currentCampaign.valuePerTown / currentCampaign.pointCost);
					}
					ctd.progressNextLevel = (byte)((100 * (lowestRes - (ctd.claimableLevel * currentCampaign.pointCost)))/currentCampaign.pointCost);
				
			}
			
			
			if(TownResourceChanged != null){
				TownResourceChanged(); // Invoke event: TownResourceChanged()
			}
			
			break;
			
		// Buildings reply for the current town. The building queue is emptied and rebuilt from the
		// entries with status 3 or 4, then town data, the landscape and resources follow.
		case (ushort)MessageIds.MSG_TOWN_BUILDINGS_GET_RESP:
			LogError("*MSG* Handle Message, Town buildings get response! error: "+msg.errorId);
			TownBuildingsGetMessage tbgm = (TownBuildingsGetMessage)msg;
			if(tbgm.townX == gameEngine.CurrentTownX() &&  tbgm.townY == gameEngine.CurrentTownY()){
				Queue().BuildingQueue().Clear();
				for(int i = 0;i < tbgm.buildings.Count; i++){
					TownBuildingsGetMessage.TownBuilding blg = (TownBuildingsGetMessage.TownBuilding)tbgm.buildings[i];
					if(blg.status == 4 || blg.status == 3){
						Queue().AddBuilding(blg.type, blg.slotIndex, blg.timeToReady, blg.level, blg.status);
					}
				}
				townData.ParseTownBuildingsData(tbgm);
				UpdateTownBuildings();
				UpdateTownResources();
			}else{
				LogError("TownGameServer::HandleMessages - MSG_TOWN_BUILDINGS_GET_RESP, message not intented to current town");
			}
			break;
			
		// On success, one recruit entry is queued. Its ready time is the current game time plus
		// the remaining seconds; for example, 90 remaining gives now plus 1:30.
		case (ushort)MessageIds.MSG_TOWN_BARRACK_RECRUIT_RESP:
			Log("*MSG* Handle Message, Barracks recruit response! error: "+msg.errorId);
			TownBarrackRecruitMessage trbrm = (TownBarrackRecruitMessage)msg;
			if(trbrm.errorId == 0){
				ArmyUnitDetails armyUnit = new ArmyUnitDetails();
				armyUnit.type = trbrm.soldierClass;
				armyUnit.headcount = trbrm.count;
				armyUnit.timeAtReady = trbrm.timeAtReadyNext;
				armyUnit.timeAtReadyAll = trbrm.timeAtReadyAll;
				TimeSpan ts = TimeSpan.FromSeconds(gameEngine.RemainingTime(trbrm.timeAtReadyNext));
				armyUnit.dateTimeAtReady = gameEngine.GameTime().GetCurrentGameTime() + ts;
				
				buildingQueue.AddArmyUnit(armyUnit);
				UpdateTownResources();
			}
			break;
		// The unit queue is rebuilt from scratch, with one entry for each class index whose count
		// is positive; the index is used as the class id. `recruitQueue` must hold at least
		// `g_TYPE_COUNT` entries.
		case (ushort)MessageIds.MSG_TOWN_BARRACK_STATUS_GET_RESP:
			Log("*MSG* Handle Message, Barracks status response! error: "+msg.errorId);
			TownBarracksStatusMessage sbsme = (TownBarracksStatusMessage)msg;
			
			if(sbsme.errorId == 0){
				buildingQueue.UnitQueue().Clear();
				for(int i =0; i<(int)EnumCharacterClassIds.g_TYPE_COUNT; i++)
				{
					
					if(sbsme.recruitQueue[i].count > 0){
					 ArmyUnitDetails armyUnit = new ArmyUnitDetails();
						armyUnit.type = (ushort)i;
						armyUnit.headcount = sbsme.recruitQueue[i].count;
						armyUnit.timeAtReady = sbsme.recruitQueue[i].timeAtReadyNext;
						armyUnit.timeAtReadyAll = sbsme.recruitQueue[i].timeAtReadyAll;
						TimeSpan ts = TimeSpan.FromSeconds(gameEngine.RemainingTime(armyUnit.timeAtReady));
						armyUnit.dateTimeAtReady = gameEngine.GameTime().GetCurrentGameTime() + ts;
						buildingQueue.AddArmyUnit(armyUnit);
					}
				}
				if(TownBarracksUpdated != null){
					TownBarracksUpdated();
				}
			}
			break;
			
		// The error is only logged; `TownDataChanged` is still raised below.
		case (ushort)MessageIds.MSG_ERROR_RESP:			
			
			LogError("Handle message, Error message");
			ErrorMessageResp ermr = (ErrorMessageResp)msg;
			LogError("Received error ["+ermr.errorId+"]");
		    break;
			
			// After an error, the whole town is reloaded. Setting 0 stores the defence limit and
			// refreshes missions; setting 1 stores the reinforcement flag; other ids are ignored.
			case (ushort)MessageIds.MSG_TOWN_SETTING_SET_RESP:
			LogError ("TownGameServer::HandleMessages - MSG_TOWN_SETTING_SET_RESP, error: "+msg.errorId);
			
			TownSettingSetMessage tssm = (TownSettingSetMessage)msg;
			if(msg.errorId != 0){
				LogError("TownGameServer::HandleMessages - MSG_TOWN_SETTING_SET_RESP, something went wrong, update town data");
				GetAllData();
			}else{
				if(tssm.settingsId == 0){
					this.townData.settingDefenceLimit = tssm.settingValue;
					gameEngine.MissionEngine().RefreshLocalMissions();
				}else if(tssm.settingsId == 1){
					this.townData.settingsAllowReinforcements = tssm.settingValue;
				}
				
				
			}
		    break;
		default:
			LogError("Received unknown message: "+msg.messageId);
			return;
	}

	if(TownDataChanged != null){
		TownDataChanged(); // Invoke event: TownDataChanged
		Log ("TownDataChanged Event triggered");
	}

}

/// <summary>
/// Replies for other towns are ignored and the subscription stays in place until the matching
/// town's name arrives.
/// </summary>
void TownInfoUpdated(TownInfo info){
	Log("TownGameServer::TownInfoUpdated");
	if(townData.townX == info.townX && townData.townY == info.townY){
		Log("TownGameServer::TownInfoUpdated - My data updated!");
		townData.name = info.name;
		townData.owner_name = info.owner_name;
		if(TownDataChanged != null){
			TownDataChanged(); // Invoke event: TownDataChanged
			Log ("TownDataChanged Event triggered");
		}
		WorldTownEngine wte = gameEngine.GetComponent<WorldTownEngine>();
		wte.TownNameUpdated -= TownInfoUpdated;
	}
}

/// <summary>
/// The new period is 3600 divided by the per-hour delta. On later calls, each countdown is shifted
/// by the old period minus the new one, so time already waited carries over. For example, with an
/// old period of 720, 300 left and a new period of 360, the countdown becomes -60 and one unit is
/// added on the next frame. A delta of zero gives an infinite period, so that resource never ticks
/// locally.
/// </summary>
void CheckAndInvokeNextRefresh(){
	Log ("TownGameServer::CheckAndInvokeNextRefresh");

	if(countdownsSet == true)
	{
		stoneRefreshCountdown -= (stoneRefreshTime - (3600f/townData.stone_delta));
		ironRefreshCountdown -= (ironRefreshTime - (3600f/townData.iron_delta));
		lumberRefreshCountdown -= (lumberRefreshTime - (3600f/townData.lumber_delta));
	
	}

	lumberRefreshTime = (3600f/townData.lumber_delta);
	ironRefreshTime = (3600f/townData.iron_delta);
	stoneRefreshTime = (3600f/townData.stone_delta);
	
	// The first reply starts each countdown at its full period.
	if(countdownsSet == false){ // beginning of game or new town constructed
		stoneRefreshCountdown = stoneRefreshTime;
		ironRefreshCountdown = ironRefreshTime;
		lumberRefreshCountdown = lumberRefreshTime;
		countdownsSet = true;
	}
	
	Log ("TownGameServer::CheckAndInvokeNextRefresh, refresh times: lumber: "+lumberRefreshTime+", iron: "+ironRefreshCountdown+" stone: "+stoneRefreshCountdown);

	
	Invoke("UpdateTownResources", resourceRefreshRate); //call itself to fetch data until server and clients own counters end
}

/// <summary>
/// The removed hero's unit is taken out of the recruit queue.
/// </summary>
void HeroRemoved(HeroDetails details){
	
	buildingQueue.RemoveArmyUnit(details);
	
}

 /// <summary>
 /// Sums the first benefit of each stash at its level; for example, stashes worth 500 and 800 give
 /// 1300. Stashes without benefits add nothing.
 /// </summary>
 private uint CalculateStashCapacity(){
 
	uint additionalCapacity = 0;
	ArrayList caches = FindBuildings((int)EnumBuildingIds.g_TOWN_BUILDING_STASH);
	foreach(BuildingBehavior bld in caches){
		
		CacheProducts cache = new CacheProducts();
		cache.InitBuildingProduct(bld.BuildingLevel());
		if(cache.benefitList.Length > 0){
			 additionalCapacity += cache.benefitList[0].benefitValue;
		}
	}
	return additionalCapacity;
 }
 
 public uint GetStashCapacity(){
 	return currentStashCapacity;
 }
 
 
 /// <summary>
 /// Maps a barracks building type to its soldier class. Unknown types are logged and return 0.
 /// </summary>
 public byte GetClassIdByBarracksType(int buildingType){
 	
	byte classId = 0;
	
	if(buildingType == (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_FOOTMAN ){
		classId = (int)EnumCharacterClassIds.g_TYPE_FOOTMAN;
	}else if(buildingType == (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_ARCHERS	 ){
		classId = (int)EnumCharacterClassIds.g_TYPE_ARCHER;
	}else if(buildingType == (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_BERSERKERS	 ){
		classId = (int)EnumCharacterClassIds.g_TYPE_BERZERKER;
	}else if(buildingType == (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_WIZARDS	 ){
		classId = (int)EnumCharacterClassIds.g_TYPE_WIZARD;
	}else if(buildingType == (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_CANNONEERS	 ){
		classId = (int)EnumCharacterClassIds.g_TYPE_CANON_OPERATOR;
	}else if(buildingType == (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_ROGUES	 ){
		classId = (int)EnumCharacterClassIds.g_TYPE_ROGUE ;
	}else if(buildingType == (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_RANGERS ){
		classId = (int)EnumCharacterClassIds.g_TYPE_RANGER ;
	}else{
		LogError("TownGameServer::GetClassByBarracksType - Unknown barrack type! " +buildingType);
	}
	
	return classId;
}

/// <summary>
/// The inverse of `GetClassIdByBarracksType`; unknown classes return -1.
/// </summary>
public int GetBarracksTypeByClassId(int classId){
    int barracksType = -1;
    if(classId == (int)EnumCharacterClassIds.g_TYPE_FOOTMAN ){
        barracksType = (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_FOOTMAN;
    }else if(classId == (int)EnumCharacterClassIds.g_TYPE_CANON_OPERATOR ){
         barracksType = (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_CANNONEERS;
     }else if(classId == (int)EnumCharacterClassIds.g_TYPE_WIZARD ){
         barracksType = (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_WIZARDS;
     }else if(classId == (int)EnumCharacterClassIds.g_TYPE_RANGER ){
         barracksType = (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_RANGERS;
     }else if(classId == (int)EnumCharacterClassIds.g_TYPE_ROGUE ){
         barracksType = (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_ROGUES;
     }else if(classId == (int)EnumCharacterClassIds.g_TYPE_ARCHER ){
         barracksType = (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_ARCHERS;
     }else if(classId == (int)EnumCharacterClassIds.g_TYPE_BERZERKER ){
         barracksType = (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_BERSERKERS;
     }
     
    return barracksType;
}

public uint GetCurrentHeadcountByClass(int classType){
	
	return heroEngine.GetCurrentIdleSoldiersByClass(classType);
}

/// <summary>
/// Adds up the headcount of every unit queue entry of the class; for example, entries of 5 and 3
/// give 8.
/// </summary>
public uint GetCurrentRecruitHeadcountByClass(int classType){
	uint sum = 0;
	ArrayList items = buildingQueue.UnitQueue();
	foreach(ArmyUnitDetails unit in items){
		if(unit.type == classType){
		   sum += unit.headcount;
		}
	}
	return sum;
}

/// <summary>
/// Picks the production table for the building type and initialises it to the level. Free slots and
/// unmatched types, including the class barracks types, get an uninitialised
/// `BuildingProductionBase`, so callers never receive null.
/// </summary>
public BuildingProductionBase GetBuildingProductions(int buildingType, int buildingLevel){
	Log("GetBuildingProductions - type, level: "+buildingType+", "+buildingLevel);
	BuildingProductionBase productions = null;
	switch (buildingType){
		case (int)EnumBuildingIds.g_TOWN_BUILDING_FREE :
			break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_TOWER :
			
			productions = new WizardTowerProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS :
			productions = new GarrisonProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_WAREHOUSE :
			productions = new WarehouseProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_MARKET_PLACE:
			productions = new MarkePlaceProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_TAVERN :
			productions = new TavernProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_WEAPON_SMITH :
			productions = new WeaponsmithProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_ARMOR_SMITH :
			productions = new ArmorsmithProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_WALLS :
			productions = new WallProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_FOOD :
			productions = new FarmersHouseProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_LUMBER :
			productions = new SawmillProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_IRON :
			productions = new BlacksmithProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_STONE :
			productions = new StoneMasonProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_STASH :
			productions = new CacheProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE :
			productions = new BuildersHouseProducts();
		   break;
		case (int)EnumBuildingIds.g_TOWN_BUILDING_TAX_COLLECTOR :
			productions = new TaxCollectorproductions();
		   break;
		default:
			LogError("EmptySlotDetails::BuildingSelected - selected building not found!!!");
		   break;
		   
	}
	
	if(productions != null){
		productions.InitBuildingProduct(buildingLevel);
	}else{
		productions = new BuildingProductionBase();//to prevent null refs
	}
	return productions;
}

/// <summary>
/// Sends setting 0 to the player's capital coordinates, not the current town. The reply stores it
/// as the defence limit.
/// </summary>
public void SetTownDodgeStatus(byte status){
	LogError("TownGameServer:::SetTownDodgeStatus - status: "+status);
	serverConnector.TownSettingSet(gameEngine.PlayerDetails().capitalX,gameEngine.PlayerDetails().capitalY,0,status);
}

/// <summary>
/// Sends setting 1 to the town currently shown.
/// </summary>
public void SetTownReinforcementStatus(byte status){
	LogError("TownGameServer:::SetTownReinforcementStatus - status: "+status);
	serverConnector.TownSettingSet(townData.townX,townData.townY,1,status);
}

}
