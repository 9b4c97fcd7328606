/*
 * Runs the world map scene. Awake registers the singleton and takes over or reuses the tile
 * placeholder held by GameEngine. Start centres the camera on the current town, asks for tiles and
 * places army icons. Each LateUpdate drains the server's world message queue. Tile replies pass
 * through AddToCachedTowns and HandleTile, which create or refresh a town_x_y object per tile
 * type, initialise its CityBehaviour and record it in GameEngine's tile cache. Army icons come
 * from HeroEngine data at start and through the addArmyToMap event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static GameMessages.Messages;
using RegExp = System.Text.RegularExpressions;

public class WorldMapEngine : GameBaseObject
{	
	GameEngine gameEngine;
	
	ServerConnector serverConnector;
		
		
	public GameObject cameraGroundCenter;
	
	public GameObject townPH;
	
	public Transform townIconPrefab;
	public Transform armyIconPrefab;
	public Transform banditTownPrefab;
	public Transform witchHutPrefab;
	public Transform forgeCityPrefab;
	public GameObject cityMeshes;
	public GameObject cityPanelPrefab;
	GameObject _3dUIPanel;
	ArrayList cityPanels;
	HeroEngine heroEngine;
	
	int cacheTownIndex = 0;
	
	WorldTownEngine townEngine;
	
	private static WorldMapEngine myInstance;
	
	bool skipUpdate = false;
	
	public int maxProcessPerUpdate = 4;
	
	List<WorldTile> unhandeledWorldTiles = new List<WorldTile>();
	
	public WorldTownEngine TownEngine()
	{
		return townEngine;
	}
	
	/// <summary>
	/// Returns the instance set by the latest Awake that found a GameEngine, and null before any
	/// such Awake.
	/// </summary>
	public static WorldMapEngine Instance()
	{
		return myInstance;
	}
	
	void Awake()
	{		
		// Without the GameEngine-tagged object, level 0 is loaded and the rest of Awake is
		// skipped.
		if(GameObject.FindGameObjectWithTag("GameEngine") == null)
		{
			Application.LoadLevel(0);
		}
		else
		{			
			myInstance = this;
			
			gameEngine = GameEngine.Instance();
			gameEngine.uiManager.SceneChanged();
			serverConnector = gameEngine.Server();

			this.gameObject.tag = "WorldMapEngine";
			heroEngine = gameEngine.GetComponent<HeroEngine>();
			heroEngine.addArmyToMap += RefreshArmyToMap;
	
			// The first world map scene hands its townPH to GameEngine and keeps it alive across
			// loads. Later scenes destroy their own copy and reactivate the kept one, so tiles
			// built earlier remain.
			if(gameEngine.worldTilesPlaceholder == null)
			{
				gameEngine.worldTilesPlaceholder = townPH;
				DontDestroyOnLoad(townPH);
			}
			else
			{
				GameObject.Destroy(townPH);
				gameEngine.worldTilesPlaceholder.SetActive(true);
			}
			townEngine = gameEngine.GetComponent<WorldTownEngine>();
			cacheTownIndex = 0;
		}
	}
	
	/// <summary>
	/// Picks a child of cityMeshes by size thresholds. Size 4 is not below 3 but is below 5, so it
	/// picks town; 32 or more picks SuperPolis. Returns null if the named child is missing.
	/// </summary>
	public GameObject GetCityMesh(byte townSize)
	{
		GameObject mesh = null;
		Transform cityMesh;
		if(townSize < 1) cityMesh = cityMeshes.transform.FindChild("VillageSmall");
		else if(townSize < 2) cityMesh = cityMeshes.transform.FindChild("village");
		else if(townSize < 3) cityMesh = cityMeshes.transform.FindChild("villageBig");
		else if(townSize < 5) cityMesh = cityMeshes.transform.FindChild("town");
		else if(townSize < 8) cityMesh = cityMeshes.transform.FindChild("city");
		else if(townSize < 12) cityMesh = cityMeshes.transform.FindChild("metropolis");
		else if(townSize < 17) cityMesh = cityMeshes.transform.FindChild("metropolisMega");
		else if(townSize < 23) cityMesh = cityMeshes.transform.FindChild("megapolis");
		else if(townSize < 32) cityMesh = cityMeshes.transform.FindChild("hugepolis");
		else cityMesh = cityMeshes.transform.FindChild("SuperPolis");
		if(cityMesh != null)
		{
			mesh = cityMesh.gameObject;
		}
		
		return mesh;
	}
	
	void OnDestroy()
	{
		// The shared placeholder is hidden, not destroyed, so its tiles are still there on the
		// next visit.
		if(gameEngine != null && gameEngine.worldTilesPlaceholder)
		{
			gameEngine.worldTilesPlaceholder.SetActive(false);
		}
		if(heroEngine != null)
		{
			heroEngine.addArmyToMap -= RefreshArmyToMap;	
		}
	}
	
	// Use this for initialization
	void Start () 
	{	
		// Adding 0.5 puts the camera at the centre of the tile cell; MoveCameraToLocation does the
		// same.
		cameraGroundCenter.transform.position = new Vector3(gameEngine.CurrentTownX()+0.5f, gameEngine.CurrentTownY()+0.5f, cameraGroundCenter.transform.position.z);
		
		// While a city dialog is pending, tiles are not requested here.
		if(!gameEngine.launchCityDialogUponStart)
		{
			gameEngine.CheckAndGetWorldTiles(new Vector2(gameEngine.CurrentTownX(), gameEngine.CurrentTownY()), true);
		}
		
		Log("Main camera current position is " + Camera.main.transform.position.x + ", " + Camera.main.transform.position.y);
		
		UIInput xCoord = GameObject.Find("Coordinate_input_x").GetComponent<UIInput>();
		UIInput yCoord = GameObject.Find("Coordinate_input_y").GetComponent<UIInput>();
		xCoord.text = gameEngine.CurrentTownX().ToString();
		yCoord.text = gameEngine.CurrentTownY().ToString();
		
		RefreshArmyUnits();
		gameEngine.RequestTransition(false);
	}
	
	/// <summary>
	/// Armies always leave from the player's own town (CurrentOwnX/Y), not the town being viewed;
	/// AttackToCity and RobCity do the same.
	/// </summary>
	public void MoveHero(byte[,] heroIds, uint[] soldiers, int targetX, int targetY)
	{
		heroEngine.MoveHero(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY(), (ushort)targetX, (ushort)targetY, heroIds, soldiers);
	}
	
	public void MoveCameraToLocation(ushort x, ushort y, bool fetchData = false)
	{
		cameraGroundCenter.GetComponent<WorldCameraFocus>().CenterTo(x + 0.5f, y + 0.5f);
		
		GetComponent<WorldUIManager>().SetCorrectCoordinatesToGUI(x, y);
		if(fetchData)
		{
			GameEngine.Instance().CheckAndGetWorldTiles(new Vector2(x, y), false);
		}
	}
	
	public void AttackToCity(byte[,] heroIds, uint[] soldiers, int targetX, int targetY)
	{
		heroEngine.AttackTo(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY(), (ushort)targetX, (ushort)targetY, heroIds, soldiers);
	}
	
	public void RobCity(byte[,] heroIds, uint[] soldiers, int targetX, int targetY)
	{
		heroEngine.Rob(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY(), (ushort)targetX, (ushort)targetY, heroIds, soldiers);
	}
	
	void LateUpdate()
	{
		// Messages are handled only while GameEngine allows it and the queue holds at least one.
		if(gameEngine.CanProcessMessages() && serverConnector.WorlMessageCount() > 0)
		{
			HandleMessageQueue();
		}
	}
	
	void HandleMessageQueue()
	{
		
		
		ArrayList messages = serverConnector.WorldMessages();
		foreach(GameEngineMsgBase msg in messages)
		{
			HandleMessage(msg);
		}
		// A full garbage collection is forced after every batch.
		System.GC.Collect();
	}
	
	
	void HandleMessage(GameEngineMsgBase msg)
	{	
		switch(msg.messageId)
		{
		// Tile list reply; the cast relies on this message id.
		case 18468:
			Log("Handle message, world tiles get! error: " + msg.errorId);
			WorldTilesGetMessage wtGet = (WorldTilesGetMessage)msg;
			
			Log("WorldMapEngine::HandleMessage - Got tiles! length: " + wtGet.worldTiles.Length + ", time: " + wtGet.time);
			Log("WorldMapEngine::HandleMessage - Got tiles startX: " + wtGet.startX + ", y: "+ wtGet.startY);
			if(msg.errorId == 0)
			{
skipUpdate = true;
				
				// Tracks whether the tile at startX,startY was part of the reply.
				bool requestedTileReceived = false;
				bool playerIsHere = false;
				for(int n = 0; n < wtGet.worldTiles.Length; ++n)
				{
					if(wtGet.startX == wtGet.worldTiles[n].x && wtGet.startY == wtGet.worldTiles[n].y)
					{
						requestedTileReceived = true;
					}
					// The player's own town tile also updates GameEngine's town state.
					if(wtGet.worldTiles[n].x == gameEngine.CurrentOwnX() && wtGet.worldTiles[n].y == gameEngine.CurrentOwnY())
					{
						gameEngine.SetTownState((GameEngineLib.EnumTownStateIds)wtGet.worldTiles[n].state);
					}
					AddToCachedTowns(wtGet.worldTiles[n], wtGet.time);
					
				}	
				
				// A reply holding exactly one tile triggers an immediate town fetch.
				if(wtGet.worldTiles.Length == 1)
				{
					townEngine.GetNewCitiesImmediately();
				}

				
				// If the start tile was absent, an empty WorldTile with a null transform is cached
				// for it, so that position still gets an entry with this timestamp.
				if(!requestedTileReceived)
				{
					WorldTile tile;
					tile = new WorldTile();
					tile.x = wtGet.startX;
					tile.y = wtGet.startY;
					gameEngine.AddWorldTileToCache(tile, null, wtGet.time);
				}
skipUpdate = false;

			}
			
			break;
		case 18673: // ERROR RESPONSE MESSAGE
			Log("Handle message, Error message");
			ErrorMessageResp errorMsg = (ErrorMessageResp)msg;
			LogError("Received error [" + errorMsg.errorId + "]");
			break;
		default:
			Log("Received unknown message: " +msg.messageId);
			break;
		}
	}
	
	/// <summary>
	/// Creates an icon at the current coordinates for each army in the moving list that has none.
	/// Armies that report moving and not moving are placed the same way. Existing icons are only
	/// re-initialised.
	/// </summary>
	void RefreshArmyUnits()
	{
		Log("WorldMapEngine::RefreshArmyUnits, army count: " + heroEngine.ArmyList().Count);
		ArrayList movingArmies = heroEngine.MovingArmyListAll();
		foreach(ArmyDetails details in movingArmies)
		{
			if(details.tileObject == null)
			{
				if(details.IsArmyMoving())
				{					
					Log("WorldMapEngine - Army is moving. Army id: " + details.armyData.armyId);
					details.tileObject = Instantiate(armyIconPrefab, new Vector3(details.armyData.currentX, details.armyData.currentY, 0), Quaternion.Euler(new Vector3(0, 0, 0))) as Transform;
					details.tileObject.GetComponent<ArmyBehaviour>().Init(details);
				}
				else
				{
					Log("WorldMapEngine - Army is NOT moving. Army id: " + details.armyData.armyId);
					details.tileObject = Instantiate(armyIconPrefab, new Vector3(details.armyData.currentX, details.armyData.currentY, 0), Quaternion.Euler(new Vector3(0, 0, 0))) as Transform;
					details.tileObject.GetComponent<ArmyBehaviour>().Init(details);
				}
			}
			else
			{
				LogError("WorldMapEngine - Army prefab already instantiated: " + details.armyData.armyId);
				details.tileObject.GetComponent<ArmyBehaviour>().Init(details);
			}
		
		}
		
	}
	
	/// <summary>
	/// Handler for HeroEngine.addArmyToMap; subscribed in Awake and removed in OnDestroy.
	/// </summary>
	void RefreshArmyToMap(ArmyDetails details)
	{
		LogError("WorldMapEngine::RefreshHeroToMap, hero: " + details.armyName);
		if(details.tileObject == null)
		{
			details.tileObject = Instantiate(armyIconPrefab, new Vector3(details.armyData.currentX, details.armyData.currentY, 0), Quaternion.Euler(new Vector3(0, 0, 0))) as Transform;
			details.tileObject.GetComponent<ArmyBehaviour>().Init(details);
		}
		else
		{
			details.tileObject.GetComponent<ArmyBehaviour>().Init(details);
		}
	}
	
	void LoadCachedTowns() 
	{
	}


	/// <summary>
	/// tileSearchPosition is a shared field overwritten for each tile. Whether GameEngine already
	/// has the position decides both whether HandleTile searches the scene and whether the cache
	/// entry is added or updated.
	/// </summary>
	void AddToCachedTowns(WorldTile tile, uint timeStamp) 
	{			
			
				
		tileSearchPosition.x = tile.x;
		tileSearchPosition.y = tile.y;
		bool addedAlready = gameEngine.HasTileObject(tileSearchPosition);
		
		Transform tileTransform = HandleTile(tile, addedAlready);
		
		if(!addedAlready)
		{
			gameEngine.AddWorldTileToCache(tile, tileTransform, timeStamp);
		}
		else
		{
			gameEngine.UpdateWorldTileInCache(tile, tileTransform, timeStamp);
		}
	}

	Vector2 tileSearchPosition = Vector2.zero;
	/// <summary>
	/// Destroys the first town_x_y found in any tile group. DestroyImmediate makes it gone before
	/// any later lookup in the same frame.
	/// </summary>
	public void RemoveTownFromMap(ushort x, ushort y)
	{
		for(int n = 0; n < gameEngine.worldTilesPlaceholder.transform.childCount; ++n)
		{
			Transform town = gameEngine.worldTilesPlaceholder.transform.GetChild(n).FindChild("town_"+x+"_"+y);
			if(town != null)
			{	
				DestroyImmediate(town.gameObject);
				break;
			}
		}
	}
	
	Vector3 tileInstantiatePosition = Vector3.zero;
	/// <summary>
	/// With checkForExisting set, an existing town_x_y object is refreshed in place. Otherwise a
	/// new object is made from the prefab for tile.type: 1 townIconPrefab, 100 banditTownPrefab,
	/// 101 witchHutPrefab, 200 forgeCityPrefab. Any other type returns the existing transform
	/// untouched, or null when there was none.
	/// </summary>
	public Transform HandleTile(WorldTile tile, bool checkForExisting)
	{
		ushort x = tile.x;
		ushort y = tile.y;
		Transform thisTransform = null;
		Transform existingCity = null;
		if(checkForExisting)
		{
			for(int n = 0; n < gameEngine.worldTilesPlaceholder.transform.childCount; ++n)
			{
				existingCity = gameEngine.worldTilesPlaceholder.transform.GetChild(n).FindChild("town_"+x+"_"+y);
				if(existingCity != null)
				{
					break;
				}
			}
			
		}
		if(existingCity != null)
		{
			thisTransform = existingCity;
		}
		if(thisTransform != null)
		{
			if(tile.type == 1)
			{
				// The flags passed on are state == 1, state == 2 and whether the type is 200. A
				// type 1 tile with state 2 passes false, true, false.
				thisTransform.GetComponent<CityBehaviour>().Init(townEngine.GetOrCreateTownInfo(x, y, tile.reference, (tile.state == 1), (tile.state == 2), tile.allianceId, false, tile.townSize));
			}
			else if(tile.type == 100)
			{		
				CityBehaviour temp = thisTransform.GetComponent<CityBehaviour>();
				// Coordinates must be set before Init(null, ...), which builds its placeholder
				// TownInfo from them; tile.reference becomes the owner id.
				temp.locationX = x;
				temp.locationY = y;
				temp.Init(null, tile.reference);
				
			}
			else if(tile.type == 101)
			{
				CityBehaviour temp = thisTransform.GetComponent<CityBehaviour>();
				
				temp.locationX = x;
				temp.locationY = y;
				temp.Init(null, tile.reference);
				
			
			}
			else if(tile.type == 200)
			{					
				thisTransform.GetComponent<CityBehaviour>().Init(townEngine.GetOrCreateTownInfo(x, y, tile.reference, (tile.state == 1), (tile.state == 2), tile.allianceId, true, tile.townSize));
	
			
			}
			
		}
		else
		{
			
		
			tileInstantiatePosition.x = x;
			tileInstantiatePosition.y = y;
			tileInstantiatePosition.z = 0;
			
			if(tile.type == 1)
			{
	
				thisTransform = Instantiate(townIconPrefab, tileInstantiatePosition, Quaternion.Euler(Vector3.zero)) as Transform;
				thisTransform.GetComponent<CityBehaviour>().Init(townEngine.GetOrCreateTownInfo(x, y, tile.reference, (tile.state == 1), (tile.state == 2), tile.allianceId, false, tile.townSize));
	
			}
			else if(tile.type == 100)
			{		
				// bandit town
				thisTransform = Instantiate(banditTownPrefab, tileInstantiatePosition, Quaternion.Euler(Vector3.zero)) as Transform;
				CityBehaviour temp = thisTransform.GetComponent<CityBehaviour>();
				temp.locationX = x;
				temp.locationY = y;
				temp.Init(null, tile.reference);
			}
			else if(tile.type == 101)
			{
				
				thisTransform = Instantiate(witchHutPrefab, tileInstantiatePosition, Quaternion.Euler(Vector3.zero)) as Transform;
				CityBehaviour temp = thisTransform.GetComponent<CityBehaviour>();
				
				temp.locationX = x;
				temp.locationY = y;
				temp.Init(null, tile.reference);
			
			}
			else if(tile.type == 200)
			{	
				
				thisTransform = Instantiate(forgeCityPrefab, tileInstantiatePosition, Quaternion.Euler(Vector3.zero)) as Transform;
				thisTransform.GetComponent<CityBehaviour>().Init(townEngine.GetOrCreateTownInfo(x, y, tile.reference, (tile.state == 1), (tile.state == 2), tile.allianceId, true, tile.townSize));
			
			}
			if(thisTransform != null)
			{
				
				// HandleTile, RemoveTownFromMap and CityBehaviour's neighbour search all find
				// tiles by this name.
				thisTransform.name = "town_"+x+"_"+y;
				thisTransform.GetComponent<TileBehaviour>().locationX = x;
				thisTransform.GetComponent<TileBehaviour>().locationY = y;
			}

		}
		
		// When the player came to open a city dialog, the tile at the current town opens it. The
		// flag is cleared even if that tile type made no object, so this runs at most once.
		if(gameEngine.launchCityDialogUponStart)
		{
			if(tile.x == gameEngine.CurrentTownX() && tile.y == gameEngine.CurrentTownY())
			{
				gameEngine.launchCityDialogUponStart = false;
				if(thisTransform != null)
				{
					thisTransform.GetComponent<CityBehaviour>().LaunchCityDialog();
				}
			}
			
		}

		return thisTransform;
	}
}
