/*
 * Keeps the client-side registry of world towns and of the player's own towns, fed by server
 * replies. TownInfo entries live in worldCities. Entries still missing their names are queued in
 * newWorldCities, and Update sends them in batches of up to 50, nearest to the current town first.
 * Update also drains the world-town message queue into HandleMessages, which applies player town
 * lists, town data, names, resources and full town snapshots, and requeues town messages meant for
 * another town. Player towns get 1-based indices, and switching between them runs a fade
 * transition followed by a full town reload.
 */
using GameEngineLib;
using System.Collections;
using UnityEngine;

/// <summary>
/// Orders TownInfo objects by straight-line distance from GameEngine's current town: with the
/// current town at (10,10), a town at (13,14) is 5 away and sorts before one at (10,20), which is
/// 10 away. Both arguments are cast to TownInfo.
/// </summary>
public class CompareTownDistances : IComparer {
	
	public CompareTownDistances() {
		
	}
	
	int IComparer.Compare(System.Object a, System.Object b){
		
		TownInfo c = (TownInfo)(a);
		TownInfo d = (TownInfo)(b);
		float firstDistance = Vector2.Distance(new Vector2(c.townX, c.townY),new Vector2(GameEngine.Instance().CurrentTownX(), GameEngine.Instance().CurrentTownY()) );
		float secondDistance = Vector2.Distance(new Vector2(d.townX, d.townY),new Vector2(GameEngine.Instance().CurrentTownX(), GameEngine.Instance().CurrentTownY()) );
		
		return firstDistance.CompareTo(secondDistance);
	}
}


public class WorldTownEngine : GameBaseObject{
	
	/// <summary>
	/// Matched against messageId in HandleMessages; MSG_NO_ERROR is the errorId value treated as
	/// success.
	/// </summary>
	private const int MSG_TOWN_INFO_GET_RESP = 8209;
	private const int MSG_TOWN_INFO_SET_RESP = 8210;
	private const int MSG_TOWN_DATA_GET_RESP = 18450;
	private const int MSG_TOWN_RESOURCES_GET_RESP = 18452;
	private const int MSG_TOWN_ALL_GET_RESP = 18464;
	private const int MSG_PLAYER_TOWN_LIST_GET_RESP = 18486;
	private const int MSG_SPELL_CAST_RESPONSE = 18530;
	private const int MSG_NO_ERROR = 0;
	/// <summary>
	/// Owner ids from 1000 through 9999 inclusive count as NPC players, whose town and player names
	/// come from LanguageWrapper instead of a server request.
	/// </summary>
	private const uint FIRST_NPC_PLAYER = 1000;
	private const uint LAST_NPC_PLAYER = 9999;
	/// <summary>
	/// Compared with gameEngine.currentLevel to tell whether the town scene is loaded.
	/// </summary>
	private const int TOWN_SCENE_INDEX = 4;
	
	private CompareTownDistances compareTownDistances;
	
	// Cities in the world, player's and others
	private ArrayList worldCities;
	
	// Cities in the world that don't know their name and owner's name		
	private ArrayList newWorldCities = new ArrayList();
	
	// Cities that belong to player
	private ArrayList playerCities;
	
	// Currently selected player city
	private TownInfo currentPlayerCity;
	
	// Index number of currently selected city
	// - is updated when HandleMessages() recieves new info, possibly from ServerConnector.GetPlayerTownList()
	public byte currentPlayerCityIndex { get; private set; }
	
	// Reference to player's current city data
	public TownDetails currentTownData;
	
	// Reference to ServerConnector attached to this GameObject
	private ServerConnector serverConnector;
	
	// Reference to GameEngine attached to this GameObject
	private GameEngine gameEngine;
	
	/// <summary>
	/// Raised whenever towns are queued for names; Update consumes it once per frame, so many
	/// additions in one frame lead to a single batch request.
	/// </summary>
	private bool getTownNames;
	
	public delegate void TownNameUpdateEvent(TownInfo info);
	public event TownNameUpdateEvent TownNameUpdated;
	
	public delegate void TownDestroyed();
	public event TownDestroyed townDestroyed;
	
	/// <summary>
	/// Set by SwitchCurrentTown; a full town snapshot for the current player town is applied only
	/// while this is true, and applying it clears the flag.
	/// </summary>
	private bool askedForTownData = false;
	
	
	public delegate void CurrentTownChanged();
	public event CurrentTownChanged currentTownChanged;
	
	// Awake is called when the script instance is being loaded.
	private void Awake(){
		
		compareTownDistances = new CompareTownDistances();
		currentTownData = new TownDetails();
        currentPlayerCityIndex = 0;
		
		serverConnector = gameObject.GetComponent<ServerConnector>();
		gameEngine = gameObject.GetComponent<GameEngine>();
		
		worldCities = new ArrayList();
		playerCities = new ArrayList();
	}
	
	public int NewCitiesCount () {
		return newWorldCities.Count;
	}
	
	// Update is called once per frame
	private void Update () {
		if(gameEngine.CanProcessMessages() && serverConnector.WorldTownMessageCount() > 0) {
			
			HandleMessages();
		}
		
		// Checked after message handling, so towns queued while parsing replies are requested in
		// the same frame.
		if(getTownNames) {
			GetNewCitiesInfo();
			getTownNames = false;
		} 
	}
	
	/* ------------------
		World cities 
	---------------------*/
	
	public TownInfo GetCurrentTown ()
	{
		// Returns an empty TownInfo instead of null when the current town is not registered, so
		// callers can read fields without a null check.
		TownInfo currentTown = GetTownInfo(gameEngine.CurrentTownX(), gameEngine.CurrentTownY());
		
		if(currentTown == null) {
			Log("WorldTownEngine::GetCurrentTown - Current town not found!");
			currentTown = new TownInfo();
		}
		
		return currentTown;
	}

    public TownInfo GetPlayercapitalTown()
    {
        TownInfo currentTown = GetTownInfo(gameEngine.PlayerDetails().capitalX, gameEngine.PlayerDetails().capitalY);

        if (currentTown == null)
        {
            Log("WorldTownEngine::GetCurrentTown - Current town not found!");
            currentTown = new TownInfo();
        }

        return currentTown;
    }
		
	public TownInfo GetPlayerOwnedCurrentTown() //DO NOT USE IN NEW CODE
	{
		// Tries the selected player city first, then the town at the current own coordinates, and
		// falls back to an empty TownInfo.
		TownInfo currentTown = GetPlayerCurrentTown();
		if (currentTown == null) {
			currentTown = GetTownInfo(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
		}
		if(currentTown == null) {
			Log("WorldTownEngine::GetPlayerOwnedCurrentTown - Current town not found!");
			currentTown = new TownInfo();
		}
		
		return currentTown;
	}
	
	// Returns data by the specified coordinates
	// - Returns null if not found
	public TownInfo GetTownInfo (ushort x, ushort y)
	{
		Log ("WorldTownEngine::GetTownInfo - [" + x + "," + y + "]");
		Log ("WorldTownEngine::GetTownInfo - town count is  " + worldCities.Count  );
		
		TownInfo townInfo = null;
		
		// Linear scan that returns the first entry at the given coordinates.
		foreach(TownInfo thisInfo in worldCities) {
			if( thisInfo.townX == x && thisInfo.townY == y ) {
				townInfo = thisInfo;
				break;
			}
		}
		
		Log ("WorldTownEngine::GetTownInfo - Found town " + townInfo );
		
		return townInfo;
	}
	
	public void GetNewCitiesImmediately() {
		GetNewCitiesInfo(true);
	}
	
	// if tile is not found it will be created, otherwise its info will be updated and returned
	public TownInfo GetOrCreateTownInfo (ushort x, ushort y, uint ownerId, bool isProtected, bool isUnderAttack, ushort coalitionId, bool isCampaign, byte townSize = 0)
	{
		// A new entry is added to the world list and queued for names. An existing entry gets
		// ownership and flags overwritten, but a non-zero stored size is kept, and the passed size
		// fills it only while it is 0.
		TownInfo townInfo = GetTownInfo(x, y);
		int territoryCount = 0;
		
		
		if (townInfo == null) {
			
			
            townInfo = new TownInfo();
			townInfo.coalitionId = coalitionId;
			townInfo.townX = x;
			townInfo.townY = y;
			townInfo.isProtected = isProtected;
			townInfo.isUnderAttack = isUnderAttack;
			townInfo.ownerPlayerId = ownerId;
			townInfo.townSize = townSize;
			
			townInfo.isCampaignTown = isCampaign;
			
			worldCities.Add (townInfo);	
			
			// Ask server for town info and name ASAP
			newWorldCities.Add (townInfo);
			getTownNames = true;
			
		} else {
			townInfo.ownerPlayerId = ownerId;						
			townInfo.coalitionId = coalitionId;
			townInfo.isProtected = isProtected;
			townInfo.isUnderAttack = isUnderAttack;
			townInfo.isCampaignTown = isCampaign;
			if(townInfo.townSize == 0)
				townInfo.townSize = townSize;
		}
		
		return townInfo;
	}
	
	/// <summary>
	/// An existing entry is returned unchanged, including its owner id; only a missing entry is
	/// created and queued for names.
	/// </summary>
	public TownInfo GetOrFetchTownInfo (ushort x, ushort y, uint ownerId) {
		TownInfo townInfo = GetTownInfo(x, y);
		
		if (townInfo == null) {
			townInfo = new TownInfo();
			townInfo.townX = x;
			townInfo.townY = y;
			townInfo.ownerPlayerId = ownerId;
			
			worldCities.Add (townInfo);	
			
			// Ask server for town info and name ASAP
			newWorldCities.Add (townInfo);
			getTownNames = true;
		} 
		
		return townInfo;
	}
	
	/// <summary>
	/// Re-queues the entry with no duplicate check; ParseTownInfo removes one queued copy per
	/// reply.
	/// </summary>
	public void RefreshTownInfo (TownInfo existingInfo) {
		if (existingInfo != null) {
			LogError("RefreshTownInfo at " + existingInfo.townX + ", " + existingInfo.townY);
			newWorldCities.Add (existingInfo);
			getTownNames = true;
		}
	}
	
	/// <summary>
	/// Unlike the queued paths, this asks for town data directly; the reply is handled under
	/// MSG_TOWN_DATA_GET_RESP, which may request names next.
	/// </summary>
	public TownInfo CreateAndAddNewTownInfo (ushort x, ushort y)
	{
		TownInfo townInfo = GetTownInfo(x, y);
		
		if (townInfo == null) {
			townInfo = new TownInfo();
			townInfo.townX = x;
			townInfo.townY = y;
			
			worldCities.Add (townInfo);
			Log ("WorldTownEngine::CreateAndAddNewTownInfo, x: " + x + ", y: " + y );
			
			// Ask server for town info and name ASAP
			serverConnector.GetTownData(x, y);
		}
		
		return townInfo;
	}

	/// <summary>
	/// The isMissionTarget mark keeps the entry in worldCities when a town data reply reports an
	/// error.
	/// </summary>
	public void CreateMissionTarget (ushort x, ushort y, string owner, string name) {
		TownInfo townInfo = GetTownInfo(x, y);

		if (townInfo == null) {
			townInfo = new TownInfo();
			townInfo.townX = x;
			townInfo.townY = y;
			
			townInfo.owner_name = owner;
			townInfo.name = name;
			
			townInfo.isMissionTarget = true;
			
			worldCities.Add (townInfo);			
		}else{
			
			townInfo.townX = x;
			townInfo.townY = y;
			
			townInfo.owner_name = owner;
			townInfo.name = name;
			
			townInfo.isMissionTarget = true;
			
		}
	}

	public void RemoveMissionTarget (ushort x, ushort y) {
	}
	
	/// <summary>
	/// Sending a batch does not dequeue anything; entries leave the queue only in ParseTownInfo,
	/// which calls this again for the next batch. With 120 queued, the 50 nearest go first and the
	/// list is re-sorted each time.
	/// </summary>
	public void GetNewCitiesInfo(bool frontOfLine = false){
		Log ("WorldTownEngine::GetNewCitiesInfo, count is " + newWorldCities.Count);
		
		if(newWorldCities.Count > 0) {
			// sort getCities list by distance from current location
			// (getting name for closer tiles first)
			newWorldCities.Sort(compareTownDistances);
			
			// Allocate array
			int citiesCount = newWorldCities.Count > 50 ? 50 : newWorldCities.Count;
			TownInfoJSONMessage.TownInfoRequest[] array = new TownInfoJSONMessage.TownInfoRequest[citiesCount];
			
			// Copy data for request
			for(int i = 0; i < citiesCount; i++)
			{
				TownInfo thisInfo = (TownInfo)(newWorldCities[i]);
				
				array[i] = new TownInfoJSONMessage.TownInfoRequest();
				array[i].ownerId = thisInfo.ownerPlayerId;
				array[i].townX = thisInfo.townX;
				array[i].townY = thisInfo.townY;
			}
			
			serverConnector.GetTownInfos(array, frontOfLine);
		}
	}
	
	public bool IsFriendlyTown(ushort x, ushort y)
	{
		bool isFriendly = false;
		TownInfo thisTown = GetTownInfo(x, y);
		
		if(thisTown != null) {
			// True only for registered towns owned by the player; unknown coordinates give false.
			isFriendly = (thisTown.ownerPlayerId == gameEngine.PlayerId());
		}
		
		Log ("WorldTownEngine::IsFriendlyTown - returning " + isFriendly);
		return isFriendly;
	}
	
	public void GetPlayerTownsFromServer()
	{
		Log ("WorldTownEngine::GetPlayerTownsFromServer");
		serverConnector.GetPlayerTownList();
	}
	
	/// <summary>
	/// Drops each player town from the world list, the cache and the map, re-requests its tile,
	/// then clears playerCities and asks for a fresh list. Indices are reassigned as ParseTownInfo
	/// calls AddPlayerCity.
	/// </summary>
	public void RefreshPlayerTowns(){
		
		LogError ("WorldTownEngine::RefreshPlayerTowns");
		
		WorldMapEngine worldMapEngine = WorldMapEngine.Instance();
		foreach(TownInfo thisInfo in playerCities) {
			worldCities.Remove(thisInfo);
			gameEngine.RemoveFromCache(thisInfo.townX, thisInfo.townY);

			if(worldMapEngine != null) {
				worldMapEngine.RemoveTownFromMap(thisInfo.townX, thisInfo.townY);
			}
			
			serverConnector.GetSingleWorldTiles(thisInfo.townX, thisInfo.townY);
		}
		
		playerCities.Clear();
		
		serverConnector.GetPlayerTownList();
	}
	
	// Messages for which this object is responsible for
	private void HandleMessages(){
		
		ArrayList messages = serverConnector.WorldTownMessages();
		if(messages.Count > 0) {
			foreach(GameEngineMsgBase tMessage in messages) {
				switch(tMessage.messageId) {
				case MSG_PLAYER_TOWN_LIST_GET_RESP:
				{
						Log ("WorldTownEngine::HandleMessages - *MSG* Player town list get message received");
						
						PlayerTownListGetMessage message = (PlayerTownListGetMessage) tMessage;
						ParsePlayerTownList(message);
						
						break;
					}
				case MSG_TOWN_DATA_GET_RESP:
					{
						Log ( "WorldTownEngine::HandleMessages - *MSG* Handle Message, Town data get response! error: " + tMessage.errorId );
						
						TownDataGetMessage message = (TownDataGetMessage) tMessage;
						
						// An unknown town gets an entry first, so the error branch below always
						// has one to remove.
						TownInfo info = GetTownInfo( message.townX, message.townY );
						
						if(info == null) {
							info = new TownInfo();
							info.townX = message.townX;
							info.townY = message.townY;
							
							worldCities.Add(info);				
						}
						
						if(tMessage.errorId == MSG_NO_ERROR)
						{				
							info.ownerPlayerId = message.ownerPlayer;
							
							if(message.ownerPlayer <= LAST_NPC_PLAYER && message.ownerPlayer >= FIRST_NPC_PLAYER) {
								Log ("WorldTownEngine::HandleMessages - town is npc town, set names");
								info.name = GetNPCTownName(message.ownerPlayer);
								info.owner_name = GetNPCPlayerName(message.ownerPlayer);
							}else {
								Log("WorldTownEngine::HandleMessages - town is not npc, get info from server, owner uid: " + info.ownerPlayerId);
								// Non-NPC towns need their names from the server; the reply
								// arrives as MSG_TOWN_INFO_GET_RESP and goes to ParseTownInfo.
								serverConnector.GetTownInfo(info.townX, info.townY, info.ownerPlayerId);
							}
						}
						else {
							if (tMessage.errorId != MSG_NO_ERROR && townDestroyed != null) {
								townDestroyed();
							}
							// Mission targets stay registered even when the server reports an
							// error for their coordinates.
							if(!info.isMissionTarget){
								gameEngine.RemoveFromCache(message.townX, message.townY);
								worldCities.Remove(info);
							}
							
						}
						
						break;
					}
				case MSG_TOWN_INFO_GET_RESP: {
						
						Log("WorldTownEngine::HandleMessages - *MSG* Handle message, Town name");
						
						TownInfoJSONMessage message = (TownInfoJSONMessage) tMessage;
						
						ParseTownInfo(message);
						
						break;
					}
				case MSG_TOWN_INFO_SET_RESP: {
					
					Log ("WorldTownEngine::HandleMessages - *MSG* Handle message, Town name set");
					
					// Re-fetches the current own town's info so the new name is picked up;
					// missions are refreshed only on success.
					serverConnector.GetTownInfo(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY(), gameEngine.PlayerId());
					
					if(tMessage.errorId == MSG_NO_ERROR){
						gameEngine.GetComponent<MissionEngine>().RefreshMissionsNow();
					}
					
					break;
				}
				case MSG_SPELL_CAST_RESPONSE: {
					if (tMessage.errorId == MSG_NO_ERROR){
						// On success, deducts from the player's mana a cost read from the shared
						// spell attribute table.
						gameEngine.PlayerDetails().mana -= new SharedConstantsSpellAttributes().SpellAttributes[1,1];
					}
						break;
				}
				case MSG_TOWN_RESOURCES_GET_RESP: {
					Log( "*MSG* Handle Message, Town resources get response! error: " + tMessage.errorId );
					TownResourcesGetMessage message = (TownResourcesGetMessage) tMessage;
					// Resources are applied only in the town scene and only for the town being
					// shown; any other resources reply is put back on the town queue.
					if(gameEngine.currentLevel == TOWN_SCENE_INDEX && currentTownData != null && 
						message.townX == currentTownData.townX && message.townY == currentTownData.townY) {
						currentTownData.ParseResourceData(message);
					} else {
						serverConnector.AddMessageTownQueue(tMessage);
					}
					break;
				}

				case MSG_TOWN_ALL_GET_RESP: {
					
					TownAllGetMessage message = (TownAllGetMessage) tMessage;
					
					LogError( "*MSG* Handle Message, MSG_TOWN_ALL_GET_RESP! error: " + tMessage.errorId + ", x: " + message.townX + ", y: " + message.townY );
					// The snapshot is applied only if it was requested and matches the player's
					// current town. Buildings are cleared before parsing so old ones do not
					// remain. Town state and the marketplace-based caravan limit are set next, and
					// the change event comes last.
					if(askedForTownData && currentTownData != null && message.townX == GetPlayerCurrentTown().townX && message.townY == GetPlayerCurrentTown().townY) {
						askedForTownData = false;
						currentTownData.ClearCurrentBuildings();
						currentTownData.ParseTownData(message.TownData);
						currentTownData.ParseResourceData(message.TownResources);
						currentTownData.ParseTownBuildingsData(message.TownBuildings);

						gameEngine.SetTownState((EnumTownStateIds)currentTownData.townState);

						// The marketplace level becomes TradeEngine's maximum caravan count.
						gameEngine.TradeEngine().SetMaxCaravans((ushort)currentTownData.BuildingLevelByType((ushort)EnumBuildingTypeIds.enumBldMarketplace));

						if(currentTownChanged != null) {
							currentTownChanged();
						}
					} else {
						serverConnector.AddMessageTownQueue(tMessage);
					}
					break;
				}

				default:
						LogWarning("WorldTownEngine::HandleMessage - *MSG* Unknown Hero message received");
						break;
				}
			}
		}
	}
	
	private string GetNPCTownName (uint playerId) {
		return LanguageWrapper.GetNPCTownName(playerId);
	}
	
	private string GetNPCPlayerName(uint playerId) {
		return LanguageWrapper.GetNPCPlayerName(playerId);
	}
	
	
	private void ParsePlayerTownList(PlayerTownListGetMessage message){
		
		LogError ("WorldTownEngine::ParsePlayerTownList - Got " + message.townCount + " towns");
		
		// Creates placeholder entries for all listed towns, then asks for their infos with the
		// player id. Each reply reaches ParseTownInfo, which registers owned towns through
		// AddPlayerCity.
		Vector2[] loadList = new Vector2[message.towns.Length];
		
		for(int i = 0; i < message.townCount; i++){
			ushort x = message.towns[i].townX;
			ushort y = message.towns[i].townY;
			loadList[i] = new Vector2(x, y);
			
			TownInfo info = GetTownInfo(x, y);
			
			//create info object if not yet done, oneplayer may not have loaded the full world map yet, do this after getting the trade items
			if(info == null) {
				info = new TownInfo();
				info.townX = x;
				info.townY = y;
				worldCities.Add (info);
			}
		}
		serverConnector.GetTownInfos(loadList, gameEngine.PlayerId());
	}
	
	private void ParseTownInfo(TownInfoJSONMessage message){
		
		Log("WorldTownEngine::ParseTownInfo - Got info for [" + message.name + "] town, error ID is "+ message.errorId);
		
		// For each town in the reply: the entry is created if missing, its names and owner are
		// filled in, it is registered as a player city if owned, UpdateEvent fires, one queued
		// copy is dropped, and TownNameUpdated is raised.
		foreach(TownInfoJSONMessage.TownInfo newtownInfo in message.townList) {
			TownInfo info = GetTownInfo(newtownInfo.townX, newtownInfo.townY);
			
			//create info object if not yet done, oneplayer may not have loaded the full world map yet, do this after getting the trade items
			if(info == null) {
				info = new TownInfo();
				info.townX = newtownInfo.townX;
				info.townY = newtownInfo.townY;
				worldCities.Add (info);
			}
			
			info.name = newtownInfo.name;
			info.owner_name = newtownInfo.ownerName;
			info.ownerPlayerId = newtownInfo.ownerPlayerId;
			
			if( info.ownerPlayerId == gameEngine.PlayerId()) {
				Log("WorldTownEngine::ParseTownInfo - add player town, x: " + info.townX + ", y: " + info.townY);
				AddPlayerCity(info);
			}
			
			info.UpdateEvent();
			
			// Find newWorldCities member that matches message location
			for(int i = 0; i < newWorldCities.Count; i++) {
				TownInfo thisInfo = (TownInfo)(newWorldCities[i]);
				
				if( thisInfo.townX == newtownInfo.townX && thisInfo.townY == newtownInfo.townY )
				{
					newWorldCities.RemoveAt(i);
					break;
				}
			}
			
			if(TownNameUpdated != null) {
				TownNameUpdated(info);
			}
		}
		// Sends the next batch of still-unnamed towns, so the queue drains one reply at a time.
		GetNewCitiesInfo();
	}
	
	
	/*
	 * Own cities / Player cities
	 *  
	 * */
	public ArrayList PlayerCities()
	{
		return playerCities;
	}
	
	/// <summary>
	/// Unlike IsOwnTown, this also requires the stored owner id to match.
	/// </summary>
	public bool IsPlayersTown(ushort x, ushort y, uint owner)
	{
		bool playersTown = false;
		
		foreach(TownInfo thisTown in playerCities) {
			if(thisTown.townX == x && thisTown.townY == y && thisTown.ownerPlayerId == owner) {
				playersTown = true;
				break;
			}
		}
		
		return playersTown;
	}
	
	
	/// <summary>
	/// In the town scene the town reloads at once with askedForTownData set. Elsewhere the reload
	/// waits for the fade-out, and the handler unsubscribes itself.
	/// </summary>
	public void SwitchCurrentTown (TownInfo toTown)
	{
        if (toTown == null)
            return;

        if (IsPlayersTown(toTown.townX, toTown.townY, toTown.ownerPlayerId))
        {
            currentPlayerCity = toTown;
            currentPlayerCityIndex = toTown.playerCityIndex;

            if (gameEngine.currentLevel == TOWN_SCENE_INDEX)
            {
                askedForTownData = true;
                HandlefadeOutCompletedEvent();
            }
            else
            {
                gameEngine.currentTransitionChanger.fadeOutCompletedEvent += new SimplePanelAlphaFader.FadeOutCompleted(HandlefadeOutCompletedEvent);
                gameEngine.RequestTransition(true);
            }
        }
        else
        {
            Debug.LogError("Trying to switch current town which is not player's own town! x: " + toTown.townX + ", y: " + toTown.townY);
        }
	}
	
	private void HandlefadeOutCompletedEvent () {
		
		// Only at level 3 does this set the current town coordinates and request capital details
		// before the town reload requests below.
		if(gameEngine.currentLevel == 3)
		{
			// set current town
			gameEngine.SetCurrentTownCoordinates(currentPlayerCity.townX, currentPlayerCity.townY);
			gameEngine.GetCapitalDetails();
		}
		
		// A new delegate instance removes the earlier one because C# delegates compare by target
		// and method; when the handler was called directly, nothing is subscribed and the removal
		// does nothing.
		gameEngine.currentTransitionChanger.fadeOutCompletedEvent -= new SimplePanelAlphaFader.FadeOutCompleted(HandlefadeOutCompletedEvent);
		
		serverConnector.GetTownAll(currentPlayerCity.townX, currentPlayerCity.townY, false);
		gameEngine.GetTownData(currentPlayerCity.townX, currentPlayerCity.townY);
		gameEngine.GetComponent<HeroEngine>().CurrentCityChanged();
	}
	
	public void SwitchCurrentTown(byte index)
	{
		
		// Find player city by index
		TownInfo DestinationTown = null;
		
		// An index with no matching city leaves the current town unchanged.
		foreach(TownInfo thisTown in playerCities)
		{
			if( thisTown.playerCityIndex == index)
			{
				DestinationTown = thisTown;
				break;
			}
		}
		
		if(DestinationTown != null)
		{			
			SwitchCurrentTown(DestinationTown);
		}
	}
	
	public void SetCurrentTown(TownDetails newTown) {
		
		TownInfo foundTown = GetPlayerTown(newTown.townX, newTown.townY);
		
		if(foundTown != null)
		{
			// Listeners are notified only when the coordinates actually change; a matching town is
			// still adopted as current, and its data replaces currentTownData.
			bool townChange = (foundTown.townX != currentPlayerCity.townX || foundTown.townY != currentPlayerCity.townY);			
			currentPlayerCity = foundTown;
			currentPlayerCityIndex = foundTown.playerCityIndex;
			currentTownData = newTown;
			
			if(currentTownChanged != null && townChange)
			{
				currentTownChanged();
			}
		}
		else {
			// A town not in playerCities still becomes currentTownData when the player owns it,
			// without notifying listeners.
			if(newTown.owner_player == gameEngine.PlayerId())
				currentTownData = newTown;
		}
	}
	
	public void AddPlayerCity(TownInfo info) {
		
		bool alreadyExistst = false;
		
		foreach(TownInfo existingInfo in playerCities) {
			if (existingInfo.townX == info.townX && existingInfo.townY == info.townY) {
				alreadyExistst = true;
				break;
			}
		}
		
		if(!alreadyExistst) {
			// Indices are 1-based in order of addition, so three towns get 1, 2 and 3. The first
			// town added becomes current, and a second entry at the same coordinates is ignored.
			info.playerCityIndex = (byte)(playerCities.Count + 1);
			playerCities.Add(info);	
			
			if(playerCities.Count == 1) {
				currentPlayerCity = info;
				currentPlayerCityIndex = info.playerCityIndex;
			}
		}
	}
	
	public TownInfo GetPlayerTown(ushort currentX, ushort currentY) {

        TownInfo playerCity = null;
		
		foreach(TownInfo thisTown in playerCities)
		{
			if(thisTown.townX == currentX && thisTown.townY == currentY)
			{
                playerCity = thisTown;
				break;
			}
		}
		
		return playerCity;
	}
		
	public TownInfo GetPlayerCurrentTown ()
	{
		TownInfo tTown = currentPlayerCity;
		
		// Resyncs the cached city whenever its index differs from currentPlayerCityIndex; if no
		// city has that index, the previous value is kept and returned.
		if(currentPlayerCity == null ||
			(currentPlayerCity != null && currentPlayerCity.playerCityIndex != currentPlayerCityIndex)) {
			foreach(TownInfo thisTown in playerCities) {
				if(thisTown.playerCityIndex == currentPlayerCityIndex) {
					tTown = thisTown;
					break;
				}
			}
			
			currentPlayerCity = tTown;
		}
		
		return tTown;
	}
	
	public TownInfo GetNextPlayerTownInfo(TownInfo currentTown) {
		
		TownInfo temp = currentTown;
		
		// Wraps forward: with 3 towns, index 3 goes to 1. If no city has the new index, the input
		// town is returned.
		int newIndex = currentTown.playerCityIndex + 1;
		if(newIndex > playerCities.Count)
			newIndex = 1;
		
		foreach(TownInfo thisTown in playerCities)
		{
			if( thisTown.playerCityIndex == newIndex)
			{
				temp = thisTown;
				break;
			}
		}
		return temp;
	}
	
	public TownInfo GetPreviousPlayerTownInfo(TownInfo currentTown) {
		TownInfo temp = currentTown;
		
		// Wraps backward: index 1 goes to the last index, which equals the city count.
		int newIndex = currentTown.playerCityIndex - 1;
		if(newIndex < 1)
			newIndex = playerCities.Count;
		
		foreach(TownInfo thisTown in playerCities)
		{
			if( thisTown.playerCityIndex == newIndex)
			{
				temp = thisTown;
				break;
			}
		}
		return temp;
	}
	
	public bool IsOwnTown(ushort x, ushort y)
	{
		bool isOwnTown = false;
		
		foreach(TownInfo thisTown in playerCities)
		{
			if(thisTown.townX == x && thisTown.townY == y)
			{
				isOwnTown = true;
				break;
			}
		}
		
		return isOwnTown;
	}
	
	/// <summary>
	/// Passes its argument to HighestBuildingLevelByType and returns 0 while no town data is
	/// loaded.
	/// </summary>
	public ushort GetBuildingLevelByType (ushort level) {
		
		if(currentTownData == null)
			return 0;
		
		return (ushort)currentTownData.HighestBuildingLevelByType(level);
	}
	
	public ushort GetBuildingCountlByType (ushort level) {
		
		if(currentTownData == null)
			return 0;
		
		return (ushort)currentTownData.BuildingCountByType(level);
	}
}
