/*
 * GameEngine
 * 
 * Central class to all action going on in the game
 */
 
using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GameEngineLib;
using static GameMessages.Messages;
using GMessageIdList = GameMessages.Messages;
using System.Diagnostics;
using Debug = UnityEngine.Debug;


public class GameEngine: MonoBehaviour
{
	private const int maxRankCount = 50;
	private const int maxInboxCount = 20;
	private const ushort maxHeadersCount = 50;
	private bool isReleaseBuild = true;
	
	// Login information
	public String tempName	= string.Empty;
	public String serverName 	= "localhost";
	[SerializeField] private int serverPort 	= 3000;
	public String username	= string.Empty;
	public String password	= string.Empty;
	public bool newUser		= true;
	private bool isAlphaRelease = false;
	public GameObject joystickPrefab;
	public GameObject joystickInstance;
	
	public bool needaNewVersion = false;
	
	// Versioning
	public string versionShortNumber = string.Empty;
	public string versionNumber		 = string.Empty;
	public string serverVersion		= string.Empty;
	public bool	hasMinimumVersion	= true;
	public string systemErrorMessage = string.Empty;
	public string emailAddr = string.Empty;
	
	public static string serverIp = string.Empty;
	
	private bool useSFS = false;
	
	// Versioning
	public TextAsset versionFile;
	
	// currently targetted town
	private ushort currentTownX = 65535;
	private ushort currentTownY = 65535;
	
	// Data receive dialog related
	public int incomingData;
	public int outgoingData;
	public static bool levelInfoBoxesDummied = false;
	public static bool isCreatureZoomedIn = false;
	
	
	// Dummy object to the scene
	public GameObject townCacheParent;
	
	// Because SFServer enemy army ids don't have unique id
	private ushort enemyArmyIdCounter = 0;
	
	// Check if the name should have some adder to it
	private int playernameAdder = 0;
	
	private static bool engineCreated = false;
	
	bool isMobileOnly = false;
	
	/// <summary>
	/// Log level control
	/// </summary>
	public LogLevel logLevel;
	
	public static bool hasClickedMap;
	
	// Inbox messages
	public static string dummyMsgId = "dummyMsg";
	
	public static int lootRankLimit = maxRankCount;
	
	/// <summary>
	/// Coalition messages list
	/// </summary>
	private List<InboxMessageData> coalitionInboxList = new List<InboxMessageData>();
	
	// Incoming attack list
	private ArrayList incomingAttackList = new ArrayList();
	private ServerConnector ownServer	= null;
	
	public GameTime gameTime;
	
	/// <summary>
	/// Items fetched from the inventory
	/// </summary>
	private List<InboxMessageData> inboxList;
	List<InboxMessageData> uncachedMessagesList = new List<InboxMessageData>();
	
	//if there is error in login, display error
	public bool playerLoggedIn		= false;
	private string _serverConnectionStatus = string.Empty;

	//Player data saver
	private PlayerData playerData;
	
	//keeps track of needed buildings for various reasons
	BuildingDependencies neededBuildingsList;
	
	//all building products
	public BuildingProducts buildingProducts;
	
	MissionEngine missionEngine;
	TradeEngine tradeEngine;
	CampaignEngine campEngine;
	CoalitionEngine coalitionEngine;
	WorldTownEngine worldTownEngine;
	AudioManager audioManager;
	
	public List<string> downloadedInboxMessages = new List<string>();
	
    // Keep fetched tiles within this array
	public ArrayCacheWrapper fetchedWorldMapTiles;
	public GameObject worldTilesPlaceholder;
	
	private ArrayList _worldMap3DPanel;
	
	// Time of the latest successful login attempt
	private float regTimeStamp;
    
	// Event handling
	public delegate void BuildingInfoStatusChanged();
	public event BuildingInfoStatusChanged buildingInfoStatusChangedEvent;
	
	// World map load event
	public delegate void WorldMapLoadEvent();
	public event WorldMapLoadEvent worldMapLoadedEvent;
	
	// Town view load event
	public delegate void TownViewLoadEvent();
	public event TownViewLoadEvent townViewLoadedEvent;
	
	// Player Rank message event
	public delegate void PlayerRankMessageReceived(PlayerRanksJSONMessage message);
	public event PlayerRankMessageReceived playerRankMessageEvent;
	
	// Messages list
	public delegate void MessageHeaderReceived(InboxMessageData[] data);
	public event MessageHeaderReceived messageHeaderReceived;
	public delegate void InboxContentsReceived(InboxMessageData[] data);
	public event InboxContentsReceived messageDataReceived;
	
	/// <summary>
	/// Event that is fired when message is removed
	/// </summary>
	public delegate void MessageRemoved(string id);
	public event MessageRemoved messageRemoved;
	
	// A new inbox message received
	public delegate void InboxMessageReceived();
	public event InboxMessageReceived newInboxMessageEvent;
	
	// Inbox message report id changed
	public delegate void InboxMessageReportIdChanged(string old_id, string new_id);
	public event InboxMessageReportIdChanged inboxMessageReportIdChangedEvent;
	
	// Mark message read
	public delegate void MarkReadEvent();
	public event MarkReadEvent markReadEvent;
	
	/// <summary>
	/// Event raised when scout report is received, used to show town data notifier only
	/// </summary>
	public delegate void NewScoutReportReceived(InboxMessageData data);
	public event NewScoutReportReceived scoutReportReceived;
	
	/// <summary>
	/// Event is raised when new coalition messages received
	/// </summary>
	public delegate void CoalitionMessagesReceived(InboxMessageData[] data);
	public event CoalitionMessagesReceived coalitionMessagesReceivedEvent;
	
	// Error event
	public delegate void ErrorEvent(string message);
	public event ErrorEvent errorOccured;
	
	// Warcaster control event
	public delegate void WarcasterControlModeChanged();
	public event WarcasterControlModeChanged warcasterControlModeChangedEvent;
	
	// Castle location on map changed
	public delegate void CurrentTownChanged();
	public event CurrentTownChanged currentTownChangedEvent;
	
	// Admin message received
	public delegate void AdminMessageReceived(InboxMessageData data);
	public event AdminMessageReceived adminMessageReceivedEvent;
	
	// Message read
	public delegate void MessageSetToRead(InboxMessageData data);
	public event MessageSetToRead messageSetToReadEvent;
	
	public delegate void CurrentTownOwnerChanged(string message);
	public event CurrentTownOwnerChanged currentTownOwnerChangedEvent;
	
	// player card infos received
	public delegate void PlayerCardInfoReceived(PlayerInfosGetJSONMessage message);
	public event PlayerCardInfoReceived playerCardInfoReceived;
	
	// Other player data received
	public delegate void OtherPlayerDataReceived(PlayerOthersDataGetMessage message);
	public event	OtherPlayerDataReceived otherPlayerDataReceivedEvent;
	
	// Town name received
	public delegate void TownNameReceived(TownInfoJSONMessage message);
	public event	TownNameReceived townNameReceivedEvent;
	
	// Go to map requested
	public delegate void GoToMapRequested();
	public event GoToMapRequested goToMapRequestedEvent;
	
	// Soft notification requested
	public delegate void SoftNotificationRequested(string message);
	public event SoftNotificationRequested softNotificationRequestedEvent;
	
	// Coalition names received
	public delegate void CoalitionNamesReceived(CoalitionNamesGetJSONMessage.CoalitionInfo[] infos);
	public event CoalitionNamesReceived coalitionNamesReceivedEvent;
	
	// Coalition info received
	public delegate void CoalitionInfoReceived(CoalitionInfosGetJSONMessage infos);
	public event CoalitionInfoReceived coalitionInfoReceivedEvent;
	
	// Coalition members received
	public delegate void CoalitionMembersReceived(CoalitionMemberListGetMessage infos);
	public event CoalitionMembersReceived coalitionMembersReceivedEvent;
	
	// Coalition data received
	public delegate void CoalitionDataReceived(CoalitionDataGetMessage infos);
	public event CoalitionDataReceived coalitionDataReceivedEvent;
	
	// coalition creation response
	public delegate void CoalitionCreationReceived(ushort errorId);
	public event CoalitionCreationReceived coalitionCreationReceivedEvent;
	
	// coalition response
	public delegate void CoalitionSetResponse(ushort errorId, bool isname);
	public event CoalitionSetResponse coalitionSetResponseEvent;
	
	// Coalition membership response
	public delegate void CoalitionSetMemberResponse(ushort errorId, uint userId, bool isAdd);
	public event CoalitionSetMemberResponse coalitionSetMemberResponse;
	
	// coalition presidents response
	public delegate void CoalitionSetLeadersResponse(CoalitionLeaderSetMessage message);
	public event CoalitionSetLeadersResponse coalitionSetLeadersResponseEvent;
	
	// coalition ranks response
	public delegate void CoalitionRankResponse(CoalitionRanksJSONMessage message);
	public event CoalitionRankResponse coalitionRankResponseReceived;
	
	// coalition war states response
	public delegate void CoalitionWarStatesReceived(CoalitionWarStatesGetMessage message);
	public event CoalitionWarStatesReceived coalitionWarStatesReceivedEvent;
	
	// Player names received
	public delegate void PlayerNamesReceived(PlayerNamesGetJSONMessage.PlayerInfo[] infos);
	public event PlayerNamesReceived playerNamesReceivedEvent;
	
	// Trade items
	public delegate void TradeItemsGet(TradeItemsGetJSONMessage tradeMessage);
	public event TradeItemsGet tradeItemsGotEvent;
	
	// quick zoomin shortcut
	public delegate void QuickZoomInComingIsComing();
	public event QuickZoomInComingIsComing quickZoomInComingIsComingEvent;
	
	public delegate void ForceWorldMapArrows(bool force);
	public event ForceWorldMapArrows forceWorldMapArrowsEvent;
	
	public delegate void TransitionRequested(bool fadeIn);
	public event TransitionRequested transitionRequestedEvent;
	
	// change name reply event
	public delegate void PlayerNameChangeResponse(EnumErrorIds response);
	public event PlayerNameChangeResponse playerNameChangeResponseEvent;
	
	// alliance change event
	public delegate void CoalitionHightlightIdChanged(ushort id);
	public event CoalitionHightlightIdChanged coalitionHightlightIdChangedEvent;

	public enum Levels
	{
		Login		= 0,
		UIManager	= 1,
		Intro		= 2,
		Village		= 3,
		World		= 4
	}
	
	public const int TOWN_LOCAL = (int)Levels.Village;

	/// <summary>
	/// Army states of the wire by the names the army scripts use. Both battles count as in battle
	/// (which is "pre battle" was chosen), a returning army moves as a plain move, a standing
	/// reinforcement is idle, and the mission states run from the first mission to the return;
	/// the reinforce mission has no state of the wire and was given one outside that range.
	/// </summary>
	public const byte ARMY_STATE_REINFORCEMENT					= (byte)EnumArmyStateIds.g_ARMY_STATE_IDLE;
	public const byte ARMY_STATE_RETURNING_FROM_ATTACK			= (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING;
	public const byte ARMY_STATE_RETURNING_FROM_RAID			= (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING;
	public const byte ARMY_STATE_TRAVELLING_TO_ATTACK			= (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING_ATTACK;
	public const byte ARMY_STATE_TRAVELLING_TO_RAID				= (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING_RAID;
	public const byte ARMY_STATE_PRE_BATTLE_ATT					= (byte)EnumArmyStateIds.g_ARMY_STATE_BATTLE_ATTACK;
	public const byte ARMY_STATE_IN_BATTLE						= (byte)EnumArmyStateIds.g_ARMY_STATE_BATTLE_RAID;
	public const byte ARMY_STATE_TRAVELLING_CARAVAN				= (byte)EnumArmyStateIds.g_ARMY_STATE_TRADE_DELIVERY;
	public const byte ARMY_STATE_TRAVELLING_CARAVAN_RETURNING	= (byte)EnumArmyStateIds.g_ARMY_STATE_TRADE_RETURN;
	public const byte ARMY_STATE_TRAVELLING_ON_MISSION			= (byte)EnumArmyStateIds.g_ARMY_STATE_MISSION_1;
	public const byte ARMY_STATE_RETURNING_FROM_MISSION			= (byte)EnumArmyStateIds.g_ARMY_STATE_MISSION_RETURN;
	public const byte ARMY_STATE_TRAVELLING_ON_MISSION_REINFORCE	= 70;

	/// <summary>
	/// An army has 5 hero slots, and the decoders mark an empty one with 50; other players'
	/// armies carry class ids there, where 0, the unused class, was chosen for empty.
	/// </summary>
	public const int HERO_CARRIER_MAX			= 5;
	public const byte HERO_CARRIER_EMPTY		= 50;
	public const byte NPC_HERO_CARRIER_EMPTY	= (byte)EnumHeroClassIds.g_HERO_CLASS_FUTURE_USE;
	/// <summary>
	/// The last soldier class.
	/// </summary>
	public const int UNIT_CLASS_MARSHALL		= (int)EnumHeroClassIds.g_HERO_CLASS_ROGUE;

	/// <summary>
	/// Hero states of the wire: a hero in town is normal, a wounded or dead one injured, and one
	/// in a coma is shown awaking.
	/// </summary>
	public const byte HERO_STATUS_IN_TOWN	= (byte)EnumHeroStateIds.g_HERO_STATE_NORMAL;
	public const byte HERO_STATUS_WOUNDED	= (byte)EnumHeroStateIds.g_HERO_STATE_INJURED;
	public const byte HERO_STATUS_DEAD		= (byte)EnumHeroStateIds.g_HERO_STATE_INJURED;
	public const byte HERO_STATUS_COMA		= (byte)EnumHeroStateIds.g_HERO_STATE_AWAKING;

	/// <summary>
	/// Columns of SharedConstantsUnitAttributes.UnitAttributes, as TavernProducts reads them.
	/// </summary>
	public const int UNIT_ATTR_SPEED			= 5;
	public const int UNIT_ATTR_LOOT				= 6;
	public const int UNIT_ATTR_LOCK_OUP_FOOD	= 8;

	/// <summary>
	/// Seconds a battle lasts, as InitiateIncomingAttack adds them.
	/// </summary>
	public const uint BATTLE_DURATION = 60;

	/// <summary>
	/// Spells of the player's caster, as EnumSpellIds numbers them. The remove-mod spell has no id
	/// there and was given the next free one; the seconds waited after a spell is ready were
	/// chosen.
	/// </summary>
	public const byte CASTER_EMPTY_SPELL_ID		= (byte)EnumSpellIds.g_SPELL_NONE;
	public const byte CASTER_SPELL_AWAKE_HERO	= (byte)EnumSpellIds.g_SPELL_HERO_AWAKE;
	public const byte CASTER_SPELL_REMOVE_MOD	= 3;
	public const uint CASTER_SECONDS_PENALTY	= 2;

	public enum BuildingInfoStatus
	{
		None	= 0,
		Level	= 1,
		All		= 2
	}
	
	public enum LogLevel
	{
		LogAll		= 1,
		LogWarning	= 2,
		LogError	= 3,
		LogNone		= 4,

		NormalAndErrorOnly			= LogError,
		NormalWarningAndErrorOnly	= LogWarning
	}
	
	/// <summary>
	/// Gets or sets the login status.
	/// </summary>
	/// <value>
	/// Is login OK or not
	/// </value>
	public ID_loginStatus LoginStatus
	{
		get
		{
			if(ownServer != null)
			{
				return (ID_loginStatus)ownServer.loginStatus;
			}
			else
			{
				return ID_loginStatus.NoConnection;
			}		
		}
	}
	
	public string serverConnectionStatus
	{
		get
		{
			return this._serverConnectionStatus;
		}
		set
		{
			LogError("Someone settings server connection status to: " + value);
			this._serverConnectionStatus = value;
		}
	}
	
	private PurchaseEngine purchaseEngine;
	
	public ushort CoalitionHighlightId
	{
		get
		{
			return this._coalitionHighlightId;
		}
	}
	
	private ushort _coalitionHighlightId = 10000;
	
	private uint latestTimestamp;
	private uint previousTimestamp;
	
	TownGameServer _townServer;
	public TownGameServer TownServer
	{
		get
		{
			if(_townServer == null)
			{
				GameObject landScape 	= GameObject.FindGameObjectWithTag("Landscape");
				if(landScape != null)
				{
					 _townServer 			= landScape.GetComponent<TownGameServer>();
				}
			}
			return _townServer;
		}
	}
	
	BattleViewUI battleViewInstance;
	
	/// <summary>
	/// Should the battle view be launched as soon as possible
	/// </summary>
	public bool launchBattleViewOnLoad = false;
	private bool refreshDataAfterBattleView = false;
	public string battleViewReportIdToBeLoaded = string.Empty;
	
	private static GameEngine myInstance;
	
	// MEmory cache limit, not hard limit but engine tries to keep limit here
	private float messagingCacheLimit = 512;
	
	// total space of message cache
	private long messageCacheIdsTotalBytes = 0;
	private long messageCacheTotalBytes = 0;
	private bool loadCacheWhenPlayerDataReceived = false;
	private bool cacheEmptyWhenLoaded = false;
	public List<string> errorMessages = new List<string>();
	public List<TimeSpan> lastTenTimes = new List<TimeSpan>();
	
	// level of current town owner, matching the owner id
	private uint currentTownOwnerId = 0;
	private bool currentGoToFrontOfLine = false;
	
	public static Vector2 currentCenterInWorldMap = new Vector2(500, 500);
	
	//taking a new GC every minute
	private float gcLeft = 60;
	private float pingFrequence = 300f;
	public static int worldTilesGetArea 			= 22;
	
	private string desiredCoalitionName = string.Empty;
	private string desiredCoalitionDescription = string.Empty;
	
	// Switch off coalition updates in level switches, use this to track situation
	private string pendingRemovedCoalitionMessageid = string.Empty;
	private bool fadeOutWhenWorldMapReady = false;
	
	private bool townViewRequested = false;
	private bool worldViewRequested = false;
	private bool introViewRequested = false;
	public bool loginScreenRequested = false;
	public bool uiManagerRequested = false;
	public int currentLevel = 65535;
	
	// Current battles end time
	private uint currentInBattleEndTime = 0;
	public AsyncOperation levelLoader;
	
	private int rankStartIndex = 0;
	private bool getNextRanks = false;
	private ushort headersStartIndex = 0;
	
	// Counting dummy messages
	private int dummyMsgCount = 0;
	
	public GameObject rndErrorScreen = null;
	
	/*
	 * Player information stuff
	 */
	public EnumTownStateIds currentState;
	public String deviceId			= string.Empty;
	public String mobileLoginId		= string.Empty;
	public String currentServerName	= string.Empty;
	public String currentServerCode	= string.Empty;
	
	private string storedServerIp = string.Empty;
	private string passwordForRegisterReattempt = string.Empty;
	
	//UI state machine sleep machine controls
	public bool leftCountdownHidden = false;
	public bool rightCountdownHidden = false;
	
	public bool launchCityDialogUponStart = false;
	
	// Admin messages, requested for failsafe
	private bool adminMessageWaiting = false;
	private InboxMessageData adminMes;
	
	public FontManager fontManager;
	private bool pingRequested = false;
  
	/*
	 * UI stuff
	 */
	
	public SimplePanelAlphaFader currentTransitionChanger;
	
	public UIManager uiManager;
	private UIManager _uiManager;
	
	// fetch coalition messages
	private ushort coalitionMessagesStartIndex = 0;
	private uint coalitionMessagesTimestamp = 0;

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <returns>
	/// The instance.
	/// </returns>
	public static GameEngine Instance() { return myInstance; }
	
	
	/*
	 * World Map Names, only visible in some game modes
	 */
	public void AddWorldMapPanel(GameObject panel)
	{
		if(_worldMap3DPanel == null)
		{
			_worldMap3DPanel = new ArrayList();
		}
	
		panel.SetActive(PlayerPrefs.GetInt("ShowCityNames", 1) == 0 ? false : true);
		
		_worldMap3DPanel.Add(panel);
	}
	
	
	/*
	 * Visibility of the names
	 * 
	 * Created: 07.02.2012
	 */
	public void HideShowWorldNames(bool visible)
	{	//show or hide the layer for name objects
		if(_worldMap3DPanel != null)
		{
			Log("GameEngine - World Map panel count: " + _worldMap3DPanel.Count);
			foreach(GameObject go in _worldMap3DPanel)
			{
				go.SetActive(visible);
			}
		}
		else
		{
			Log("GameEngine - World Map panels null!");
		}
	}
	
	/// <summary>
	/// Disables the messages.
	/// </summary>
	/// it just disable the messages that should not be recieved
	/// at a certain point
	public void DisableMessages()
	{
		CancelInvoke("EnableMessages");
		canProcessMessage = false;
		Invoke("EnableMessages", 1);
	}
	
	/// <summary>
	/// Enables the messages.
	/// </summary>
	public void EnableMessages()
	{
		CancelInvoke("EnableMessages");
		canProcessMessage = true;
	}
	
	bool canProcessMessage = true;
	
	/// <summary>
	/// Determines whether this instance is release build.
	/// </summary>
	/// <returns>
	/// Returns if it is release build or not
	/// </returns>
	public bool IsReleaseBuild()
	{
		return isReleaseBuild;
	}
	
	/// <summary>
	/// Determines whether this instance is alpha release.
	/// </summary>
	/// <returns>
	/// If isAlphaRelease returns <c>true</c> else <c>false</c>.
	/// </returns>
	public bool IsAlphaRelease()
	{
		return isAlphaRelease;
	}
	
	/// <summary>
	/// Sets the mobile only.
	/// </summary>
	/// <param name='mobileOnly'>
	/// If set to <c>true</c> it's is mobile only.
	/// </param>
	public void SetMobileOnly(bool mobileOnly)
	{
		isMobileOnly = mobileOnly;
	}
	
	/// <summary>
	/// Determines whether this instance is mobile only.
	/// </summary>
	/// <returns>
	/// If isMobileOnly retirs <c>true</c>, otherwise <c>false</c>.
	/// </returns>
	public bool IsMobileOnly()
	{
		return isMobileOnly;
	}
	
	/// <summary>
	/// Determines whether this instance is mobile build.
	/// </summary>
	/// <returns>
	/// <c>true</c> on Android and iPhone players.
	/// </returns>
	public bool IsMobileBuild()
	{
		if(Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Determines whether this instance can process messages.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance can process messages; <c>false</c>.
	/// </returns>
	public bool CanProcessMessages()
	{
		return canProcessMessage;
	}
	
	/// <summary>
	/// Purchases the engine.
	/// </summary>
	/// <returns>
	/// The engine.
	/// </returns>
	public PurchaseEngine PurchaseEngine()
	{
		return purchaseEngine;
	}
	
	void OnDestroy()
	{
		engineCreated = false;
	}
	
	void Awake()
	{
		if(isReleaseBuild)
		{
			logLevel = LogLevel.LogNone;
		}
		else
		{
			logLevel = LogLevel.LogError;
		}

		serverConnectionStatus = string.Empty;
		
		engineCreated = true;
		// keep this arround
		DontDestroyOnLoad(this.gameObject);
		this.gameObject.tag = "GameEngine";
		
		myInstance = this;
		
		fetchedWorldMapTiles = new ArrayCacheWrapper(maxRankCount);

		inboxList = new List<InboxMessageData>();
		coalitionInboxList = new List<InboxMessageData>();
		
		// Create the inventory Database
		playerData 		= this.gameObject.GetComponent<PlayerData>();
		gameTime 		= this.gameObject.GetComponent<GameTime>();
		missionEngine 	= this.gameObject.GetComponent<MissionEngine>();
		purchaseEngine	= new PurchaseEngine();
		tradeEngine		= new TradeEngine();
		coalitionEngine = new CoalitionEngine();
		campEngine		= new CampaignEngine();
		worldTownEngine = this.gameObject.GetComponent<WorldTownEngine>();
		audioManager	= this.gameObject.GetComponent<AudioManager>();
		
		neededBuildingsList = new BuildingDependencies();
		
	
		string systemlang = LanguageWrapper.GetCurrentLanguage();
		PlayerPrefs.SetString("systemDefaultLang", systemlang);
		
		//check if there is selected language stored at visited before
		string lang = PlayerPrefs.GetString("selectedLanguage", string.Empty);
		if(lang != string.Empty)
		{
			LanguageWrapper.SwitchLanguage(lang);
		}
		else//use system default
		{
			LanguageWrapper.SwitchLanguage(systemlang);
		}
		LanguageWrapper.LoadDefaultTimeFormat();
		
		buildingProducts = new BuildingProducts();
		buildingProducts.Init();
		
		buildingInfoStatus = (BuildingInfoStatus)PlayerPrefs.GetInt("buildingInfoStatus",0);
		fontManager = gameObject.GetComponent<FontManager>();
		
		ReadVersionNumber();
	}
	
	void Start()
	{
		Application.targetFrameRate = 60;

		loginScreenRequested = false;
		
		this._coalitionHighlightId = (ushort)PlayerPrefs.GetInt("coalitionHightlightId", 10000);
		if(this.coalitionHightlightIdChangedEvent != null)
		{
			this.coalitionHightlightIdChangedEvent(this._coalitionHighlightId);
		}
	}
	
	/// <summary>
	/// Gets or sets the building info status.
	/// </summary>
	/// <value>
	/// How much information is shown of the buildings
	/// </value>
	public BuildingInfoStatus buildingInfoStatus = BuildingInfoStatus.All;
	
	/// <summary>
	/// Increases the building info status.
	/// </summary>
	public void IncreaseBuildingInfoStatus()
	{
		buildingInfoStatus = (BuildingInfoStatus)((int)buildingInfoStatus + 1);
		if((int)buildingInfoStatus > 1)
		{
			buildingInfoStatus = BuildingInfoStatus.None;
		}
		
		this.LogError("Building status changed to: " + buildingInfoStatus);
		PlayerPrefs.SetInt("buildingInfoStatus", (int)buildingInfoStatus);
		
		if(buildingInfoStatusChangedEvent != null)
		{
			buildingInfoStatusChangedEvent();
		}
	}
	
	/// <summary>
	/// Sets the server address.
	/// </summary>
	/// <param name="address">Address.</param>
	/// Sets game server address
	public void SetServerAddress(string address)
	{
		serverName = address;
	}
	
	/// <summary>
	/// Reads the version number from file
	/// </summary>
	private void ReadVersionNumber()
	{
		versionNumber = versionFile.text.TrimEnd(new char[] {'\r', '\n'});
		
		string[] bits = versionNumber.Split(new char[]{'.'});
		
		int major 		= int.Parse(bits[0]);
		int minor 		= int.Parse(bits[1]);
		
		versionShortNumber = major.ToString("0") + "." + minor.ToString("0");
	}
	
	/*
	 * 
	 * Server disconnection
	 * 
	 * Created: 09.11.2012
	 * 
	 */
	private void ServerDisconnected()
	{
		this.LogError("GameEngine::Disconnected - "+ownServer.res);
		this.fetchedWorldMapTiles.Clear();
		ownServer.loginStatus = (int)ID_loginStatus.NoConnection;
		Logout();
	}
	
	private void ServerTimeout(string message)
	{
		this.LogError("ServerTimeout: " + message);
		this.serverConnectionStatus = message;
	}
	
	/// <summary>
	/// Logout and back to login view
	/// </summary>
	public void Logout()
	{
		this.LogError("GameEngine::Logout");
		this.CancelInvoke("ForceLogout");
		//reset variables on login
		playerLoggedIn				= false;
		inboxList.Clear();
		this.gameObject.GetComponent<HeroEngine>().HeroList().Clear();
		PlayerPrefs.SetString("usr", string.Empty);
		PlayerPrefs.SetString("pwd", string.Empty);
		PlayerPrefs.SetInt("rm", 0);
		PlayerPrefs.SetString("fstkey", string.Empty);
		PlayerPrefs.SetString("sid", string.Empty);
		
		if(isMobileOnly)
		{
			if(ownServer.loginStatus == (int)ID_loginStatus.Paused || ownServer.loginStatus == (int)ID_loginStatus.NoConnection)
			{
				LoadLoginScreen();
			}
			else
			{
				Application.Quit();
			}
		}
		else
		{
			LoadLoginScreen();
		}
	}
	
	/*
	 * 
	 * Ownserver()
	 * - Get reference to own (warcaster) server connection
	 * 
	 * Created: 02.02.2012
	 * 
	 */
	public ServerConnector Server()
	{
		return ownServer;
	}
	
	/*
	 * 
	 * PlayerID()
	 * - Get player id
	 * 
	 * Created: 02.02.2012
	 * 
	 */
	public UInt32 PlayerId()
	{
		return playerData.playerId;
	}
	
	/*
	 * 
	 * PlayerDetails()
	 * - Get player details
	 * 
	 * Created: 02.10.2013
	 * 
	 */
	public PlayerData PlayerDetails()
	{
		return playerData;
	}
	
	/*
	 * 
	 * TradeEngine()
	 * - Get reference to trade engine
	 * 
	 * Created: 17.05.2013
	 * 
	 */
	public TradeEngine TradeEngine()
	{
		return tradeEngine;
	}
	
	/*
	 * 
	 * Campaings()
	 * - Get reference to campaigns engine
	 * 
	 * Created: 22.10.2013
	 * 
	 */
	public CampaignEngine Campaings()
	{
		return campEngine;
	}
	
	/// <summary>
	/// Worlds the towns.
	/// </summary>
	/// <returns>
	/// The towns.
	/// </returns>
	public WorldTownEngine WorldTowns()
	{
		return worldTownEngine;
	}
	
	/// <summary>
	/// Audio this instance.
	/// </summary>
	/// <returns>
	/// The audio.
	/// </returns>
	public AudioManager Audio()
	{
		return audioManager;
	}
	
	/*
	 * 
	 * CoaEngine()
	 * - Get reference to coalition engine
	 * 
	 * Created: 28.11.2013
	 * 
	 */
	public CoalitionEngine CoaEngine()
	{
		return coalitionEngine;
	}
	
	/// <summary>
	/// Capitals the details.
	/// </summary>
	/// <returns>
	/// The details.
	/// </returns>
	public TownDetails CapitalDetails()
	{
		return worldTownEngine.currentTownData;
	}
	
	/// <summary>
	/// Sets the capital setails.
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	public void SetCapitalSetails(TownDetails info)
	{
		worldTownEngine.SetCurrentTown(info);
	}
	
	/// <summary>
	/// Currents the own x.
	/// </summary>
	/// <returns>
	/// The own x.
	/// </returns>
	public ushort CurrentOwnX()
	{
		return worldTownEngine.GetPlayerCurrentTown() != null ? worldTownEngine.GetPlayerCurrentTown().townX : playerData.capitalX;
	}
	
	/// <summary>
	/// Currents the own y.
	/// </summary>
	/// <returns>
	/// The own y.
	/// </returns>
	public ushort CurrentOwnY()
	{
		return worldTownEngine.GetPlayerCurrentTown() != null ? worldTownEngine.GetPlayerCurrentTown().townY : playerData.capitalY;
	}
	
	/// <summary>
	/// Currents the town X.
	/// </summary>
	/// <returns>
	/// The town X.
	/// </returns>
	public ushort CurrentTownX()
	{
		return currentTownX;
	}
	
	/// <summary>
	/// Currents the town Y.
	/// </summary>
	/// <returns>
	/// The town Y.
	/// </returns>
	public ushort CurrentTownY()
	{
		return currentTownY;
	}
	
	
	/// <summary>
	/// Inventoryes the items.
	/// </summary>
	/// <returns>
	/// The items.
	/// </returns>
	public List<InboxMessageData> InboxMessages()
	{
		return inboxList;
	}
	
	/// <summary>
	/// News the inbox message count.
	/// </summary>
	/// <returns>
	/// The inbox message count.
	/// </returns>
	public int NewInboxMessageCount()
	{
		return inboxList.Count;
	}
	
	/// <summary>
	/// Missions the engine.
	/// </summary>
	/// <returns>
	/// The engine.
	/// </returns>
	public MissionEngine MissionEngine()
	{
		return missionEngine;
	}
	
	/// <summary>
	/// Needed buildings list.
	/// </summary>
	/// <returns>
	/// The buildings list.
	/// </returns>
	public BuildingDependencies NeededBuildingsList()
	{
		return neededBuildingsList;
	}
	
	/// <summary>
	/// just Get all messages
	/// </summary>
	/// fetch messages
	public void GetMessageContents()
	{
		foreach(InboxMessageData inb in inboxList)
		{
			ownServer.GetReportInfo(PlayerId(), inb.reportDBId);
		}
	}
	
	/// <summary>
	/// turns the current castle coordinates relative to the first castle
	/// </summary>
	public void SetCurrentTownCoordinates(ushort x, ushort y)
	{
		this.LogError("GameEngine::SetCurrentTownCoordinates - x: " + x + ", y: " + y);
		currentTownX = x;
		currentTownY = y;
		
		if(currentTownChangedEvent != null)
		{
			currentTownChangedEvent();
		}
	}
	
	/// <summary>
	/// Loads the village(aka the castle view)
	/// </summary>
	public void LoadTownView()
	{
		LogError("LoadTownView");
		warcasterUnderControl = false;
		if(!Application.CanStreamedLevelBeLoaded((int)Levels.Village) && (!loginScreenRequested))
		{
			Log("Can't load, still in progress: " + Application.GetStreamProgressForLevel((int)Levels.Village));
			townViewRequested = true;
		}
		else if(!loginScreenRequested)
		{
			townViewRequested = false;
			levelLoader = Application.LoadLevelAsync((int)Levels.Village);
			isCreatureZoomedIn = false;
		}
	}
	
	/// <summary>
	/// Loads the welcome/intro view.
	/// </summary>
	private void LoadIntroView()
	{
		LogError("LoadIntroView");
		if(!Application.CanStreamedLevelBeLoaded((int)Levels.Intro) && (!loginScreenRequested))
		{
			Log("Can't load, still in progress: " + Application.GetStreamProgressForLevel((int)Levels.Intro));
			introViewRequested = true;
		}
		else if(!loginScreenRequested)
		{
			introViewRequested = false;
			
			levelLoader = Application.LoadLevelAsync((int)Levels.Intro);
		}
	}
	
	/// <summary>
	/// Loads the world map.
	/// </summary>
	public void LoadWorldMap()
	{
		if(!Application.CanStreamedLevelBeLoaded((int)Levels.World) && (!loginScreenRequested))
		{ //if still loading then retry on next update
			worldViewRequested = true;
			base.GetComponent<GUIStateManager>().state = ViewStates.viewStates.worldView;
		}
		else if(!loginScreenRequested)
		{
			worldViewRequested = false;

			Application.LoadLevelAsync((int)Levels.World);
		}
	}
	
	/*
	 * 
	 * LoadLoginScreen() - Routing to login screen
	 * 
	 * Created: 06.03.2012
	 * 
	 */
	public void LoadLoginScreen()
	{
		if(Application.isLoadingLevel)
		{
			loginScreenRequested = true;
		}
		else if(currentLevel != (int)Levels.Login)
		{
			Application.LoadLevel((int)Levels.Login);
			loginScreenRequested = true;
		}
		else
		{
			loginScreenRequested = false; 
		}
	}
	
	/// <summary>
	/// Loads the UI manager
	/// </summary>
	public void LoadUIManagerAdditive()
	{
		LogError("GameEngine::LoadUIManagerAdditive");
		if(!Application.CanStreamedLevelBeLoaded((int)Levels.UIManager) && (!loginScreenRequested))
		{ //if still loading then retry on next update
			uiManagerRequested = true;
		}
		else if(!loginScreenRequested)
		{
			uiManagerRequested = false;
			levelLoader = Application.LoadLevelAdditiveAsync((int)Levels.UIManager);
		}
	}
	
	void OnLevelWasLoaded(int level)
	{
		
		LogError( "GameEngine::OnLevelWasLoaded - " + level);
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		if(level != (int)Levels.UIManager)
		{
			currentLevel = level;
		}
		
		if(level == (int)Levels.Village)
		{
			if(townViewLoadedEvent != null)
			{
				townViewLoadedEvent();
			}
		}
		
		//if world map is loaded, that is ready to be interacted
		//raise the event
		if(level == (int)Levels.World)
		{
			if(worldMapLoadedEvent != null)
			{
				worldMapLoadedEvent();
			}
		}
		
		//reset pending request
		if(level == 0)
		{
			loginScreenRequested = false;
		}
		if(loginScreenRequested)
		{
			loginScreenRequested = false;
			LoadLoginScreen();
		}

		GameObject pnl = GameObject.FindGameObjectWithTag("CenterPanelTag");
		if(pnl != null)
		{
			CameraTransitionFader ctf = pnl.GetComponent<CameraTransitionFader>();
			if(ctf != null)
			{
				this.currentTransitionChanger = ctf.fader;
			}
		}
	}
	
	/*
	 * 
	 * GameTime()
	 * - Get reference to game time instance
	 * 
	 * Created: 15.07.2012
	 * 
	 */
	public GameTime GameTime()
	{
		return gameTime;
	}
	
	/*
	 * 
	 * RemainingTime()
	 * - Get remaining time from given server tick
	 *  -1 means direve finished 
	 *
	 * Created: 22.05.2013
	 * 
	 */
	public int RemainingTime(UInt32 timeAtReady)
	{
		int diff = -1;
		if(timeAtReady > 0 && timeAtReady != 0xFFFFFFFF)
		{
			diff = (int)(timeAtReady - gameTime.GetServerTicks());
		}
		
		return diff;
	}
	
	/*
	 * 
	 * ChangeGameTime()
	 * - change game timer speed multiplier for development
	 * 
	 * Created: 18.07.2012
	 * 
	 */
	public void ChangeGameTime(int multiplier)
	{
		gameTime.SetMultiplier(multiplier);
	}
	
	/// <summary>
	/// Attempts the auto login.
	/// </summary>
	/// <returns>
	/// The auto login.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	/// <param name='sid'>
	/// Sid.
	/// </param>
	public bool AttemptAutoLogin(string serverIp, string key, string sid)
	{
		
		UnityEngine.Debug.LogError("Trying to login with deprecated function - GameEngine::AttemptAutoLogin");
		return false;
	}
	
	private bool Connect(string ip)
	{
		return ConnectToOwnServer(false, ip);
	}
	
	/// <summary>
	/// Only instantiate server component, this is in some cases essential to be able to get the game ticks 
	/// from the server prior logging in
	/// </summary>
	public void ConnectServerComponent()
	{
		if(ownServer == null)
		{
			ownServer = this.gameObject.GetComponent<ServerConnector>();
			ownServer.disconnectEvent 							+= ServerDisconnected;
			ownServer.serverRegisterTimeoutEvent 				+= ServerTimeout;
			ownServer.softNotifConnectionEvent 					+= HandleOwnServersoftNotifConnectionEvent;
			ownServer.serverDataSentEvent 						+= RefreshServerPing;
		}
	}
	
	void HandleOwnServersoftNotifConnectionEvent (ID_loginStatus status)
	{
		string message = string.Empty;

		if(this.softNotificationRequestedEvent != null)
		{
			switch(status)
			{
				case ID_loginStatus.NoConnection:
					message = Language.Get("%%SERVER_ERROR_NO_CONNTECTION");
					break;
				case ID_loginStatus.NotAuthorized:
					message = Language.Get("%%SERVER_ERROR_NOT_AUTHORIZED");
					break;
				case ID_loginStatus.ServerNotResponding:
					message = Language.Get("%%SERVER_ERROR_NOT_RESPONDING");
					break;
				case ID_loginStatus.Paused:
					message = Language.Get("%%SERVER_ERROR_PAUSED");
					break;
				case ID_loginStatus.LoginException:
					message = Language.Get("%%DESCR_LOGIN_UNKNOWN_EXCEPTION_OTHER");
					break;
				default:
					break;
			}
			
			this.softNotificationRequestedEvent(message);
			this.serverConnectionStatus = message;
		}
	}
	
	/// <summary>
	/// Requests the lost password.
	/// </summary>
	/// <returns>
	/// The lost password.
	/// </returns>
	/// <param name='ip'>
	/// Ip.
	/// </param>
	public bool RequestLostPassword(string ip)
	{
		
		return ConnectToOwnServer(true, ip);
	}
	
	
	/*
	 * 
	 * ConnectToWorld()
	 * - Initialize connection and other needed components to 
	 * our own server
	 * 
	 * 
	 * Created: 02.02.2012
	 * 
	 */
	private bool ConnectToOwnServer(bool requestPsw, string serverIp)
	{
		
		LogError("GameEngine::ConnectToOwnServer");
		this.serverConnectionStatus = string.Empty;
		this.storedServerIp = serverIp;
		//reset important variables on login
		playerLoggedIn	 = false;
		this.serverConnectionStatus = "Not connected";

		bool isOk = false;
		this.ConnectServerComponent();
		
		Log("GameEngine::ConnectToOwnServer - is WebPlayer: " + Application.isWebPlayer);
		Log("GameEngine::ConnectToOwnServer - is editor: " + Application.isEditor);
		//regular login
		if(!requestPsw)
		{
			//store the password for potential register retry
			//because server does not give plain psw back
			if(this.newUser)
			{
				this.passwordForRegisterReattempt = this.password;	
			}
			
			isOk = ownServer.Login(serverIp, serverPort, emailAddr, this.password, 
											this.newUser, this.username);
			
			//security measure, no need to store this in memory after trying to login
			this.password = string.Empty;
			
			Log("Login OK: " + isOk);
			SetConnectionStatus(isOk);
			
			if(isOk)
			{
				this.Audio().LoginSound();
			}
		}
		else // request password mail
		{
			Log("Requesting Password to email: " + emailAddr);
			isOk = ownServer.RequestLostPassWord(serverIp, serverPort, emailAddr);
			
			//security measure, no need to store this in memory after trying to login
			this.password = string.Empty;
			
			Log("Password requested OK: " + isOk);
			
			if(isOk)
			{
				this.serverConnectionStatus = Language.Get("%%STR_EMAIL_SENT");
			}
			else
			{
				SetConnectionStatus(isOk);
			}
		}
		
		if(isOk)
		{
			regTimeStamp = Time.time;
		}
		
		return isOk;
	}
	
	/// <summary>
	/// Registers the retry.
	/// </summary>
	/// <param name='newUserName'>
	/// New user name.
	/// </param>
	public void RegisterRetry(string newUserName)
	{
		this.LogError("GameEngine::RegisterRetry");
		this.serverConnectionStatus = string.Empty;
		ownServer.GameServerRegisterRetry(newUserName);
	}
	
	/*
	 * 
	 * Update() - API function
	 *  - Messages received from own and external servers handled
	 * 
	 * 
	 * Created: 02.02.2012
	 * 
	 */
	void Update ()
	{
		gcLeft -= Time.deltaTime;
		
		if(gcLeft < 0)
		{
			System.GC.Collect();
			gcLeft = 60;
		}
		//if there are game related messages to be processed.
		if(canProcessMessage && ownServer != null && ownServer.GameMessageCount() > 0)
		{	
			HandleMessages();
		}
		
		//if town loading is requested, load it when possible
		if(townViewRequested)
		{
			LoadTownView();
		}
		if(introViewRequested)
		{
			LoadIntroView();
		}
		if(worldViewRequested)
		{
			LoadWorldMap();
		}
		if(loginScreenRequested)
		{
			LoadLoginScreen();
		}
		
		if(pingRequested)
		{
			CancelInvoke("PingExpired");
			Invoke("PingExpired", pingFrequence);
			pingRequested = false;
		}
		
		if(adminMessageWaiting && this.adminMessageReceivedEvent != null)
		{
			this.adminMessageReceivedEvent(adminMes);
			this.adminMessageWaiting = false;
		}
	}
		
	/// <summary>
	/// Gets the town details.
	/// </summary>
	/// <param name='x'>
	/// X.
	/// </param>
	/// <param name='y'>
	/// Y.
	/// </param>
	public void GetTownDetails(ushort x, ushort y, bool goToFrontOfLine = false)
	{
		ownServer.GetTownAll(x,y, goToFrontOfLine);
	}
	
	/// <summary>
	/// Gets the capital details.
	/// </summary>
	public void GetCapitalDetails()
	{
		this.ownServer.GetTownAll(this.CurrentOwnX(), this.CurrentOwnY(), true);
		ownServer.ArmyTownListGet(this.CurrentOwnX(), this.CurrentOwnY());
	}
	
	private void PingExpired()
	{
		this.GetPlayerData(false);
	}
	
	/// <summary>
	/// Gets data from server please
	/// </summary>
	/// <param name='getExtraData'>
	/// Get extra data (Name, server time)
	/// </param>
	public void GetPlayerData(bool getExtraData = true)
	{
		LogError("GameEngine::GetPlayerData");
		if(RemainingTime(PlayerDetails().spellCastReadyAt) <= 0)
		{
			HeroDetails heroData;
			switch((GameEngineLib.EnumSpellIds) PlayerDetails().spellCastId)
			{
				case GameEngineLib.EnumSpellIds.g_SPELL_HERO_AWAKE:
					heroData = GetHeroDetails((ushort)PlayerDetails().spellCastTarget);
					if(heroData != null)
					{
						ownServer.HeroDataGet(heroData.heroData.heroId);
					}
					else
					{
						foreach(HeroDetails hero in this.gameObject.GetComponent<HeroEngine>().HeroList())
						{
							if(hero.status == 2)
							{//just ask first idle hero for now
								ownServer.HeroDataGet(hero.heroData.heroId);
								break;
							}
						}
					}
					break;
			}
			
		}
		ownServer.GetPlayerData();
		if(getExtraData)
		{
			if(PlayerId() != 0)
			{
				ownServer.GetPlayerName(PlayerId());
			}
			if(playerLoggedIn)
			{
				ownServer.ServerTimeGet();
			}
		}
	}
	
	private void RefreshServerPing()
	{
		this.pingRequested = true;
	}
	
	/// <summary>
	/// Gets the player cities.
	/// </summary>
	public void GetPlayerCities()
	{
		ownServer.GetPlayerTownList();
	}
	
	/// <summary>
	/// Gets the player heroes.
	/// </summary>
	public void GetPlayerHeroes()
	{
		HeroEngine he = this.gameObject.GetComponent<HeroEngine>();
		he.GetHeroList();
	}
	
	
	/*
	 * 
	 * GetMessagesFromServer()
	 *  - retrieve messages, done when client gets connected to the game server
	 * 
	 * Created: 21.02.2012
	 * 
	 */
	public void GetInboxMessagesFromServer(ushort startIndex, bool skipTimeStamp = false)
	{
		this.LogError("GameEngine::GetInboxMessagesFromServer: start index: " + startIndex + " skip time stamp: " + skipTimeStamp);
		
		uint time_stamp = 0;
		if(!skipTimeStamp)
		{
			LogError("GameEngine::GetInboxMessagesFromServer - time stamp string: " + PlayerPrefs.GetString("LatestTimeStamp", "0"));
			time_stamp = uint.Parse(PlayerPrefs.GetString("LatestTimeStamp", "0"));
			previousTimestamp	= time_stamp;
		}
		else if(previousTimestamp == 0)
		{
			LogError("GameEngine::GetInboxMessagesFromServer - previousTimestamp not set");
			time_stamp = uint.Parse(PlayerPrefs.GetString("LatestTimeStamp", "0"));
			previousTimestamp	= time_stamp;
			
			LogError("GameEngine::GetInboxMessagesFromServer - previousTimestamp now set: " +previousTimestamp );
		}
		else
		{
			time_stamp = previousTimestamp;
		}
		
		this.LogError("GameEngine::GetInboxMessagesFromServer: timestamp: " + time_stamp);
		
		//request headers
		if(ownServer != null)
		{
			ownServer.GetReportHeaders(this.PlayerId(), startIndex, time_stamp+1);
		}
		
		//request new
		CancelInvoke("CheckNewMessages");
		
		//check every 5 minutes
		Invoke("CheckNewMessages", (float)(60*5));
	}
	
	private void CheckNewMessages()
	{
		LogError("GameEngine::CheckNewMessages");
		this.GetInboxMessagesFromServer(0, false);
	}
	
	/*
	 * 
	 * RefreshCookie()
	 * - refresh client side cookie
	 * 
	 * Created: 07.05.2013
	 * 
	 */
	private void RefreshCookie()
	{
		this.LogError("GameEngine - RefreshSessionCookie");
		this.ownServer.PlayerSessionRefresh(this.PlayerId());
		ownServer.ServerVersionGet();
		ownServer.ServerTimeGet();
	}
	
	/*
	 * 
	 * HandleMessages()
	 * - Handle all incoming messages from world, warcaster and other servers
	 * 
	 * Created: 02.02.2012
	 * 
	 */
	void HandleMessages()
	{		
		if(ownServer == null) { return; }
		
		//messages from own server
		ArrayList serverMessages = ownServer.GameEngineMessages();
		if(serverMessages.Count > 0)
		{
			Log("Game Engine got " + serverMessages.Count + " new messages");
		}
		
		foreach(GameEngineMsgBase msg in serverMessages)
		{ 
			Log("GameEngine - Message ID is " + msg.messageId);

			switch(msg.messageId)
			{
					case GMessageIdList.MSG_PLAYER_REGISTER_JSON_RESP:
					//may be error sticky
					this.LogError("GameEngine::HandleMessages - MSG_PLAYER_REGISTER_JSON_RESP, error: " + msg.errorId);
					PlayerRegMessage playerReg = (PlayerRegMessage)msg;
					this.playerData.ParseRegData(playerReg);
						
					//store the password for the register reattempt purpose
					string psw = this.passwordForRegisterReattempt;
						
					//clear previous plain password after all
					this.passwordForRegisterReattempt = string.Empty;
						
					//success clear
					if(playerReg.errorId == 0)
					{
						this.serverConnectionStatus = string.Empty;
					}
						
					if(playerReg.errorId != 0 && playerReg.errorId != 19) //19 if the chosen name is not free we allow registering
					{
						this.ownServer.loginStatus = playerReg.errorId;
						SetConnectionStatus(false);
					}
                    else if(!this.playerLoggedIn)//just initialize player if that has not happened
					{
						//track player id, this needs to be set before any user specific events (install, signup, purchase, etc).
						GA_WarCaster.SetBuild();
						//tracking for new players
						if(this.newUser)
						{
							GA_WarCaster.DesignEvent("NewPlayerEvent");
						}
	                    
						//this server may be giving nick already on use error even when registering
						if(playerReg.errorId == 19) //nick already taken -> try again
						{
							this.ownServer.Login(this.storedServerIp, this.serverPort, this.emailAddr, psw, false, string.Empty);
							psw = string.Empty;
							return;
						}
						else
						{
							psw = string.Empty;
						}
                       
						GA_WarCaster.SetCustomId(this.playerData.playerId.ToString() + (string.Empty));
                        
						if(this.newUser)
						{
							LogWarning("GameEngine - New player, init default names");

							//store the username as a second name during registration, in case the server does not supply 2nd nick yet
							this.playerData.playerName = this.username;
						}
                        
						//start cookie refresher here
						Invoke("RefreshCookie", (float)((playerReg.cookieValidyTime - 1L) * 60L));
						
						ownServer.ServerTimeGet();
					}
					//player is already logged in, this is the case for remote device turn on
					else if(playerReg.errorId == 0)
					{
						LogError("GameEngine::HandleMessages - MSG_PLAYER_REGISTER_JSON_RESP, already logged in, refresh data");
						
						if(Application.loadedLevel == (int)GameEngine.Levels.Village || Application.loadedLevel == (int)GameEngine.Levels.Intro)
						{
							if(this.currentTownX == 65535 || this.IsMyTown())
							{
								//get all required data for the game to function
								//ASAP after sucessful login or relogin
								LogError("GameEngine::HandleMessages, MSG_PLAYER_REGISTER_JSON_RESP - refresh data");
				                this.GetPlayerHeroes();
								this.GetCapitalDetails();
				                this.GetPlayerData();
				                this.GetPlayerCities();
								this.headersStartIndex = 0;
								this.GetInboxMessagesFromServer(headersStartIndex);
								//missions from server
				                ownServer.PlayerMissionStatusGet();
								ownServer.CampaignListGet();
								
								this.GetTradeItems(0, 1, 0, this.PlayerId());
							}
						}
						else
						{
							this.GetPlayerData();
							this.GetInboxMessagesFromServer(headersStartIndex);
						}
					}
					break;
					
					case GMessageIdList.MSG_GAME_SERVER_TIME_GET_RESP:
						//time received, this should always be first thing requested after logging in
						//as it's needed to interpret the messages
						GameTime().InitializeTimer((ServerTimeGetMessage)msg);
						
						if(!playerLoggedIn)
						{
							ownServer.ServerVersionGet();
						}
						
					break;
					
					case GMessageIdList.MSG_GAME_SERVER_VERSION_GET_RESP:
						ServerVersionGetMessage verMsg = (ServerVersionGetMessage)msg;
						this.serverVersion = verMsg.ToString();
						string[] bits = this.versionNumber.Split(new char[]{'.'});
						
						int major 		= int.Parse(bits[0]);
						int minor 		= int.Parse(bits[1]);
						int build 		= int.Parse(bits[2]);
						
						if(PlayerPrefs.GetString("CacheVerNum", string.Empty) != this.versionNumber)
						{ //clear cache, because version numbers are different, probably build has changed and data is in compatible
							this.LogError("GameEngine::HandleMessages - version numbers differ, clear message cache, old version: " + PlayerPrefs.GetString("CacheVerNum", string.Empty) + " vs " + this.versionNumber);
							ClearWholeCache(false);
							PlayerPrefs.SetString("CacheVerNum", this.versionNumber);
						}
						
						//server minimum version is bigger or equal to that of client, we can proceed
						if(major > verMsg.min_client_major_version
							|| (major >= verMsg.min_client_major_version && minor > verMsg.min_client_minor_version)
							|| (major >= verMsg.min_client_major_version && minor >= verMsg.min_client_minor_version && build >= verMsg.min_client_build_version))
						{
							this.hasMinimumVersion = true;
						}
						else
						{
							this.hasMinimumVersion = false;
						}
						
						LogError("Client has minimum version: " + hasMinimumVersion);
						
						
						if(hasMinimumVersion)
						{
							//login screen
							if(Application.loadedLevel == 0)
							{
								//get all required data for the game to function
								//ASAP after sucessful login or relogin
				                this.GetPlayerData();
				                this.GetPlayerCities();
								this.GetCapitalDetails();
				                this.GetPlayerHeroes();
								//missions from server
				                ownServer.PlayerMissionStatusGet();
								ownServer.CampaignListGet();
								this.GetTradeItems(0, 1, 0, this.PlayerId());
								
								//trigger to extract cached messages after player data has arrived
								this.loadCacheWhenPlayerDataReceived = true;
								headersStartIndex = 0;
								
								if(this.newUser)
				                {
				                    this.LoadIntroView();
				                }
				                else
				                {
									LoadTownView();
				                }
							}
							else //player is already logged in, this is the case for mobile device turn on
							{
								// check for the castle view
								if(currentTownX == 65535 || IsMyTown())
								{
									//get all required data for the game to function
									//ASAP after sucessful login or relogin
									this.LogError("GameEngine::HandleMessages - session refresh");
									//hook up messages cache after getting player data
									this.loadCacheWhenPlayerDataReceived = true;
									headersStartIndex = 0;
					                this.GetPlayerHeroes();
									this.GetCapitalDetails();
					                this.GetPlayerData();
					                this.GetPlayerCities();
									this.GetInboxMessagesFromServer(headersStartIndex);
									//missions from server
					                ownServer.PlayerMissionStatusGet();
									ownServer.CampaignListGet();
									this.GetTradeItems(0, 1, 0, this.PlayerId());
								}
								else//some other town is being scouted, do not mess things up
								{
									this.GetInboxMessagesFromServer(headersStartIndex);
									this.LogError("GameEngine::HandleMessages - session refresh during scout, don't update data");
								}
							}
						}
						else
						{
							//show connection error
							UnityEngine.Debug.LogError("GameEngine - Old client version detected!");
							if(this.uiManager != null)
							{
								this.uiManager.LaunchUpdateAvailableDialog();
							}
							this.needaNewVersion = true;
							if(Application.loadedLevel != 0)
							{
								LoadLoginScreen();
							}
							this.serverConnectionStatus = Language.Get("%%UPDATE_AVAILABLE");
						}
					break;
					
					case GMessageIdList.MSG_PLAYER_DATA_RESP:
						//Player data has now been recieved.
						playerData.ParseDetailsData((PlayerDataMessage)msg);
						//set logged in
						this.playerLoggedIn = true;
						if(this.loadCacheWhenPlayerDataReceived)
						{
							LoadMessagesFromCache();
							this.loadCacheWhenPlayerDataReceived = false;
						}
						
					break;
					
					case GMessageIdList.MSG_PLAYER_NAMES_GET_JSON_RESP:
						//player name getter
						//if this response is about the current player and name determines
						//that name is not in the response update player data name
						PlayerNamesGetJSONMessage name = (PlayerNamesGetJSONMessage)msg;
						
						if(name.playerUserId == this.playerData.playerId)
						{
							this.playerData.playerName = name.name;
						}
						
						if(msg.errorId == 0
							&& this.tempName != string.Empty
							&& name.playerUserId == this.playerData.playerId
							&& this.TownServer != null)
						{
							//set name for current town owner resolved now based on otherplayer data, do not touch coalition name
							this.TownServer.townData.owner_name = name.name;
						}
						
						if(msg.errorId == 0 && this.playerNamesReceivedEvent != null)
						{
							this.playerNamesReceivedEvent(name.playerList);
						}
						
						
						Log("GameEngine - Player name is " + this.playerData.playerName);
						break;
						
					case GMessageIdList.MSG_PLAYER_NAME_SET_JSON_RESP:
						Log("GameEngine - Player name set ");
						if(this.playerNameChangeResponseEvent != null)
						{
							this.playerNameChangeResponseEvent((EnumErrorIds)msg.errorId);
						}
						
						//anyway, refresh player data
						if(msg.errorId == 19)
						{//name taken, but request the owner non the less, but not change the local player name
							LogError("Player name was taken, send another naming proposal");
							this.GetPlayerData();
						}
						else
						{
							this.GetPlayerData();
							this.ownServer.GetTownInfo(this.currentTownX, this.currentTownY, this.PlayerId());
						}
						break;
					
					case 18690:
						ownServer.ServerTimeGet();
						break;
						
					//Messages from the other player (Inbox)
					case GMessageIdList.MSG_REPORT_HEADERS_GET_JSON_RESP:
						ReportHeadersGetJSONMessage header_msg = (ReportHeadersGetJSONMessage)msg;

						LogError("GameEngine::HandleMessage - Inbox messages, error: " + msg.errorId + ", count is " + header_msg.returnedItemCount + ", push status: " + header_msg.pushMessage);

						if(msg.errorId == 0)
						{
							HandleAllHeaderData(header_msg.reportHeaders, false, header_msg.pushMessage == 1);
						}
						
						if(msg.errorId == 0)
						{
							this.gameObject.GetComponent<MissionEngine>().RefreshMissionsNow();
						}
						break;
					
					case GMessageIdList.MSG_REPORT_INFO_GET_JSON_RESP:
						ReportInfoGetJSONMessage dataHead = (ReportInfoGetJSONMessage)msg;
						Log("GameEngine::HandleMessage - Message details got for " + dataHead.reportDBId + ", error: " + msg.errorId);
					
						if(dataHead.reports != null && msg.errorId == 0)
						{
							List<InboxMessageData> fetchedContetns = new List<InboxMessageData>();
							
							for(int i = 0; i < dataHead.reports.Length; i++)
							{
								//only add to cache normal datas only
								if(dataHead.reports[i].reportType != 255)
								{
									if(dataHead.reports[i].senderId == this.PlayerId())
									{
										dataHead.reports[i].read = 1;
									}
									
									if(!this.downloadedInboxMessages.Contains(dataHead.reports[i].reportDBId))
									{
										this.downloadedInboxMessages.Add(dataHead.reports[i].reportDBId);
									}
									
									InboxMessageData newData = null;
									//incoming attack
									if(dataHead.reports[i].reportType == 10 ||
										dataHead.reports[i].reportType == 11 ||
										dataHead.reports[i].reportType == 13 //trade caravan arrival notification
									)
									{
										if(dataHead.reports[i].read == 0)
										{
											Log("GameEngine::HandleMessageDetails - Incoming attack");
											newData = GetIncomingHeadersById(dataHead.reports[i].reportDBId);
											newData.details = dataHead.reports[i];
											InitiateIncomingAttack(newData);
											SetMessageRead(dataHead.reports[i].reportDBId, true);//mark message as read, but keep it to local inbox only
											continue;
										}
									}
									
									//reinforce messages
									if(dataHead.reports[i].reportType == 15 ||
										dataHead.reports[i].reportType == 19 ||
										dataHead.reports[i].reportType == 16 ||
										(dataHead.reports[i].reportType == 17 && dataHead.reports[i].read == 0))
									{
										Log("GameEngine - HandleReinforceMessage");
										newData = GetInboxHeadersById(dataHead.reports[i].reportDBId);
										newData.details = dataHead.reports[i];
										ParseMessageInfo(newData);
										
										this.gameObject.GetComponent<HeroEngine>().HandleReinforceMessage(newData);
									}
									else if(dataHead.reports[i].reportType == 70) //mission progress message
									{
										Log("Mission progress details message received!");
										
										missionEngine.AddMessageDetails(dataHead.reports[i]);
									}
									else
									{
										newData = GetInboxHeadersById(dataHead.reports[i].reportDBId);
										
										if(newData != null)
										{
											newData.details = dataHead.reports[i];
											ParseMessageInfo(newData);
											
											if(newData.reportType == 1 || newData.reportType == 2)
											{//battle headers
												if(newData.townCaptured && newData.read == 0)
												{
													this.LogError("GameEngine::HandleMEssages - TOWN CAPTURED, UPDATE WORLD MAP");
													//refresh current town data if town in battle was current town
													if(this.CurrentOwnX() == newData.details.battleInfo.x
														&& this.CurrentOwnY() == newData.details.battleInfo.y
														&& Application.loadedLevel == (int)GameEngine.Levels.Village
														&& currentTownOwnerChangedEvent != null)
													{
														currentTownOwnerChangedEvent(Language.Get("%%DESCR_CURRENT_TOWN_CONQUERED"));
													}														
													
													//remove tile data from ArrayCacheWrapper level cache
													this.RemoveFromCache(newData.details.battleInfo.x, newData.details.battleInfo.y);
													
													//refresh the tile, it should be in level cache arraycachewrapper
													ownServer.GetSingleWorldTiles(newData.details.battleInfo.x, newData.details.battleInfo.y);
													
													//remove the visual town object
													//in case that a tile that was a town is conquered
													if(WorldMapEngine.Instance() != null)
													{
														WorldMapEngine.Instance().RemoveTownFromMap(newData.details.battleInfo.x, newData.details.battleInfo.y);
													}													
													this.worldTownEngine.RefreshPlayerTowns();
												}
											}
											//incoming message on admin
											if(newData.reportType == 100 && newData.senderId == 1)
											{
												if(adminMessageReceivedEvent != null)
												{
													adminMessageReceivedEvent(newData);
												}
												else
												{
													this.adminMessageWaiting = true;
													this.adminMes = newData;
												}
											}
											
											fetchedContetns.Add(newData);
										}
										else
										{
											UnityEngine.Debug.LogError("GameEngine::HandleMessages - Got report details for unknown report, id: " + dataHead.reports[i].reportDBId);
										}
										//if there is battleview open, call setcontents
										if(this.battleViewInstance != null)
										{
											this.battleViewInstance.SetBattleDetails(newData);
										}
									}
								}
								else if(dataHead.reports[i].reportType == 255)
								{
									LogError("GameEngine::HandleMessages - report has been deleted, remove id: " + dataHead.reports[i].reportDBId);
									bool found = false;
									//remove from local inbox sample
									for(int k = 0; k < this.inboxList.Count; k++)
									{
										if(inboxList[k].reportDBId == dataHead.reports[i].reportDBId)
										{
											this.RemoveMessage(inboxList[k].reportDBId, false);
											found = true;
											break;
										}
									}
									
									//remove from mission array
									if(!found)
									{
										for(int j = 0; j < this.missionEngine.missionProgressMessages.Count; j++)
										{
											InboxMessageData existingMesData = (InboxMessageData)missionEngine.missionProgressMessages[j];
											if(existingMesData.reportDBId == dataHead.reports[i].reportDBId)
											{
												this.RemoveMessageFromCache(existingMesData);
											}
										}
									}
								}
								else
								{
									UnityEngine.Debug.LogError("GameEngine::HandleMessages - report of odd type, this might have caused some messages to dissappear: " + dataHead.reports[i].reportType);	
								}
							}
							
							if(this.messageDataReceived != null)
							{
								messageDataReceived(fetchedContetns.ToArray());
							}
						}
						else
						{
							if(dataHead.errorId != 0)
							{
								UnityEngine.Debug.LogError("GameEngine::HandleMessages - report info get error: " + dataHead.errorId + ", this might have caused some messages to dissappear");
							}
							
							LogError("GameEngine::HandleMessages: NULL MESSAGE ARRAY");
						}
						break;
						
					case GMessageIdList.MSG_SYSTEM_INFO_JSON:
						//System messages that are sent to clients
						SystemJSONMessage systemJSONMessage = (SystemJSONMessage)msg;
						this.LogError("GameEngine - System Info got: " + systemJSONMessage.errorId +", message: " + systemJSONMessage.message);
					
						if(systemJSONMessage.errorId == 3) //session timeout
						{
							this.LogError("GameEngine - Session timeout");
							
							//only logout for timeout if login was already done
							if(this.ownServer.loginStatus != 0)
							{
								//possible an error message and return to loginscreen
								Debug.Log("GameEngine - Attempt to relogin failed!");

								this.serverConnectionStatus = Language.Get("%%SERVER_ERROR_NOT_AUTHORIZED");
								this.HandleOwnServersoftNotifConnectionEvent(ID_loginStatus.NotAuthorized);
								this.Logout();
							}
						}
						else if(systemJSONMessage.errorId == (int)EnumSystemMsgIds.g_PAUSE) //server will be taken down for maintenance
						{
							this.LogError("Maintenance break in server");
							this.HandleOwnServersoftNotifConnectionEvent(ID_loginStatus.Paused);
							this.serverConnectionStatus = Language.Get("%%SERVER_ERROR_PAUSED");
							this.ownServer.loginStatus = systemJSONMessage.errorId;
							this.systemErrorMessage = systemJSONMessage.message;
							if(Application.loadedLevel != 0)
							{
								this.Logout();
							}
						}
						else
						{
							Debug.LogError("GameEngine::HandleMessages - server system info error: " + systemJSONMessage.errorId +
								", message: " + systemJSONMessage.message + ", message id: " + systemJSONMessage.messageId + ", status: " + systemJSONMessage.status);
						}
						break;
					
					case (ushort)EnumMessageIds.MSG_PLAYER_MISSION_STATUS_GET_RESP:
						PlayerMissionStatusMessage missionstatus = (PlayerMissionStatusMessage)msg;
						Log("GameEngine - Mission Info got: " + missionstatus.missions.Length +", Shared: " + missionstatus.sharedMissions.Length);

						missionEngine.RefreshSharedMissions(missionstatus.sharedMissions);
						missionEngine.RefreshMissions(missionstatus);
					break;
					
					case (ushort)EnumMessageIds.MSG_PLAYER_MISSION_CLAIM_RESP:
						PlayerMissionClaimMessage mc = (PlayerMissionClaimMessage)msg;
						if(mc.errorId == 0)
						{
							missionEngine.RemoveClaimedMission(mc);
							ownServer.GetPlayerData();
							ownServer.PlayerMissionStatusGet();
							ownServer.GetTownResources(this.CurrentTownX(), this.CurrentTownY());
						}
						
					break;
					
					case GMessageIdList.MSG_SESSION_REFRESH_JSON_RESP:
						PlayerSessionRefreshJSONMessage refreshMessage = (PlayerSessionRefreshJSONMessage)msg;
						this.LogError("GameEngine - Session refresh response got: " + refreshMessage.errorId +
							", message: " + refreshMessage.cookieValidyTime);
						
						if(refreshMessage.errorId == 0)
						{
							Invoke("RefreshCookie", (float)((refreshMessage.cookieValidyTime - 1L) * 60L));
						}
						
						//get battle view data, if battle view is open
						if(this.refreshDataAfterBattleView)
						{
							this.ownServer.ServerTimeGet();
							this.refreshDataAfterBattleView = false;
							
							this.GetTownData(this.CurrentOwnX(), this.CurrentOwnY());
							this.GetPlayerData();
							if(this.TownServer != null)
							{
								this.TownServer.GetBarracksStatus();
							}
						}
						
					break;
					
					case GMessageIdList.MSG_PLAYER_LOGOUT_JSON_RESP:
						//Logout response from the server
						PlayerLogoutJSONMessage logout = (PlayerLogoutJSONMessage)msg;
					
						Log("GameEngine - Logout");
						this.Logout();
						break;
						
					case GMessageIdList.MSG_PLAYER_RANKS_JSON_RESP:
						Log("GameEngine::handleMessages: Player rank message received");
						PlayerRanksJSONMessage rank_msg = (PlayerRanksJSONMessage)msg;
						
						HandleRankMessage(rank_msg);
						
						break;
					
					case GMessageIdList.MSG_REPORT_MESSAGE_SEND_JSON_RESP:
						//message send response, this will be sent if a message is sent to a player
						LogError("GameEngine::handleMessages: MSG_REPORT_MESSAGE_SEND_JSON_RESP, error: " + msg.errorId);
						ReportMessageSendJSONMessage sendJsonMsg = msg as ReportMessageSendJSONMessage;
						if(sendJsonMsg != null && msg.errorId == 0)
						{
							if(msg.errorId == 0)
							{
								this.UpdateReportId(sendJsonMsg.sentReportId);
							}
						}
						if(newInboxMessageEvent != null)
						{
							newInboxMessageEvent();
						}
						break;
						
					case GMessageIdList.MSG_REPORT_INFO_UPDATE_JSON_RESP:
						Log("GameEngine::handleMessages: Message info set response, error: " + msg.errorId);
						ReportInfoUpdateJSONMessage updateJsonMsg = (ReportInfoUpdateJSONMessage)msg;
						
						if(updateJsonMsg.repordDbIds != null)
						{
							foreach(string id in updateJsonMsg.repordDbIds)
							{
								InboxMessageData fullData = GetInboxHeadersById(id);
								if(fullData != null)
								{
									if(messageSetToReadEvent != null)
									{
										messageSetToReadEvent(fullData);
									}
									this.SaveMessageToCache(fullData);
								}
							}
						}
						
						break;
						
					case GMessageIdList.MSG_PLAYER_INFOS_GET_JSON_RESP:
						Log("GameEngine::HandleMessages - player infos get message received, error: " + msg.errorId);
						PlayerInfosGetJSONMessage infoMessage = (PlayerInfosGetJSONMessage)msg;
						if(infoMessage.errorId == 0 && playerCardInfoReceived != null)
						{
							Log("GameEngine::HandleMessages - player infos get message, description: " + infoMessage.describtion);
							try
							{
								//decode description first
								//this will fail if message is old and there are plain text message saved on server db
								
								if(infoMessage.playerUserId == this.playerData.playerId)
								{
									this.playerData.casterMod = infoMessage.mod;
									this.missionEngine.RefreshLocalMissions();
								}
								
								string b64string = infoMessage.describtion;
								byte[] tempdecodebytes = System.Convert.FromBase64String(b64string);
								infoMessage.describtion = System.Text.Encoding.UTF8.GetString(tempdecodebytes);
								infoMessage.describtion = infoMessage.describtion.Replace("\n", " ");
							}
							catch(Exception)
							{
							}
							playerCardInfoReceived(infoMessage);
						}
						break;
						
					case GMessageIdList.MSG_PLAYER_INFOS_SET_JSON_RESP:
						Log("GameEngine::HandleMessages - player infos set message received, error: " + msg.errorId);
						break;
						
					case (ushort)EnumMessageIds.MSG_PLAYER_OTHERS_DATA_GET_RESP:
						Log("GameEngine::HandleMessages - other player data received: " + msg.errorId);
						PlayerOthersDataGetMessage otherMessage = (PlayerOthersDataGetMessage)msg;
						if(otherPlayerDataReceivedEvent != null)
						{
							otherPlayerDataReceivedEvent(otherMessage);
						}
						break;
						
					case GMessageIdList.MSG_TOWN_INFO_JSON_RESP:
						Log("GameEngine::HandleMessages - MSG_TOWN_INFO_JSON_RESP received, error: " + msg.errorId);
						ownServer.AddMessageToWorldTownQueue(msg);
						TownInfoJSONMessage townInfoObject = (TownInfoJSONMessage)msg;
						if(townInfoObject.errorId == 0 && townNameReceivedEvent != null)
						{
							townNameReceivedEvent(townInfoObject);
						}
						break;
						
					case (ushort)EnumMessageIds.MSG_ALLIANCE_DATA_GET_RESP:
						CoalitionDataGetMessage coalitionDataGetMessage = (CoalitionDataGetMessage)msg;
						Log("GameEngine::HandleMessages - MSG_ALLIANCE_DATA_GET_RESP");
						if(coalitionDataGetMessage.errorId == 0 && coalitionDataReceivedEvent != null)
						{
							coalitionDataReceivedEvent(coalitionDataGetMessage);
						}
						break;
						
					case GMessageIdList.MSG_COALITION_NAMES_GET_JSON_RESP:
						Log("GameEngine::HandleMessages - MSG_COALITION_NAMES_GET_JSON_RESP");
						CoalitionNamesGetJSONMessage names = (CoalitionNamesGetJSONMessage)msg;
						if(names.errorId == 0 && coalitionNamesReceivedEvent != null)
						{
							coalitionNamesReceivedEvent(names.coalitionList);
						}
						break;
						
					case GMessageIdList.MSG_COALITION_INFOS_GET_JSON_RESP:
						Log("GameEngine::HandleMessages - MSG_COALITION_INFOS_GET_JSON_RESP");
						CoalitionInfosGetJSONMessage infos = (CoalitionInfosGetJSONMessage)msg;
						try
						{
							//decode
							string b64string = infos.describtion;
							byte[] tempdecodebytes = System.Convert.FromBase64String(b64string);
							infos.describtion = System.Text.Encoding.UTF8.GetString(tempdecodebytes);
							infos.describtion = infos.describtion.Replace("\n", " ");
						}
						catch(Exception)
						{
						}
						
						if(infos.errorId == 0 && coalitionInfoReceivedEvent != null)
						{
							coalitionInfoReceivedEvent(infos);
						}
						break;
						
					case (ushort)EnumMessageIds.MSG_ALLIANCE_MEMBER_LIST_GET_RESP:
						Log("GameEngine::HandleMessages - MSG_ALLIANCE_MEMBER_LIST_GET");
						CoalitionMemberListGetMessage memberlistMsg = (CoalitionMemberListGetMessage)msg;
						if(coalitionMembersReceivedEvent != null)
						{
							coalitionMembersReceivedEvent(memberlistMsg);
						}
						break;
						
					case (ushort)EnumMessageIds.MSG_ALLIANCE_NEW_RESP:
						Log("GameEngine::HandleMessages - MSG_ALLIANCE_NEW");
						CoalitionNewMessage newCoalitionMessage = (CoalitionNewMessage)msg;
						
						if(coalitionCreationReceivedEvent != null)
						{
							coalitionCreationReceivedEvent(newCoalitionMessage.errorId);
						}
						
						//pretty sure that all got set correctly, get coalition infos
						if(newCoalitionMessage.errorId == 0)
						{
							this.playerData.coalitionId = newCoalitionMessage.coalitionId;
							if(this.desiredCoalitionName != string.Empty)
							{
								ownServer.CoalitionNameSet(this.PlayerId(), newCoalitionMessage.coalitionId, this.desiredCoalitionName);
							}
							this.desiredCoalitionName = string.Empty;
							if(this.desiredCoalitionDescription != string.Empty)
							{
								ownServer.CoalitionInfosSet(this.PlayerId(), newCoalitionMessage.coalitionId, this.desiredCoalitionDescription);
							}
							this.desiredCoalitionDescription = string.Empty;
							
							ownServer.GetPlayerData();
							this.GetCoalitionName(newCoalitionMessage.coalitionId);
							this.GetCoalitionInfo(newCoalitionMessage.coalitionId);
							this.GetCoalitionMembers(newCoalitionMessage.coalitionId);
							this.GetCoalitionData(newCoalitionMessage.coalitionId);
						}
						break;
						
					case GMessageIdList.MSG_COALITION_NAME_SET_JSON_RESP:
						Log("GameEngine::HandleMessages - MSG_COALITION_NAME_SET_JSON_RESP");
						CoalitionNameSetJSONMessage coalitionNameSetResponse = (CoalitionNameSetJSONMessage)msg;
						if(coalitionNameSetResponse.errorId == 0)
						{
							GetCoalitionName(PlayerDetails().coalitionId);
						}
						else
						{
							if(coalitionSetResponseEvent != null)
							{
								coalitionSetResponseEvent(coalitionNameSetResponse.errorId, true);
							}
						}
						break;
						
					case GMessageIdList.MSG_COALITION_INFOS_SET_JSON_RESP:
						LogError("GameEngine::HandleMessages - MSG_COALITION_INFOS_SET_JSON_RESP");
						CoalitionInfosSetJSONMessage coalitionDesciptionResponse = (CoalitionInfosSetJSONMessage)msg;
						if(coalitionDesciptionResponse.errorId == 0)
						{
							GetCoalitionInfo(PlayerDetails().coalitionId);
						}
						else
						{
							if(coalitionSetResponseEvent != null)
							{
								coalitionSetResponseEvent(coalitionDesciptionResponse.errorId, false);
							}
						}
						break;
						
					case (ushort)EnumMessageIds.MSG_ALLIANCE_MEMBER_REMOVE_RESP:
						Log("GameEngine::HandleMessages - MSG_ALLIANCE_MEMBER_REMOVE");
						CoalitionMemberRemoveMessage coalitionMemberRemoveMessage = (CoalitionMemberRemoveMessage)msg;
						if(coalitionSetMemberResponse != null)
						{
							coalitionSetMemberResponse(coalitionMemberRemoveMessage.errorId, 
								coalitionMemberRemoveMessage.userId,
								false);
						}
						
						if(coalitionMemberRemoveMessage.userId != this.playerData.playerId)//refresh coalition members
						{
							this.GetCoalitionMembers(coalitionMemberRemoveMessage.coalitionId);
							this.GetCoalitionData(coalitionMemberRemoveMessage.coalitionId);
						}
						else //player got kicked
						{
							this.playerData.coalitionId = 10000;
							ownServer.GetPlayerData();
						}
						break;
						
					case (ushort)EnumMessageIds.MSG_ALLIANCE_PLAYER_INVITE_RESP:
						Log("GameEngine::HandleMessages - MSG_ALLIANCE_PLAYER_INVITE_RESP, error " + msg.errorId);
						CoalitionPlayerInviteMessage readData = (CoalitionPlayerInviteMessage)msg;
						if(coalitionSetMemberResponse != null)
						{
							coalitionSetMemberResponse(readData.errorId, 
								readData.userId,
								false);
						}

						break;
						
					case (ushort)EnumMessageIds.MSG_ALLIANCE_LEADER_SET_RESP:
						Log("GameEngine::HandleMessages - MSG_ALLIANCE_LEADER_SET_RESP, error " + msg.errorId);
						CoalitionLeaderSetMessage setleader = (CoalitionLeaderSetMessage)msg;
						if(coalitionSetLeadersResponseEvent != null)
						{
							coalitionSetLeadersResponseEvent(setleader);
						}
						if(setleader.errorId == 0)
						{
							GetCoalitionData(setleader.coalitionId);
							GetCoalitionMembers(setleader.coalitionId);
						}
						break;
						
					case GMessageIdList.MSG_COALITION_PLAYER_JOIN_JSON_RESP:
						Log("GameEngine::HandleMessages - MSG_COALITION_PLAYER_JOIN_JSON_RESP, error " + msg.errorId);
						CoalitionPlayerJoinJSONMessage joinResponse = (CoalitionPlayerJoinJSONMessage)msg;
						
						if(joinResponse.errorId == 0)
						{
							this.ownServer.GetPlayerData();
						}
						else if(joinResponse.errorId == (int)EnumErrorIds.g_ERROR_COALITION_FULL)
						{
							if(this.softNotificationRequestedEvent != null)
							{
								this.softNotificationRequestedEvent(Language.Get("%%ERROR_COALITION_FULL"));
							}
						}
						break;
						
					case GMessageIdList.MSG_COALITION_RANKS_JSON_RESP:
						Log("GameEngine::HandleMessages - MSG_COALITION_RANKS_JSON_RESP, error " + msg.errorId);
						CoalitionRanksJSONMessage ranksMessageResponse = (CoalitionRanksJSONMessage)msg;
						
						if(ranksMessageResponse.errorId == 0 && coalitionRankResponseReceived != null)
						{
							coalitionRankResponseReceived(ranksMessageResponse);
						}
						break;
						
					case GMessageIdList.MSG_REPORT_ALLIANCE_MESSAGE_SEND_JSON_RESP:
						LogError("GameEngine::HandleMessages - MSG_REPORT_ALLIANCE_MESSAGE_SEND_JSON_RESP, error " + msg.errorId);
						ReportCoalitionMessageSendJSONMessage coaMessage = (ReportCoalitionMessageSendJSONMessage)msg;
						if(coaMessage != null && msg.errorId == 0)
						{
							if(msg.errorId == 0)
							{
								this.UpdateReportId(coaMessage.sentReportId);
							}
						}
						if(newInboxMessageEvent != null)
						{
							newInboxMessageEvent();
						}
						break;
						
					case (ushort)EnumMessageIds.MSG_ALLIANCE_WAR_STATES_GET_RESP:
						this.LogError("GameEngine::HandleMessages - MSG_ALLIANCE_WAR_STATES_GET_RESP, error: " + msg.errorId);
						CoalitionWarStatesGetMessage message = (CoalitionWarStatesGetMessage)msg;
						if(coalitionWarStatesReceivedEvent != null)
						{
							coalitionWarStatesReceivedEvent(message);
						}
						break;
						
					case (ushort)EnumMessageIds.MSG_ALLIANCE_WAR_DECLARE_RESP:
						this.LogError("GameEngine::HandleMessages - MSG_ALLIANCE_WAR_DECLARE_RESP, error: " + msg.errorId);
						break;
						
					case GMessageIdList.MSG_REPORT_COALITION_HEADERS_GET_JSON_RESP:
						Log("GameEngine::HandleMessages - MSG_REPORT_COALITION_HEADERS_GET_JSON_RESP, error: " + msg.errorId);
						ReportCoalitionHeadersGetJSONMessage messages = (ReportCoalitionHeadersGetJSONMessage)msg;
					
						if(msg.errorId == 0)
						{
							List<InboxMessageData> messagesList = new List<InboxMessageData>();
							
							foreach(InboxMessageData data in messages.reportHeaders)
							{
								messagesList.Add(data);
							}
							
							if(coalitionMessagesReceivedEvent != null)
							{
								coalitionMessagesReceivedEvent(messagesList.ToArray());
							}
							
							coalitionInboxList.AddRange(messagesList);
							
							//if there is more fetch them
							if(messages.returnedItemCount == maxRankCount)
							{
								coalitionMessagesStartIndex += maxRankCount;
								ownServer.CoalitionMessageHeadersGet(playerData.coalitionId, playerData.playerId, coalitionMessagesStartIndex, coalitionMessagesTimestamp);
							}
							else //stop and record time
							{
								coalitionMessagesTimestamp = gameTime.GetServerTicks();
							}
						}
						break;
						
					case GMessageIdList.MSG_COALITION_MESSAGE_REMOVE_JSON_RESP:
						LogError("GameEngine::HandleMessages - MSG_COALITION_MESSAGE_REMOVE_JSON_RESP, error: " + msg.errorId);
						CoalitionMessageRemoveJSONMessage coalitionMessageRemove = (CoalitionMessageRemoveJSONMessage)msg;
						break;
						
					case GMessageIdList.MSG_PURCHASE_ITEMS_GET_JSON_RESP:
					case GMessageIdList.MSG_PURCHASE_VERIFY_JSON_RESP: //credits added with in-app purchase
						purchaseEngine.HandlePurchaseMessage(msg);
						break;
						
					// Trade items received
					case GMessageIdList.MSG_TRADE_ITEMS_GET_JSON_RESP:
						Log("GameEngine::HandleMessages - Trade list get response, error: " + msg.errorId);
						TradeItemsGetJSONMessage tradeList = (TradeItemsGetJSONMessage)msg;
						if(tradeList.errorId == 0)
						{
							if(this.tradeItemsGotEvent != null)
							{
								this.tradeItemsGotEvent(tradeList);
							}
						}
						else
						{
							LogError("GameEngine::HandleMessages - Trade list get response with error: " + tradeList.errorId);
						}
						break;
						
					// Trade response
					case GMessageIdList.MSG_TRADE_OFFER_JSON_RESP:
						Log("GameEngine::HandleMessages - Trade offer response, error: " + msg.errorId);
						TradeOfferJSONMessage trade = (TradeOfferJSONMessage)msg;
						if(trade.errorId != 0)
						{
							this.GetTradeItems(0, trade.tradeAction, 0);
						}
						break;
						
					// Campaign list get response
					case (ushort)EnumMessageIds.MSG_CAMPAIGN_LIST_GET_RESP:
						Log("GameEngine::HandleMessages - Campaign list get response, error: " + msg.errorId);
						CampaignListGetMessage campaigns = (CampaignListGetMessage)msg;
						if(campaigns.errorId == 0)
						{
							this.campEngine.HandleCampaignListMessage(campaigns);
						}
						else
						{
							LogError("GameEngine::HandleMessages - Campaign list get response with error: " + campaigns.errorId);
						}
						break;
						
					// Campaign alliance status get response
					case (ushort)EnumMessageIds.MSG_CAMPAIGN_ALLIANCE_STATUS_RESP:
						Log("GameEngine::HandleMessages - Campaign alliance status get response, error: " + msg.errorId);
						CampaignCoalitionStatusMessage campStatus = (CampaignCoalitionStatusMessage)msg;
						if(campStatus.errorId == 0)
						{
							this.campEngine.HandleCampaignStatusMessage(campStatus);
						}
						else
						{
							LogError("GameEngine::HandleMessages - Campaign alliance status get response with error: " + campStatus.errorId);
						}
						break;
					
						
					//Campaign points claimed response
					case (ushort)EnumMessageIds.MSG_CAMPAIGN_POINTS_CLAIM_RESP:
						LogError("GameEngine::HandleMessage - CampaignPoints claimed, error" + msg.errorId);
						//first refresh campaign stats
						this.Campaings().RefreshCampaignStatus();
						TownCampaignPointsClaimMessage campPts = (TownCampaignPointsClaimMessage)msg;
						break;
						
					default:
						LogWarning("GameEngine received unknown message: " + msg.messageId);
						break;
			}
		}
	}
	
	
	private void ParseMessageInfo(InboxMessageData data)
	{
		//the admin only sends messages to single user 
		if(data != null && data.reportType == 100 )
		{
			if(data.details.messageInfo.messageBody.Length > 0)
			{
				try
				{
					 //decode description first
                    string b64string = data.details.messageInfo.messageBody;
                    byte[] tempdecodebytes = System.Convert.FromBase64String(b64string);
                    data.details.messageInfo.messageBody = System.Text.Encoding.UTF8.GetString(tempdecodebytes);

				}
				catch(Exception)
				{	//this will fail if message is old and there are plain text message saved on server db
				}
			}
		}
		
		if(data != null && data.reportType == 110 ) //coalition message
		{
			if(data.details.coalitionMessageInfo.messageBody.Length > 0)
			{
				try
				{
					 //decode description first
                    string b64string = data.details.coalitionMessageInfo.messageBody;
                    byte[] tempdecodebytes = System.Convert.FromBase64String(b64string);
                    data.details.coalitionMessageInfo.messageBody = System.Text.Encoding.UTF8.GetString(tempdecodebytes);

				}
				catch(Exception)
				{	//THIS will fail if message is old and there are plain text message saved on server db
				}
			}
		}
		
		if(data.details.reportDBId != null)
		{
			//parse NPC names
			if(data.details.battleInfo.defenderUserIds != null)
			{
				//defenders
				for(int i = 0; i < data.details.battleInfo.defenderUserIds.Length; i++)
				{
					//convert npc player name
					if(data.details.battleInfo.defenderUserIds[i] >= 1000
						&& data.details.battleInfo.defenderUserIds[i] <= 9999)
					{
						data.details.battleInfo.defenderPlayerNames[i] =
							LanguageWrapper.GetNPCPlayerName(data.details.battleInfo.defenderUserIds[i]);
						//convert npc town name
						data.details.battleInfo.townName = 
							LanguageWrapper.GetNPCTownName(data.details.battleInfo.defenderUserIds[i]);
						//update header data
						data.defenderPlayerNames[i] = data.details.battleInfo.defenderPlayerNames[i];
					}
				}
			}
			if(data.details.battleInfo.attackerUserIds != null)
			{
				//attackers
				for(int i = 0; i < data.details.battleInfo.attackerUserIds.Length; i++)
				{
					//convert npc player name to attacker
					if(data.details.battleInfo.attackerUserIds[i] <= 9999 &&
						data.details.battleInfo.attackerUserIds[i] >= 1000)
					{
						data.details.battleInfo.attackerPlayerNames[i] =
							LanguageWrapper.GetNPCPlayerName(data.details.battleInfo.attackerUserIds[i]);						
						//update header data
						data.attackerPlayerNames[i] = data.details.battleInfo.attackerPlayerNames[i];
					}
				}
			}
			
			if(data.reportType == 2 || data.reportType == 5) //lost battle or lost, town not fully destroyed
			{
				//npc heroes can't be fetched usig username getter messages before sufficient level
				//parse them here based on NPC id range
				if(data.details.battleInfo.townName == string.Empty || data.details.battleInfo.townName == "?")
				{
					data.details.battleInfo.townName = Language.Get("%%NAME_NEW_VILLAGE");
				}
				if(data.details.battleInfo.heroReports.Length > 0)
				{
					for(int i = 0; i < data.details.battleInfo.heroReports.Length; i++)
					{
						if(data.details.battleInfo.heroReports[i].heroOwnerId <= 9999
							&& data.details.battleInfo.heroReports[i].heroOwnerId >= 1000)
						{
							data.details.battleInfo.heroReports[i].heroName =
								LanguageWrapper.GetNPCHeroName(data.details.battleInfo.heroReports[i].heroOwnerId);
						}
					}
				}
			}
			else if(data.reportType == 1 || data.reportType == 4) //won battle or won yet town not destroyed
			{
				//use same logic as before
				if(data.details.battleInfo.heroReports.Length > 0)
				{
					for(int i = 0; i < data.details.battleInfo.heroReports.Length; i++)
					{
						if(data.details.battleInfo.heroReports[i].heroOwnerId <= 9999
							&& data.details.battleInfo.heroReports[i].heroOwnerId >= 1000)
						{
							data.details.battleInfo.heroReports[i].heroName =
								LanguageWrapper.GetNPCHeroName(data.details.battleInfo.heroReports[i].heroOwnerId);
						}
					}
				}
			}
			else if(data.reportType == 20)//scout report
			{//get towns name from convert npc name id
				if(data.details.scoutInfo.townName == " " || data.details.scoutInfo.townName == "?"
					|| data.details.scoutInfo.townName == null)
				{
					if(data.receiverId <= 9999 && data.receiverId >= 1000)
					{
						data.details.scoutInfo.townName = LanguageWrapper.GetNPCTownName(data.receiverId);
					}
					else
					{
						data.details.scoutInfo.townName = Language.Get("%%NAME_NEW_VILLAGE");
					}
				}
				
				if(data.read == 0 && scoutReportReceived != null)
				{
					this.scoutReportReceived(data);
				}
			}
		}
	}
	
	public InboxMessageData ReParseMessageInfo(InboxMessageData data)
	{
		if(data.details.reportDBId != null)
		{
			//parse NPC names
			if(data.details.battleInfo.defenderUserIds != null)
			{
				//defenders
				for(int i = 0; i < data.details.battleInfo.defenderUserIds.Length; i++)
				{
					//convert npc player name
					if(data.details.battleInfo.defenderUserIds[i] >= 1000
						&& data.details.battleInfo.defenderUserIds[i] <= 9999)
					{
						data.details.battleInfo.defenderPlayerNames[i] =
							LanguageWrapper.GetNPCPlayerName(data.details.battleInfo.defenderUserIds[i]);
						//update header data
						data.defenderPlayerNames[i] = data.details.battleInfo.defenderPlayerNames[i];
						//convert npc town name
						data.details.battleInfo.townName = 
							LanguageWrapper.GetNPCTownName(data.details.battleInfo.defenderUserIds[i]);
					}
				}
			}
			if(data.details.battleInfo.attackerUserIds != null)
			{
				//attackers
				for(int i = 0; i < data.details.battleInfo.attackerUserIds.Length; i++)
				{
					//convert npc player name to attacker
					if(data.details.battleInfo.attackerUserIds[i] <= 9999 &&
						data.details.battleInfo.attackerUserIds[i] >= 1000)
					{
						data.details.battleInfo.attackerPlayerNames[i] =
							LanguageWrapper.GetNPCPlayerName(data.details.battleInfo.attackerUserIds[i]);						
						//update header data
						data.attackerPlayerNames[i] = data.details.battleInfo.attackerPlayerNames[i];
					}
				}
			}
			
			if(data.reportType == 2 || data.reportType == 5) //lost battle or lost, town not fully destroyed
			{
				//npc heroes can't be fetched usig username getter messages before sufficient level
				//parse them here based on NPC id range
				if(data.details.battleInfo.heroReports != null)
				{
					if(data.details.battleInfo.heroReports.Length > 0)
					{
						for(int i = 0; i < data.details.battleInfo.heroReports.Length; i++)
						{
							if(data.details.battleInfo.heroReports[i].heroOwnerId <= 9999
								&& data.details.battleInfo.heroReports[i].heroOwnerId >= 1000)
							{
								data.details.battleInfo.heroReports[i].heroName =
									LanguageWrapper.GetNPCHeroName(data.details.battleInfo.heroReports[i].heroOwnerId);
							}
						}
					}
				}
			}
			else if(data.reportType == 1 || data.reportType == 4) //won battle or won yet town not destroyed
			{
				if(data.details.battleInfo.heroReports != null)
				{
					//use same logic as before
					if(data.details.battleInfo.heroReports.Length > 0)
					{
						for(int i = 0; i < data.details.battleInfo.heroReports.Length; i++)
						{
							if(data.details.battleInfo.heroReports[i].heroOwnerId <= 9999
								&& data.details.battleInfo.heroReports[i].heroOwnerId >= 1000)
							{
								data.details.battleInfo.heroReports[i].heroName =
									LanguageWrapper.GetNPCHeroName(data.details.battleInfo.heroReports[i].heroOwnerId);
							}
						}
					}
				}
			}
		}
		return data;
	}
	
	
	private void UpdateReportId(string new_id)
	{
		
		for(int i = 0; i < inboxList.Count; i++)
		{
			if(inboxList[i].reportDBId.Contains(dummyMsgId))
			{
				this.LogError("GameEngine::UpdateReportId - report found, update id");
				
				if(this.inboxMessageReportIdChangedEvent != null)
				{
					this.inboxMessageReportIdChangedEvent(inboxList[i].reportDBId,
						new_id);
				}
				
				//update header to internal database
				inboxList[i].reportDBId = new_id;
				SaveMessageToCache(inboxList[i]);
				break;
			}
		}
	}
	
	/// <summary>
	/// Initiates the incoming attack.
	/// </summary>
	/// <param name='data'>
	/// Data.
	/// </param>
	/// Create a mirror full army from incoming attack
	private void InitiateIncomingAttack(InboxMessageData data)
	{
		this.LogError("GameEngine::InitiateIncomingAttack");
		ArmyDetails army 		= new ArmyDetails();
		
		if(data.senderId >= 1000 && data.senderId <= 9999)
		{
			army.armyName = LanguageWrapper.GetNPCTownName(data.senderId);
			army.targetPlayer = LanguageWrapper.GetNPCPlayerName(data.senderId);
		}
		else
		{
			army.armyName 	= data.details.incomingAttackInfo.townName;
			army.targetPlayer = data.senderName;
		}
		army.armyData.ownerUserId = data.senderId;
		if(army.armyData.ownerUserId == 20)
		{//spy revolt trickery happens here:
			army.armyData.ownerUserId = this.PlayerId();
			army.armyName = data.details.incomingAttackInfo.townName;
			army.targetPlayer = this.PlayerDetails().playerName;
		}
		else
		{
			army.isPlayerArmy = false;
		}
		army.armyData.armyId 	= data.details.incomingAttackInfo.armyId;
		
		bool battleOver			= RemainingTime(data.details.incomingAttackInfo.timeOfAttack) < 0;
		
		if(data.reportType == 10)
		{
			if(!battleOver)
			{
				army.armyData.state = (int)ArmyState.ARMY_STATE_ATTACKING_OUTGOING;
			}
			else
			{
				army.armyData.state = (int)ArmyState.ARMY_BATTLE_RESULT_OUTGOING;
			}
		}
		else if(data.reportType == 11)
		{
			if(!battleOver)
			{
				army.armyData.state 	= (int)ArmyState.ARMY_STATE_ATTACKING_RETURNING;
			}
			else
			{
				army.armyData.state = (int)ArmyState.ARMY_BATTLE_RESULT_RETURNING;
			}
		}
		//trade cargo arrival notification
		else if(data.reportType == 13)
		{
			LogError("GameEngine::InitiateIncomingAttack - Trade caravan");
			battleOver				= false;
			army.armyData.state		= (int)EnumArmyStates.g_STATE_TRADE_TO_MY_TOWN;

			LogError("GameEngine::InitiateIncomingAttack - Trade caravan, owner id: " + army.OwnerId() + ", army id: " + army.armyData.armyId + ", receiver id: " + data.receiverId);
			this.ownServer.ArmyInfoGet(army.OwnerId(), army.armyData.armyId);
		}
		
		army.armyData.startX 	= data.details.incomingAttackInfo.start_x;
		army.armyData.startY 	= data.details.incomingAttackInfo.start_y;
		army.armyData.armyId	= data.details.incomingAttackInfo.armyId;
		army.armyData.homeTownX	= data.details.incomingAttackInfo.start_x;
		army.armyData.homeTownY	= data.details.incomingAttackInfo.start_y;
		//battle end or battle endededed
		if(battleOver)
		{
			army.armyData.timeAtDestination = this.GetBattleEndTime(data.details.incomingAttackInfo.timeOfAttack+60);
		}
		else
		{
			army.armyData.timeAtDestination = data.details.incomingAttackInfo.timeOfAttack;
		}
		army.startOfAttack		= data.details.incomingAttackInfo.startOfAttack;
		army.armyData.destinationX 	= data.details.incomingAttackInfo.x;
		army.armyData.destinationY	= data.details.incomingAttackInfo.y;
		
		uint transfertime = army.armyData.timeAtDestination - army.startOfAttack;
		float transferdist = Vector2.Distance(new Vector2(army.armyData.startX, army.armyData.startY),
									new Vector2(army.armyData.destinationX, army.armyData.destinationY));
		
		army.armyData.speed		= (ushort)(transferdist / ((transfertime/60f)/60f));
		
		
		HeroEngine he = this.gameObject.GetComponent<HeroEngine>();
		he.Queue().AddArmy(army);
		he.AddArmyToList(army);
	}
	
	/// <summary>
	/// Allows units that are on same target be considered to return on same time.
	/// </summary>
	/// <param name='proposeEndTime'>
	/// Propose battle end time.
	/// </param>
	/// <returns>
	/// The battle end time.
	/// </returns>
	public uint GetBattleEndTime(uint proposeEndTime)
	{
		int proposedRemaining = RemainingTime(proposeEndTime);
		int currentRemaining = RemainingTime(currentInBattleEndTime);
		
		if(currentRemaining < 0)
		{
			currentRemaining = 0;
			currentInBattleEndTime = 0;
		}
		
		if(currentInBattleEndTime == 0)
		{//use same time for this army
			currentInBattleEndTime = proposeEndTime;
		}
		else if(proposedRemaining > 0 && proposedRemaining < currentRemaining)
		{//the returning time is smaller than current one, use it instead
			currentInBattleEndTime = proposeEndTime;
		}
		
		return currentInBattleEndTime;
	}
	
	private void SetConnectionStatus(bool status)
	{
		LogError("GameEngine::SetConnectionStatus");
		if(status == false)
		{
			if(ownServer.loginStatus == (int)ID_loginStatus.UserRegisteredAlready)
			{
				this.serverConnectionStatus = Language.Get("%%LOGIN_WRONG_USERNAME");
			}
			else if(ownServer.loginStatus == (int)ID_loginStatus.UserNameWantedAlready)
			{
				this.serverConnectionStatus = Language.Get("%%LOGIN_USERNAME_TAKEN");
			}
			else if(ownServer.loginStatus == (int)ID_loginStatus.NickTaken)
			{
				this.serverConnectionStatus = Language.Get("%%LOGIN_PLAYER_NAME_TAKEN");
			}
			else if(ownServer.loginStatus == (int)ID_loginStatus.NoConnection || ownServer.loginStatus == (int)ID_loginStatus.ServerNotResponding)
			{
				this.serverConnectionStatus = Language.Get("%%SERVER_CONNECTION_TIMEOUT");
			}
			else if(ownServer.loginStatus == (int)ID_loginStatus.LoginFail)
			{
				this.serverConnectionStatus = Language.Get("%%LOGIN_WRONG_PASSWORD");
			}
			else if(ownServer.loginStatus == (int)ID_loginStatus.Paused)
			{
				this.serverConnectionStatus = Language.Get("%%SERVER_ERROR_PAUSED");
			}
			else if(ownServer.loginStatus == (int)ID_loginStatus.LoginException)
			{
				this.serverConnectionStatus = Language.Get("%%DESCR_LOGIN_UNKNOWN_EXCEPTION_OTHER");
			}
			else
			{
				this.serverConnectionStatus = Language.Get("%%LOGIN_ERROR") + ": " + ownServer.loginStatus;
			}
		}
		else
		{
			this.serverConnectionStatus = string.Empty;
		}
	}
	
	/// <summary>
	/// Only used to get th messages body locally (cache message), usually messgae body was already downloaded
	/// because this command is only called when in message details view.. If data is only stored 
	/// as a header, full data is downloaded first
	/// </summary>
	public InboxMessageData GetInboxDataById(string reportId, bool fetchImmediately = true)
	{
		InboxMessageData data = null;
		
		if(downloadedInboxMessages.Contains(reportId))
		{
			for(int i= 0; i < inboxList.Count; i++)
			{
				if(inboxList[i].reportDBId == reportId)
				{
					if(inboxList[i].details.reportDBId == null || inboxList[i].details.reportDBId == string.Empty)
					{
						if(fetchImmediately)
						{
							ownServer.GetReportInfo(PlayerId(), reportId);
						}
					}
					else
					{
						data = inboxList[i];
					}
					break;
				}
			}
		}
		else if(fetchImmediately)
		{
			ownServer.GetReportInfo(PlayerId(), reportId);
		}
		
		return data;
	}
	
	/// <summary>
	/// Messages id's don't have to be any specific id ranges so this must be used always
	/// when there are headers filling the queue
	/// </summary>
	/// <param name='reportIds'>
	/// Report identifiers.
	/// </param>
	public void FetchMultipleInboxDataFromServer(string[] reportIds)
	{	//split the sizes max to N per read
		List<String> messages = new List<string>();
		for(int i = 0; i < reportIds.Length; i++)
		{
			messages.Add(reportIds[i]);
			if(messages.Count == maxInboxCount)
			{
				ownServer.GetReportInfo(PlayerId(), messages.ToArray());
				messages.Clear();
				messages = new List<string>();
			}
		}
		
		if(messages.Count > 0)
		{
			Log("Get last items: " + messages.Count);
			ownServer.GetReportInfo(PlayerId(), messages.ToArray());
		}
	}
	
	/// <summary>
	/// Gets the inbox headers by identifier.
	/// </summary>
	/// <returns>
	/// The inbox headers by identifier.
	/// </returns>
	/// <param name='reportId'>
	/// Report identifier.
	/// </param>
	public InboxMessageData GetInboxHeadersById(string reportId)
	{
		InboxMessageData data = null;
		for(int i= 0; i < inboxList.Count; i++)
		{
			if(inboxList[i].reportDBId == reportId)
			{
				data = inboxList[i];
				break;
			}
		}
		return data;
	}
	
	/// <summary>
	/// Gets the incoming headers by identifier.
	/// </summary>
	/// <returns>
	/// The incoming headers by identifier.
	/// </returns>
	/// <param name='reportId'>
	/// Report identifier.
	/// </param>
	public InboxMessageData GetIncomingHeadersById(string reportId)
	{
		InboxMessageData data = null;
		
		foreach(InboxMessageData inb in incomingAttackList)
		{
			if(inb.reportDBId == reportId)
			{
				data = inb;
				break;
			}
		}
		
		return data;
	}
	
	private void Log(string logstr)
	{
		if(this.logLevel == LogLevel.LogAll)
		{
			UnityEngine.Debug.Log(logstr);
		}
	}
	
	//Log warning
	private void LogWarning(string logstr)
	{
		if(this.logLevel <= LogLevel.LogWarning)
		{
			UnityEngine.Debug.LogWarning(logstr);
		}
	} 
	
	//Log error
	private void LogError(string logstr)
	{
		if(this.logLevel <= LogLevel.LogError)
		{
			UnityEngine.Debug.LogError(logstr);
		}
	} 
	
	/// <summary>
	/// Adds the world tile to cache.
	/// </summary>
	/// <returns>
	/// The world tile to cache.
	/// </returns>
	/// <param name='tile'>
	/// Tile.
	/// </param>
	/// <param name='tileObject'>
	/// Tile object.
	/// </param>
	/// <param name='timeStamp'>
	/// Time stamp.
	/// </param>
    public WorldTileData AddWorldTileToCache(WorldTile tile, Transform tileObject, UInt32 timeStamp)
    {
        WorldTileData cachedItem = new WorldTileData();

        cachedItem.tile_x = tile.x;
        cachedItem.tile_y = tile.y;
        cachedItem.type = tile.type;
        cachedItem.reference = tile.reference;
        cachedItem.tileObject = tileObject;
        cachedItem.timeStamp = timeStamp;
        
		fetchedWorldMapTiles.AddTileInfo(cachedItem, timeStamp);
        
        return cachedItem;
    }
	
	/// <summary>
	/// Removes from cache.
	/// </summary>
	/// <param name='x'>
	/// X.
	/// </param>
	/// <param name='y'>
	/// Y.
	/// </param>
	public void RemoveFromCache(ushort x, ushort y)
	{
		fetchedWorldMapTiles.Remove(x, y);
	}
    
	/// <summary>
	/// Updates the world tile in cache.
	/// </summary>
	/// <returns>
	/// The world tile in cache.
	/// </returns>
	/// <param name='tile'>
	/// Tile.
	/// </param>
	/// <param name='tileObject'>
	/// Tile object.
	/// </param>
	/// <param name='timeStamp'>
	/// Time stamp.
	/// </param>
    public WorldTileData UpdateWorldTileInCache(WorldTile tile, Transform tileObject, UInt32 timeStamp)
    {
        WorldTileData cachedItem = new WorldTileData();

        cachedItem.tile_x = tile.x;
        cachedItem.tile_y = tile.y;
        cachedItem.type = tile.type;
        cachedItem.reference = tile.reference;
        cachedItem.tileObject = tileObject;
        cachedItem.timeStamp = timeStamp;
        
		this.fetchedWorldMapTiles.UpdateTileInfo(cachedItem, timeStamp);
        
        return cachedItem;
    }
	
    /// <summary>
    /// Checks whether the cache-array has a tile-object assigned to it or not
    /// World map moves again and again forcing recreating the tiles
    /// </summary>
    /// <returns>
    /// <c>true</c> if the tile is cached.
    /// </returns>
    /// <param name='vec'>
    /// Tile position.
    /// </param>
    public bool HasTileObject(Vector2 vec)
    {
		return (fetchedWorldMapTiles.IndexOf(vec) >= 0);
    }
    
	/// <summary>
	/// Instantiates the tile cache parent.
	/// </summary>
	/// <returns>
	/// The tile cache parent.
	/// </returns>
	/// Just an arbitary reference object to scene to be used in the world map logic
    public GameObject InstantiateTileCacheParent()
    {
        if (this.worldTilesPlaceholder == null) { return null; }
        GameObject worldTilesParentObj = (GameObject)GameObject.Instantiate(this.townCacheParent);
        worldTilesParentObj.transform.parent = this.worldTilesPlaceholder.transform;
        return worldTilesParentObj;
    }
    
	/// <summary>
	/// Checks the and get world tiles.
	/// </summary>
	/// <returns>
	/// The and get world tiles.
	/// </returns>
	/// <param name='position'>
	/// Position.
	/// </param>
	public bool CheckAndGetWorldTiles(Vector2 position, bool goToFrontOfLine = false)
	{
		Log("GameEngine::CheckAndGetWorldTiles - x: " + position.x + ", y: " + position.y);
		bool updated = false;
		currentCenterInWorldMap = position;
        
		Vector2 getStartVector;
        getStartVector = new Vector2();
        
		getStartVector.x = position.x - position.x % worldTilesGetArea;
        
        getStartVector.y = position.y - position.y % worldTilesGetArea;
        if (getStartVector.x < 0)
		{
	      	getStartVector.x = 0;
		}
		if (getStartVector.y < 0)
		{
	      	getStartVector.y = 0;
		}
	    
      	if (getStartVector.x + (worldTilesGetArea /2) < position.x)
      	{
      		getStartVector.x += (worldTilesGetArea / 2);
      	}
      	
      	if (getStartVector.y + (worldTilesGetArea/2) < position.y)
      	{
      		getStartVector.y += (worldTilesGetArea / 2);
      	}
      	
      	Log("Get tiles start x: " + getStartVector.x + ", start y: " + getStartVector.y);
		Rect rangeRect = Rect.MinMaxRect(getStartVector.x - 40f, getStartVector.y - 20f, getStartVector.x + 40f, getStartVector.y + 40f);
      	
		getStartVector.x -= worldTilesGetArea;
        if (GetTranslatedTile(getStartVector, goToFrontOfLine)) { updated = true; } //1st fetch
                   
        getStartVector.y += worldTilesGetArea;
        if (GetTranslatedTile(getStartVector, goToFrontOfLine)) { updated = true; } //2nd
      
        getStartVector.x += worldTilesGetArea;
        if (GetTranslatedTile(getStartVector, goToFrontOfLine)) { updated = true; } //3rd
                
        getStartVector.x += worldTilesGetArea;
        if (GetTranslatedTile(getStartVector, goToFrontOfLine)) { updated = true; } //4th dude
                 
        getStartVector.y -= worldTilesGetArea;
        if (GetTranslatedTile(getStartVector, goToFrontOfLine)) { updated = true; } //5th
      
        getStartVector.y -= worldTilesGetArea;
        if (GetTranslatedTile(getStartVector, goToFrontOfLine)) { updated = true; } //6th
      
        getStartVector.x -= worldTilesGetArea;
        if (GetTranslatedTile(getStartVector, goToFrontOfLine)) { updated = true; } //7th
                
        getStartVector.x -= worldTilesGetArea;
        if (GetTranslatedTile(getStartVector, goToFrontOfLine)) { updated = true; } //8th
                 
        getStartVector.x += worldTilesGetArea;
        getStartVector.y += worldTilesGetArea;
        if (GetTranslatedTile(getStartVector, true)) { updated = true; } //CENTER
		
      	//Check cache for tiles near the players general location
      	fetchedWorldMapTiles.RefreshTiles(rangeRect);
      	
      	return updated;
	}
	
	/// <summary>
	/// Gets the town data
	/// </summary>
	/// <param name='x'>
	/// X.
	/// </param>
	/// <param name='y'>
	/// Y.
	/// </param>
	public void GetTownData(ushort x, ushort y)
	{
		this.ownServer.GetTownData(x, y);
	}
	
	/// <summary>
	/// Requests translated tile from cache.
	/// </summary>
	/// <returns>
	/// Session time stamp.
	/// </returns>
	/// <param name='vec'>
	/// Vector.
	/// </param>
	private bool GetTranslatedTile(Vector2 vec, bool goToFrontOfLine = false)
	{
		Log("GameEngine::GetTranslatedTile - get vector: " + vec);
		bool updated = false;
		uint timeStamp = 0;
		WorldTileData data;
		data = fetchedWorldMapTiles.GetTimeStamp((ushort)vec.x, (ushort)vec.y, ref timeStamp);
		
        if (timeStamp == 0 || RemainingTime(timeStamp) < -60)
        {
			updated = true;
			
			ownServer.GetWorldTiles((ushort)vec.x, (ushort)vec.y, timeStamp, goToFrontOfLine);
			//timeout -60 hack, request from next higher range just in case if
			//server side and client side timestamps and/or time goes out of synce
			//get player interraction overrides this and is an exception
			if(data != null)
			{
				data.timeStamp = gameTime.GetServerTicks();
			}
        }
        
        Log("GameEngine::GetTranslatedTile - time stamp = " + timeStamp);
        return updated;
	}
	
	/// <summary>
	/// Gets the player rank.
	/// </summary>
	/// <returns>
	/// The player rank.
	/// </returns>
	/// <param name='start'>
	/// Start.
	/// </param>
	/// <param name='limit'>
	/// Limit.
	/// </param>
	public int GetPlayerRank(EnumRanksSort filter, int start, byte limit, bool goToFrontOfLine = false)
	{
		rankStartIndex = start;
		getNextRanks = false;
		
		//allow only get limited loot positions from server
		if(filter == EnumRanksSort.g_RANKS_SORT_LOOT)
		{
			if(start + limit > lootRankLimit)
			{
				if(lootRankLimit - start > 0)
				{
					ownServer.PlayerRanksGet(playerData.playerId, (ushort)rankStartIndex, (byte)(lootRankLimit - start), filter, goToFrontOfLine);
					return (lootRankLimit-start);
				}
			}
			else
			{
				ownServer.PlayerRanksGet(playerData.playerId, (ushort)rankStartIndex, limit, filter, goToFrontOfLine);
				return limit;
			}
		}
		else
		{
			ownServer.PlayerRanksGet(playerData.playerId, (ushort)rankStartIndex, limit, filter, goToFrontOfLine);
			return limit;
		}
		return 0;
	}
	
	/// <summary>
	/// Gets the player rank.
	/// </summary>
	/// <param name='filter'>
	/// Filter.
	/// </param>
	/// <param name='limit'>
	/// Limit.
	/// </param>
	public void GetPlayerRank(EnumRanksSort filter, byte limit, bool goToFrontOfLine = false)
	{
		rankStartIndex = 0;
		getNextRanks = false;
		ownServer.PlayerRanksGet(playerData.playerId, (ushort)rankStartIndex, limit, filter, goToFrontOfLine);
	}
	
	/// <summary>
	/// Gets the player rank.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	/// <param name='filter'>
	/// Filter.
	/// </param>
	/// <param name='limit'>
	/// Limit.
	/// </param>
	public void GetPlayerRank(uint id, EnumRanksSort filter, byte limit, bool goToFrontOfLine = false)
	{
		getNextRanks = false;
		ownServer.PlayerRanksGet(id, 0, limit, filter, goToFrontOfLine);
	}
	
	/// <summary>
	/// Handles the rank message.
	/// </summary>
	/// <param name='message'>
	/// Message.
	/// </param>
	private void HandleRankMessage(PlayerRanksJSONMessage message)
	{
		this.LogError("GameEngine::HandleRankMessage - message: " + message + ", ranks fetched: " + message.returnedItemCount + ", error: " + message.errorId);
		int loadCount = -1;
		if(int.TryParse(message.returnedItemCount.ToString(), out loadCount) 
			&& loadCount == maxRankCount && getNextRanks)
		{
			Log("GameEngine::HandleRankMessage - get more ranks: " + rankStartIndex);
			getNextRanks = false;
			ownServer.PlayerRanksGet(playerData.playerId, (ushort)(message.rankPopulation-5), maxRankCount, EnumRanksSort.g_RANKS_SORT_POPULATION, false);
		}
		
		if(playerRankMessageEvent != null && message.returnedItemCount > 0)
		{
			playerRankMessageEvent(message);
		}
	}
	
	/*
	 * 
	 * SetMessageRead
	 * - Set message read on inbox message list
	 * 
	 * Created: 25.06.2012
	 * 
	 */
	public void SetMessageRead(string id, bool internalOnly = false)
	{
		for(int i = 0; i < inboxList.Count; i++)
		{
			InboxMessageData data = inboxList[i];
			
			if(data.reportDBId == id && data.read == 0)
			{
				data.read = 1;
				if(!internalOnly)
				{
					if(id.IndexOf(dummyMsgId) < 0)
					{
						//send read state to server unless the message is a local dummy
						ownServer.ReportUpdate(this.PlayerId(), id, 0);
					}
				}
				else
				{	//some messages need to be marked read locally only
					//called when receiving messages from the game in  various
					//other cases than read from inbox per se
					InboxMessageData fullData = GetInboxHeadersById(id);
					if(fullData != null)
					{
						fullData.read = 1;
						if(messageSetToReadEvent != null)
						{
							messageSetToReadEvent(fullData);
						}
					}
				}
				break;
			}
		}
		
		//raise new inbox message event delayed to avoid problems
		CancelInvoke("CallNewInboxEvent");
		Invoke("CallNewInboxEvent", 0.2f);
	}
	
	private void CallNewInboxEvent()
	{
		if(newInboxMessageEvent != null)
		{
			newInboxMessageEvent();
		}
	}
	
	/// <summary>
	/// Sends the private message.
	/// </summary>
	/// <returns>
	/// The private message.
	/// </returns>
	/// <param name='receiver'>
	/// Receiver.
	/// </param>
	/// <param name='message'>
	/// Message.
	/// </param>
	public void SendPrivateMessage(String receiver, uint receiverId, String message, string dummyId = "")
	{
		this.LogError("GameEngine::SendPrivateMessage, receiver: " + receiver + ", message: " + message);
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(message); 
		string encodedmessage = Convert.ToBase64String(bytes); 
		
		//remove previous dummy message is this is a box update
		if(dummyId != string.Empty)
		{
			this.RemoveMessage(dummyId, false);
		}
		
		InboxMessageData newData = new InboxMessageData();
		//message header
		newData.reportType = 100;
		newData.read = 1;
		
		newData.reportDBId = dummyMsgId + dummyMsgCount;
		newData.receiverId = receiverId;
		newData.receiverName = receiver;
		newData.senderId = PlayerId();
		newData.senderName = this.playerData.playerName;
		newData.archived = false;
		newData.time = this.gameTime.GetServerTicks();
		
		newData.details.messageInfo.messageBody = message;
		
		//message content
		newData.details.reportType = 100;
		newData.details.read = 1;
		newData.details.reportDBId =  dummyMsgId + dummyMsgCount;
		newData.details.receiverId = receiverId;
		newData.details.receiverName = receiver;
		newData.details.senderId = this.PlayerId();
		newData.details.senderName = this.playerData.playerName;
		newData.details.time = gameTime.GetServerTicks();
		
		//imitate server message behaviour, send dummy message object throught the message chain
		List<InboxMessageData> message_headers = new List<InboxMessageData>();
		message_headers.Add(newData);
		
		//fix dummy message send behaviour
		this.inboxList.Insert(0, newData);
		
		if(messageDataReceived != null)
		{
			messageDataReceived(message_headers.ToArray());
		}
		
		dummyMsgCount++;
		ownServer.P2PMessageSend(this.PlayerId(), receiverId, encodedmessage);
	}
	
	public void SendCoalitionMessage(String receiver, String message, string dummyId = "")
	{
		this.LogError("GameEngine::SendCoalitionMessage, receiver: " + receiver + ", message: " + message);
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(message); 
		string encodedmessage = Convert.ToBase64String(bytes); 
		
		//remove previous dummy message is this is a box update
		if(dummyId != string.Empty)
		{
			this.RemoveMessage(dummyId, false);
		}
		
		InboxMessageData newData = new InboxMessageData();
		//message header
		newData.reportType = 110;
		newData.read = 1;
		
		newData.reportDBId = dummyMsgId + dummyMsgCount;
		newData.receiverId = playerData.coalitionId;
		newData.receiverName = receiver;
		newData.senderId = PlayerId();
		newData.senderName = this.playerData.playerName;
		newData.archived = false;
		newData.time = this.gameTime.GetServerTicks();
		
		//content
		newData.details.coalitionMessageInfo.messageBody = message;
		newData.details.coalitionMessageInfo.coalitionId = this.playerData.coalitionId;
		
		//message content
		newData.details.reportType = 110;
		newData.details.read = 1;
		newData.details.reportDBId =  dummyMsgId + dummyMsgCount;
		newData.details.receiverId = this.playerData.coalitionId;
		newData.details.receiverName = receiver;
		newData.details.senderId = this.PlayerId();
		newData.details.senderName = this.playerData.playerName;
		newData.details.time = gameTime.GetServerTicks();
		
		//imitate server message behaviour, send dummy message object throught the message chain
		List<InboxMessageData> message_headers = new List<InboxMessageData>();
		message_headers.Add(newData);
		
		//fix dummy message send behaviour
		this.inboxList.Insert(0, newData);
		
		if(messageDataReceived != null)
		{
			messageDataReceived(message_headers.ToArray());
		}
		
		dummyMsgCount++;
		ownServer.CoalitionMessageSend(this.playerData.coalitionId, this.PlayerId(), encodedmessage);
	}
	
	/*
	 * 
	 * IsMyArmy()
	 * - Is player currently inspecting his/her castle or another person's castle
	 * 
	 * Created: 14.02.2012
	 * 
	 */
	public bool IsMyTown()
	{
		bool isMyTown = worldTownEngine.currentPlayerCityIndex != 0 ? worldTownEngine.IsOwnTown(currentTownX, currentTownY) : (currentTownX == this.CurrentOwnX() && currentTownY == this.CurrentOwnY());
		return isMyTown;
	}
	
	/*
	 * 
	 * GetHeroDetails()
	 * - Find out details of one hero
	 * 
	 * Created: 07.03.2012
	 * 
	 */
	public HeroDetails GetHeroDetails(ushort id)
	{
		return this.gameObject.GetComponent<HeroEngine>().GetHeroDataById(id);
	}
	
	/// <summary>
	/// Zooms to block
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void ZoomToBlock(int id)
	{
		GameObject village 		= GameObject.FindGameObjectWithTag("Village");
		Transform buildings		= village.transform.FindChild("BuildingSite1");
		
		for(int i = 0; i < buildings.childCount; i++)
		{
			BuildingBehavior building = buildings.GetChild(i).GetComponent<BuildingBehavior>();
			if(building != null)
			{
				this.LogError("ZoomToBlock - details not null");
				if(building.blockIdNumber == id)
				{
					this.LogError("ZoomToBlock - details not null, block id matches");
					building.ZoomIn();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Opens the error dialog.
	/// </summary>
	/// <param name='error'>
	/// Error.
	/// </param>
	public void OpenErrorDialog(string error)
	{
		uiManager.LaunchErrorDialog(error);
		if(this.errorOccured != null)
		{
			this.errorOccured(error);
		}
	}
	
	/// <summary>
	/// Sets the message archived.
	/// </summary>
	/// <param name='reportId'>
	/// Report Id.
	/// </param>
	/// <param name='archived'>
	/// If set to <c>true</c> archived.
	/// </param>
	public void SetMessageArchived(string reportId, bool archived)
	{
		bool isMissionProgress = false;
		
		for(int i = 0; i < inboxList.Count; i++)
		{
			InboxMessageData data = inboxList[i];
			if(data.reportDBId == reportId)
			{
				if(data.reportType == 17 || data.reportType == 15 || data.reportType == 16)
				{
					isMissionProgress = true;
					//mission progress reports aren't to be archved so skip this event
					break;
				}
				
				data.archived = archived;
				
				if(messageDataReceived != null)
				{
					InboxMessageData[] messageData = new InboxMessageData[1];
					messageData[0] = data;
					messageDataReceived(messageData);
				}
				break;
			}
		}
		
		if(archived)
		{
			//don't send anything if just modifying dummy data
			if(reportId.IndexOf(dummyMsgId) < 0 && !isMissionProgress)
			{
				ownServer.ReportUpdate(this.PlayerId(), reportId, 1);
			}
		}
		else
		{
			//don't send anything if just modifying dummy data
			if(reportId.IndexOf(dummyMsgId) < 0 && !isMissionProgress)
			{
				ownServer.ReportUpdate(this.PlayerId(), reportId, 3);//2 = changing state, 3 = unsetting archived
			}
		}
	}
	
	public delegate void TownStateChanged(EnumTownStateIds state);
	/// <summary>
	/// Occurs when the state of the own town changed.
	/// </summary>
	public event TownStateChanged townStateChangedEvent;
	
	/// <summary>
	/// Sets the town state.
	/// </summary>
	/// <param name='state'>
	/// State.
	/// </param>
	public void SetTownState(EnumTownStateIds state)
	{
		this.LogError("SetTownState - " + state);
		if(this.IsMyTown())
		{
			currentState = state;
			if(this.townStateChangedEvent != null)
			{
				this.townStateChangedEvent(state);
			}
		}
	}
	
	public delegate void ScoutingActiveChanged(bool active);
	/// <summary>
	/// Occurs when scouting active changed.
	/// </summary>
	public event ScoutingActiveChanged scoutingActiveChangedEvent;
	
	/// <summary>
	/// Scoutings the status changed.
	/// </summary>
	/// <param name='active'>
	/// If set to <c>true</c> active.
	/// </param>
	public void ScoutingStatusChanged(bool active)
	{
		scoutingInProgress = active;
		if(scoutingActiveChangedEvent != null)
		{
			scoutingActiveChangedEvent(active);
		}
	}
	
	/// <summary>
	/// Adds the error message.
	/// </summary>
	/// <param name='message'>
	/// Message.
	/// </param>
	public void AddErrorMessage(string message)
	{
		errorMessages.Insert(0, message);
		if(errorMessages.Count > maxInboxCount)
		{
			errorMessages.RemoveAt(errorMessages.Count-1);
		}
	}
	
	/// <summary>
	/// Adds the latency time.
	/// </summary>
	/// <param name='time'>
	/// Time.
	/// </param>
	public void AddLatencyTime(DateTime time)
	{
		lastTenTimes.Add(System.DateTime.Now.Subtract(time));
		if(lastTenTimes.Count > 10)
		{
			lastTenTimes.RemoveAt(0);
		}
	}
	
	public delegate void TopLefthintsVisibleChanged(bool visible);
	/// <summary>
	/// Occurs when top lefthints visibility changed.
	/// </summary>
	public event TopLefthintsVisibleChanged topLefthintsVisibleChangedEvent;
	
	/// <summary>
	/// Tops the left hints visibility.
	/// </summary>
	/// <param name='visible'>
	/// If set to <c>true</c> visible.
	/// </param>
	public void TopLeftHintsVisibility(bool visible)
	{
		if(this.topLefthintsVisibleChangedEvent != null)
		{
			this.topLefthintsVisibleChangedEvent(visible);
		}
	}
	
	/// <summary>
	/// Gets the player card info.
	/// </summary>
	/// <param name='playerId'>
	/// Player identifier.
	/// </param>
	public void GetPlayerCardInfo(uint playerId)
	{
		ownServer.PlayerInfosGet(playerId);
	}
	
	/// <summary>
	/// Sets my description.
	/// </summary>
	/// <param name='description'>
	/// Description.
	/// </param>
	public void SetMyDescription(string description)
	{
		//encode personal description
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(description); 
           description = Convert.ToBase64String(bytes); 
		
		ownServer.PlayerInfosSet(this.PlayerId(), description, string.Empty);
	}
	
	/// <summary>
	/// set my caster vs defender mod info
	/// </summary>
	/// <param name='description'>
	/// Description.
	/// </param>
	public void SetMyModInfo(string description)
	{
		
		ownServer.PlayerInfosSet(this.PlayerId(), string.Empty, description);
	}
	
	/// <summary>
	/// Gets the other player data.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void GetOtherPlayerData(uint id, bool goToFrontOfLine = false)
	{
		ownServer.PlayerOthersDataGet(id, goToFrontOfLine);
	}
	
	/// <summary>
	/// Gets the town info.
	/// </summary>
	/// <param name='x'>
	/// X.
	/// </param>
	/// <param name='y'>
	/// Y.
	/// </param>
	/// <param name='owner'>
	/// Owner.
	/// </param>
	public void GetTownInfo(ushort x, ushort y, uint owner)
	{
		ownServer.GetTownInfo(x, y, owner);
	}
	
	/// <summary>
	/// Gets the town infos.
	/// </summary>
	/// <param name='towns'>
	/// Towns.
	/// </param>
	/// <param name='owner'>
	/// Owner.
	/// </param>
	public void GetTownInfos(Vector2[] towns, uint owner)
	{
		ownServer.GetTownInfos(towns, owner);
	}
	
	/// <summary>
	/// Requests the transition.
	/// </summary>
	/// <param name='fadeIn'>
	/// If set to <c>true</c> fade in.
	/// </param>
	public void RequestTransition(bool fadeIn)
	{
		if(this.transitionRequestedEvent != null)
		{
			this.transitionRequestedEvent(fadeIn);
		}
	}
	
	/// <summary>
	/// Opens the map to location.
	/// </summary>
	/// <param name='x'>
	/// X.
	/// </param>
	/// <param name='y'>
	/// Y.
	/// </param>
	/// <param name='ownerId'>
	/// Owner identifier.
	/// </param>
	public void OpenMapToLocation(ushort x, ushort y, uint ownerId, bool goToFrontOfLine, bool skipTownInfo = false)
	{
		this.LogError("GameEngine::OpenMapToLocation - x: " + x + ", y: " + y + ", owner: " + ownerId);
		if(this.currentLevel == (int)Levels.Village)
		{//-> fade in, fade out
			this.currentTransitionChanger.fadeOutCompletedEvent += HandlefadeOutCompletedEventOpenMapToLocation;
		}
		
		this.currentTownOwnerId = ownerId;
		this.currentGoToFrontOfLine = goToFrontOfLine;
		
		//map should now be focused to the target town, open the dialog
		isCreatureZoomedIn = false;
		this.currentTownX = x;
		this.currentTownY = y;
		uiManager.ClearAllDialogs();
		
		
		this.launchCityDialogUponStart = skipTownInfo ? false : true;
		
		//transition fade out active from town view
		if(this.currentLevel == (int)Levels.Village)
		{
			if(this.transitionRequestedEvent != null)
			{
				this.transitionRequestedEvent(true);
			}
		}
		//transition in active from other scene,load world
		else
		{
			this.HandlefadeOutCompletedEventOpenMapToLocation();
		}
	}
	
	private void HandlefadeOutCompletedEventOpenMapToLocation()
	{
		this.LogError("GameEngine::HandlefadeOutCompletedEventOpenMapToLocation");
		
		this.currentTransitionChanger.fadeOutCompletedEvent -= HandlefadeOutCompletedEventOpenMapToLocation;
		
		fadeOutWhenWorldMapReady = false;
		
		if(this.currentLevel != (int)Levels.World)
		{
			//load world map and center to location
			//GO to City button pressed (load level)
			LoadWorldMap();
			uiManager.RemoveCurrentDialog(true);
		}
		else
		{	//scout button pressed (level already loaded)
			if(WorldMapEngine.Instance() != null)
			{
				WorldMapEngine.Instance().MoveCameraToLocation(currentTownX, currentTownY, true);
				uiManager.RemoveCurrentDialog(true);
			}
		}
		
		if(launchCityDialogUponStart)
		{
		//request tiles	twice, because otherwise it wont appear until manually
		//closing and reopening the world map
			ownServer.GetSingleWorldTiles((ushort)this.currentTownX, (ushort)this.currentTownY);
			CheckAndGetWorldTiles(new Vector2((ushort)this.currentTownX, (ushort)this.currentTownY));
		}
		else
		{
			if(!CheckAndGetWorldTiles(new Vector2((ushort)this.currentTownX, (ushort)this.currentTownY), this.currentGoToFrontOfLine))
			{
				fadeOutWhenWorldMapReady = true;
			}
		}
		
	}
	
	public void GetSingleWorldTile(ushort x, ushort y)
	{
		ownServer.GetSingleWorldTiles(x, y);
	}
	
	/// <summary>
	/// Gets the name of the alliance.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void GetCoalitionName(ushort id, bool goToFrontOfLIne = false)
	{
		ownServer.CoalitionNameGet(id, goToFrontOfLIne);
	}
	
	/// <summary>
	/// Gets the name of the coalition.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void GetCoalitionNames(ushort[] id)
	{
		ownServer.CoalitionNamesGet(id);
	}
	
	/// <summary>
	/// Gets the coalition info.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void GetCoalitionInfo(ushort id)
	{
		ownServer.CoalitionInfosGet(id);
	}
	
	/// <summary>
	/// Gets the coalition members.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void GetCoalitionMembers(ushort id)
	{
		Log("GameEngine::GetCoalitionMembers - id: " + id);
		ownServer.CoalitionMemberListGet(id);
	}
	
	/// <summary>
	/// Gets the Coalition data.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void GetCoalitionData(ushort id)
	{
		ownServer.CoalitionDataGet(id);
	}
	
	/// <summary>
	/// Creates the new coalition.
	/// </summary>
	/// <param name='name'>
	/// Name.
	/// </param>
	public void CreateNewCoalition(string name, string description)
	{
		desiredCoalitionName = name;
		byte[] bytes 	= System.Text.Encoding.UTF8.GetBytes(description); 
        desiredCoalitionDescription = Convert.ToBase64String(bytes); 
		ownServer.CoalitionNew();
	}
	
	/// <summary>
	/// Leaves the coalition.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	/// <param name='playerId'>
	/// Player identifier.
	/// </param>
	public void LeaveCoalition(ushort id, uint playerId)
	{
		ownServer.CoalitionMemberRemove(id, playerId);
		//clean any coalition messages from player's inbox
		if(this.PlayerDetails().playerId == playerId)
		{
			for(int i = 0; i < inboxList.Count; i++)
			{
				if(inboxList[i].reportType == 110)
				{
					inboxList.RemoveAt(i);
					i--;
				}
			}
			
		}
	}
	
	/// <summary>
	/// Sets the name of the coalition.
	/// </summary>
	/// <param name='name'>
	/// Name.
	/// </param>
	public void SetCoalitionName(string name)
	{
		if(name != string.Empty)
		{
			ownServer.CoalitionNameSet(this.PlayerId(), this.PlayerDetails().coalitionId, name);
		}
	}
	
	/// <summary>
	/// Sets the coalition description.
	/// </summary>
	/// <param name='description'>
	/// Description.
	/// </param>
	public void SetCoalitionDescription(string description)
	{
		if(description != string.Empty)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(description); 
			description = Convert.ToBase64String(bytes); 
			ownServer.CoalitionInfosSet(this.PlayerId(), this.PlayerDetails().coalitionId, description);
		}
	}
	
	/// <summary>
	/// Launches the alliance page.
	/// </summary>
	/// <param name='id'>
	/// Coalition identifier.
	/// </param>
	public void LaunchAlliancePage(ushort id = 10000)
	{
		this.LogError("GameEngine::LaunchAlliancePage");
		uiManager.LaunchCoalitionsDialog(id);
	}
	
	/// <summary>
	/// Gets the names of the player.
	/// </summary>
	/// <param name='ids'>
	/// Identifiers.
	/// </param>
	public void GetPlayerNames(uint[] ids)
	{
		ownServer.GetPlayerName(ids);
	}
	
	/// <summary>
	/// Removes the first deputy.
	/// </summary>
	public void RemoveFirstDeputy()
	{
		this.LogError("GameEngine::RemoveFirstDeputy");
		ownServer.CoalitionLeaderSet(playerData.coalitionId, 1, 0);
	}
	
	/// <summary>
	/// Removes the seconds deputy.
	/// </summary>
	public void RemoveSecondsDeputy()
	{
		this.LogError("GameEngine::RemoveSecondsDeputy");
		ownServer.CoalitionLeaderSet(playerData.coalitionId, 2, 0);
	}
	
	/// <summary>
	/// Adds the player to deputy1.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void AddPlayerToDeputy1(uint id)
	{
		this.LogError("GameEngine::AddPlayerToDeputy1");
		ownServer.CoalitionLeaderSet(playerData.coalitionId, 1, id);
	}
	
	/// <summary>
	/// Adds the player to deputy2.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void AddPlayerToDeputy2(uint id)
	{
		this.LogError("GameEngine::AddPlayerToDeputy2");
		ownServer.CoalitionLeaderSet(playerData.coalitionId, 2, id);
	}
	
	/// <summary>
	/// Sets to leader.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void SetToLeader(uint id)
	{
		this.LogError("GameEngine::SetToLeader");
		ownServer.CoalitionLeaderSet(playerData.coalitionId, 0, id);
	}
	
	/// <summary>
	/// Modifys the alliance members.
	/// </summary>
	/// <param name='playerId'>
	/// Player identifier.
	/// </param>
	/// <param name='invite'>
	/// If set to <c>true</c> invite.
	/// </param>
	public void ModifyAllianceMembers(uint playerId, bool invite)
	{
		if(invite)
		{
			ownServer.CoalitionPlayerInvite(playerData.coalitionId, playerId);
		}
		else
		{
			ownServer.CoalitionMemberRemove(playerData.coalitionId, playerId);
		}
	}
	
	/// <summary>
	/// Accepts the alliance invitation.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	/// <param name='reportId'>
	/// Report identifier.
	/// </param>
	public void AcceptAllianceInvitation(ushort id, string reportId)
	{
		RemoveMessage(reportId, true);
		ownServer.CoalitionPlayerJoin(id, PlayerId());
	}
	
	/// <summary>
	/// Gets the coalition rank.
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	/// <param name='coalitionId'>
	/// Coalition identifier.
	/// </param>
	/// <param name='filter'>
	/// Filter.
	/// </param>
	/// <param name='limit'>
	/// Limit.
	/// </param>
	public void GetCoalitionRank(ushort index, ushort coalitionId, EnumRanksSort filter, byte limit, bool goToFrontOfLine = false)
	{
		ownServer.CoalitionRanksGet(coalitionId, this.PlayerId(), index, limit, filter, goToFrontOfLine);
	}
	
	/// <summary>
	/// Gets the coalition enemies.
	/// </summary>
	/// <param name='coalitionId'>
	/// Coalition identifier.
	/// </param>
	public void GetCoalitionEnemies(ushort coalitionId)
	{
		ownServer.CoalitionWarStatesGet(coalitionId);
	}
	
	public void CoalitionDeclareWar(ushort id)
	{
		ownServer.CoalitionWarDeclare(this.PlayerDetails().coalitionId, id);
	}
	
	/// <summary>
	/// Removes the message.
	/// </summary>
	/// <param name='reportId'>
	/// Report identifier.
	/// </param>
	public void RemoveMessage(string reportId, bool onlyLocally = false)
	{
		//remove message from local inbox
		LogError("GameEngine::RemoveMessage - reportId: " + reportId);
		
		for(int i = 0; i < inboxList.Count; i++)
		{
			if(inboxList[i].reportDBId == reportId)
			{
				this.RemoveMessageFromCache(inboxList[i]);
				
				if(this.messageRemoved != null)
				{
					this.messageRemoved(inboxList[i].reportDBId);
				}
				
				inboxList.RemoveAt(i);
				downloadedInboxMessages.Remove(reportId);
				
				break;
			}
		}
		
		if(!onlyLocally)
		{	//Delete inbox message always
			if (reportId.IndexOf(dummyMsgId) < 0)
			{
				LogError("GameEngine::RemoveMessage - Delete report, id: " + reportId);
				ownServer.ReportUpdate(this.PlayerId(), reportId, 2);
			}
			else
			{
				LogError("GameEngine::RemoveMessage - do not send delete for dummy");
			}
		}		
	}
	
	/// <summary>
	/// Removes message from cache directly, usually withouth fetching messages from internet
	/// </summary>
	/// <param name='data'>
	/// Data.
	/// </param>
	public void RemoveMessageFromCache(InboxMessageData data)
	{
		//remove id from indexes aswell
		string rawString = PlayerPrefs.GetString("MessagingCacheIds", string.Empty);
		rawString = rawString.Replace(data.reportDBId, string.Empty);
		rawString = rawString.Replace("||", "|");
		PlayerPrefs.SetString("MessagingCacheIds", rawString);
		//data
		PlayerPrefs.DeleteKey(data.reportDBId);
		
		//calculate and store memory optimization variable for cache strings
		messageCacheIdsTotalBytes = 0;
		byte[] bytes = new byte[rawString.Length * sizeof(char)];
		System.Buffer.BlockCopy(rawString.ToCharArray(), 0, bytes, 0, bytes.Length);
		messageCacheIdsTotalBytes += (long)bytes.Length;
		
		//remove total cache count, because item will be removed
		MemoryStream ms = new MemoryStream();
		BinaryFormatter bf = new BinaryFormatter();
		bf.Serialize(ms, data);
		messageCacheTotalBytes -= ms.Length;
	}
	
	/// <summary>
	/// Removes the coalition message.
	/// </summary>
	/// <param name='coalitionId'>
	/// Coalition identifier.
	/// </param>
	/// <param name='reportId'>
	/// Report identifier.
	/// </param>
	public void RemoveCoalitionMessage(ushort coalitionId, string reportId)
	{
		RemoveMessage(reportId);
		if(reportId.IndexOf(dummyMsgId) < 0)
		{
			ownServer.CoalitionMessageRemove(coalitionId, this.PlayerId(), reportId);
		}
	}
	
	/// <summary>
	/// Gets all coalition messages.
	/// </summary>
	public void GetAllCoalitionMessages()
	{
		this.coalitionMessagesStartIndex = 0;
		ownServer.CoalitionMessageHeadersGet(this.playerData.coalitionId, this.playerData.playerId, coalitionMessagesStartIndex, coalitionMessagesTimestamp);
		
		if(coalitionMessagesReceivedEvent != null)
		{
			coalitionMessagesReceivedEvent(this.coalitionInboxList.ToArray());
		}
	}
	
	/// <summary>
	/// Removes the coalition message.
	/// </summary>
	/// <param name='reportId'>
	/// Report identifier.
	/// </param>
	public void RemoveCoalitionMessage(string reportId)
	{
		//does not remvoefrom local inbox
		this.LogError("GameEngine::RemoveCoalitionMessage - id: " + reportId);
		pendingRemovedCoalitionMessageid = reportId;
		ownServer.CoalitionMessageRemove(playerData.coalitionId, playerData.playerId, reportId);
		if(messageRemoved != null)
		{
			messageRemoved(reportId);
		}
	}
	
	/// <summary>
	/// Sets the coalition highlight identifier.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void SetCoalitionHighlightId(ushort id)
	{
		if(id != _coalitionHighlightId)
		{
			this._coalitionHighlightId = id;
		}
		else
		{
			this._coalitionHighlightId = 10000;
		}
		
		PlayerPrefs.SetInt("coalitionHightlightId", (int)this._coalitionHighlightId);
		
		if(this.coalitionHightlightIdChangedEvent != null)
		{
			this.coalitionHightlightIdChangedEvent(this._coalitionHighlightId);
		}
	}

	/// <summary>
	/// Gets the trade items.
	/// </summary>
	/// <param name='filter'>
	/// Filter.
	/// </param>
	/// <param name='action'>
	/// Action.
	/// </param>
	public void GetTradeItems(ushort filter, ushort action, uint starIndex, uint filterUid = 0)
	{
		ownServer.TradeItemsGet(this.PlayerId(), CurrentOwnX(), CurrentOwnY(), filterUid, filter, action, starIndex);
	}
	
	/// <summary>
	/// Sends the trade transaction.
	/// </summary>
	/// <param name='action'>
	/// Action.
	/// </param>
	/// <param name='itemId'>
	/// Item identifier.
	/// </param>
	public void SendTradeTransaction(ushort action, string itemId)
	{
		ownServer.TradeOfferAccept(this.PlayerId(), CurrentOwnX(), CurrentOwnY(), itemId);
	}
	
	/// <summary>
	/// Sends the sell transaction.
	/// </summary>
	/// <param name='itemType'>
	/// Item type.
	/// </param>
	/// <param name='amount'>
	/// Amount.
	/// </param>
	/// <param name='price'>
	/// Price.
	/// </param>
	public void SendSellTransaction(ushort itemType, uint amount, uint price)
	{
		ownServer.TradeOfferSell(this.PlayerId(), CurrentOwnX(), CurrentOwnY(), itemType, amount, price);
	}
	
	/// <summary>
	/// Sends the cancel transaction.
	/// </summary>
	/// <param name='itemId'>
	/// Item identifier.
	/// </param>
	public void SendCancelTransaction(string itemId)
	{
		ownServer.TradeOfferCancel(this.PlayerId(), CurrentOwnX(), CurrentOwnY(), itemId);
	}
	
	/// <summary>
	/// warcaster move view enabled setting
	/// </summary>
	public static bool warcasterUnderControl= false;
	public static bool scoutingInProgress = false;
	
	/// <summary>
	/// Warcasters the control enabled.
	/// </summary>
	/// <param name='enabled'>
	/// Enabled.
	/// </param>
	public void WarcasterControlEnabled(bool enabled)
	{
		//shut down joystick if mode is off, as desktop platform api does 
		//send mouse events out of screen (possible bug in Unity/Joystick/SDK)
		//even if mouse is inside of screa (center/etc)
		warcasterUnderControl = enabled;
		if(!enabled && joystickInstance != null)
		{
			Destroy(joystickInstance);
		}
		
		if(enabled)
		{
			joystickInstance = (GameObject)Instantiate(joystickPrefab);
		}

		if(warcasterControlModeChangedEvent != null)
		{
			warcasterControlModeChangedEvent();
		}
	}
	
	/// <summary>
	/// Sets the camera panning boundaries
	/// </summary>
	/// <param name='isForWalk'>
	/// Is for walk.
	/// </param>
	public void SetBoundaries(bool isForWalk)
	{
		GameObject walkboundaries 	= GameObject.FindGameObjectWithTag("BoundariesWalk");
		for(int i = 0; i < walkboundaries.transform.childCount; i++)
		{
			walkboundaries.transform.GetChild(i).gameObject.SetActive(isForWalk);
		}
		
		GameObject scoutboundaries	= GameObject.FindGameObjectWithTag("BoundariesScout");
		for(int i = 0; i < scoutboundaries.transform.childCount; i++)
		{
			scoutboundaries.transform.GetChild(i).gameObject.SetActive(!isForWalk);
		}
	}
	
	/// <summary>
	/// Launches battle visualization
	/// </summary>
	/// <param name='reportId'>
	/// Report identifier.
	/// </param>
	public void LaunchBattleVisualization(string reportId)
	{
		GameObject battlefieldCam 	= GameObject.FindGameObjectWithTag("BattlefieldCameraPosition");
		GameObject zoomCam			= GameObject.FindGameObjectWithTag("ZoomInCamera");
		zoomCam.GetComponent<ZoomInBehaviour>().ZoomIn(battlefieldCam.transform.position, 
				battlefieldCam.transform.rotation,
				65535,
				false);
		
		battleViewInstance = uiManager.OpenBattleView();
		battleViewInstance.SetBattleDetailsId(reportId);
		this.ownServer.GetReportInfoLong(this.PlayerId(), reportId);

		this.launchBattleViewOnLoad = false;
	}
	
	/// <summary>
	/// Refreshes all town data
	/// </summary>
	public void RefreshAllTownData()
	{
		this.ownServer.PlayerSessionRefresh(this.PlayerId());
		this.refreshDataAfterBattleView = true;
	}
	
	public void QuickZoomInComing()
	{
		if(this.quickZoomInComingIsComingEvent != null)
		{
			this.quickZoomInComingIsComingEvent();
		}
	}
	
	/// <summary>
	/// Forces the world map arrows visible.
	/// </summary>
	/// <param name='visible'>
	/// If set to <c>true</c> visible.
	/// </param>
	public void ForceWorldMapArrowsVisible(bool visible)
	{
		if(this.forceWorldMapArrowsEvent != null)
		{
			this.forceWorldMapArrowsEvent(visible);
		}
	}
	
	/// <summary>
	/// Saves the message to cache.
	/// </summary>
	/// <param name='header'>
	/// Header.
	/// </param>
	private void SaveMessageToCache(InboxMessageData header)
	{
		DateTime now = DateTime.Now;
		if(header == null)
		{
			LogError("GameEngine::SaveMessageToCache, NULL HEADER, CAN'T BE SAVED");
			return;
		}
		
		this.Log("GameEngine::SaveMessageToCache, id: " + header.reportDBId + ", cacheEmptyWhenLoaded: " + cacheEmptyWhenLoaded);
		
		if(header.reportDBId == string.Empty)
		{
			this.LogError("GameEngine::SaveMessageToCache - EMPTY REPORT ID");
		}
		
		//don't use cache prior to all historic messages are received
		if(!cacheEmptyWhenLoaded)
		{
			//remove from cache if memory limit is exceeded
			if(((this.messageCacheTotalBytes + messageCacheIdsTotalBytes) / 1024f) > this.messagingCacheLimit)
			{
				this.LogError("GameEngine::SaveMessageToCache - cache over the limit, pop out last message that in now archived");
				//remove newest cached unarchived message
				for(int i = this.inboxList.Count-1; i >= 0; i--)
				{
					if(!this.inboxList[i].archived)
					{
						string rawString = PlayerPrefs.GetString("MessagingCacheIds", string.Empty);
						rawString = rawString.Replace(this.inboxList[i].reportDBId, string.Empty);
						rawString = rawString.Replace("||", "|");
						PlayerPrefs.DeleteKey(this.inboxList[i].reportDBId);
						
						//calculate new string memory size
						messageCacheIdsTotalBytes = 0;
						byte[] bytes = new byte[rawString.Length * sizeof(char)];
						System.Buffer.BlockCopy(rawString.ToCharArray(), 0, bytes, 0, bytes.Length);
						messageCacheIdsTotalBytes += (long)bytes.Length;
						
						//remove total cache count, because item will be removed
						MemoryStream ms = new MemoryStream();
						BinaryFormatter bf = new BinaryFormatter();
						bf.Serialize(ms, this.inboxList[i]);
						messageCacheTotalBytes -= ms.Length;
						
						//remove item from memory
						this.inboxList.RemoveAt(i);
						break;
					}
				}
			}
			
			//set player id
			PlayerPrefs.SetInt("MessagingCachePlayerId", (int)this.PlayerId());
			string rawString2 = PlayerPrefs.GetString("MessagingCacheIds", string.Empty);
			
			//measure item size
			MemoryStream ms2 = new MemoryStream();
			BinaryFormatter bf2 = new BinaryFormatter();
			bf2.Serialize(ms2, header);
			
			//only add if not already added
			if(!rawString2.Contains(header.reportDBId))
			{
				messageCacheTotalBytes += ms2.Length;
			}
			else
			{
				LogError("GameEngine::SaveMessageToCache - report id is already in rawString, don't add");
			}
			
			string b64ResultHeader = Convert.ToBase64String(ms2.ToArray());
			PlayerPrefs.SetString(header.reportDBId, b64ResultHeader);
			
			//store id for the object
			rawString2 = rawString2.TrimEnd(new char[] {'|'});
			rawString2 = rawString2.Replace("||", "|");
			string uid = rawString2+ "|" + header.reportDBId;
			//trim new string
			uid = uid.TrimEnd(new char[] {'|'});
			uid = uid.Replace("||", "|");
			uid = uid.TrimStart(new char[] {'|'});
			
			//recalculate size in bytes
			this.messageCacheIdsTotalBytes = 0;
			byte[] bytes2 = new byte[uid.Length * sizeof(char)];
			System.Buffer.BlockCopy(uid.ToCharArray(), 0, bytes2, 0, bytes2.Length);
			this.messageCacheIdsTotalBytes += (long)bytes2.Length;
			PlayerPrefs.SetString("MessagingCacheIds", uid);
			
			this.Log("GameEngine::SaveMessageToCache - time that took: " + System.DateTime.Now.Subtract(now).TotalMilliseconds+ "ms, size of cache in kBs: " + ((messageCacheTotalBytes + messageCacheIdsTotalBytes) / 1024f));
			
			
			if(!PlayerPrefs.GetString("MessagingCacheIds", string.Empty).Contains(header.reportDBId))
			{
				UnityEngine.Debug.LogError("GameEngine::SaveMessageToCache - somehow message was not stored to cache");
			}
		}
	}
	
	//dump messages to cache that failed to fit to cache the first time
	private void DumpAllMessagesToCache()
	{
		this.LogError("GameEngine::DumpAllMessagesToCache");
		System.DateTime before = System.DateTime.Now;
		
		//keep track of messages that didn't fit in
		cacheEmptyWhenLoaded = false;
		List<InboxMessageData> extraMessages = new List<InboxMessageData>();
		
		for(int i = 0; i < this.uncachedMessagesList.Count; i++)
		{
			if(((this.messageCacheTotalBytes + messageCacheIdsTotalBytes) / 1024f) <= this.messagingCacheLimit)
			{
				SaveMessageToCache(uncachedMessagesList[i]);
			}
			else
			{
				extraMessages.Add(uncachedMessagesList[i]);
			}
		}
		
		LogError("GameEngine::DumpAllMessagesToCache - messages that did not fit: " + extraMessages.Count);
		for(int i = 0; i < extraMessages.Count; i++)
		{
			if(extraMessages[i].archived)		
			{
				SaveMessageToCache(extraMessages[i]);
			}
		}

		
		this.LogError("GameEngine::DumpAllMessagesToCache - time that took: " + System.DateTime.Now.Subtract(before).TotalMilliseconds + "ms, size of cache in kBs: " + ((messageCacheTotalBytes + messageCacheIdsTotalBytes) / 1024f));
	}
	
	/// <summary>
	/// Clears the whole cache.
	/// </summary>
	/// <param name='getAllInboxMessages'>
	/// Determines if cache is cleared before 
	/// a new database is fetched from the internet. For smaller cache use false here
	/// for speeding up things if the cache is full of messages
	/// </param>
	public void ClearWholeCache(bool getAllInboxMessages)
	{
		this.LogError("GameEngine::ClearWholeCache - get inbox messages: " + getAllInboxMessages);
		PlayerPrefs.SetInt("MessagingCachePlayerId", 0);
		string rawString1 = PlayerPrefs.GetString("MessagingCacheIds", string.Empty);
		rawString1 = rawString1.TrimEnd(new char[] {'|'});
		rawString1 = rawString1.Replace("||", "|");
		string[] ids = rawString1.Split(new char[] {'|'});
		
		if(ids.Length > 0)
		{
			foreach(string id in ids)
			{
				PlayerPrefs.DeleteKey(id);
			}
		}
		
		PlayerPrefs.DeleteKey("MessagingCacheIds");
		PlayerPrefs.SetString("LatestTimeStamp", "0");
		this.latestTimestamp = 0;
		this.previousTimestamp = 0;
		messageCacheTotalBytes = 0;
		messageCacheIdsTotalBytes = 0;
		
		//reset counter
		if(this.ownServer != null && getAllInboxMessages)
		{
			this.headersStartIndex = 0;
			this.cacheEmptyWhenLoaded = true;
			this.GetInboxMessagesFromServer(0, false);
		}
		
		PlayerPrefs.SetInt("MessagingCachePlayerId", (int)this.PlayerId());
	}
	
	/// <summary>
	/// Loads the messages from cache.
	/// </summary>
	private void LoadMessagesFromCache()
	{
		this.LogError("GameEngine::LoadMessagesFromCache");
		DateTime before 	= System.DateTime.Now;		
		int playerid 		= PlayerPrefs.GetInt("MessagingCachePlayerId", 0);
		if(serverIp != PlayerPrefs.GetString("lastLoggedIp", string.Empty))
		{
			PlayerPrefs.SetString("lastLoggedIp", serverIp);
			this.ClearWholeCache(true);
		}
		else
		if(playerid == 0 || playerid == this.PlayerId())
		{
			messageCacheTotalBytes = 0;
			messageCacheIdsTotalBytes = 0;
			string rawString1 = PlayerPrefs.GetString("MessagingCacheIds", string.Empty);
			byte[] bytes = new byte[rawString1.Length * sizeof(char)];
			System.Buffer.BlockCopy(rawString1.ToCharArray(), 0, bytes, 0, bytes.Length);
			messageCacheIdsTotalBytes += (long)bytes.Length;
			
			rawString1 = rawString1.TrimEnd(new char[] {'|'});
			rawString1 = rawString1.Replace("||", "|");
			string[] ids = rawString1.Split(new char[] {'|'});
			ArrayList headers = new ArrayList();
			
			if(ids.Length > 0)
			{
				foreach(string id in ids)
				{
					Log("GameEngine::LoadMessagesFromCache, load cache id: " + id);
					
					string value = PlayerPrefs.GetString(id, string.Empty);
					
					if(value != string.Empty)
					{
						byte[] msgbytes = System.Text.ASCIIEncoding.ASCII.GetBytes(value);
						
						//deserialize
						MemoryStream mStream = new MemoryStream(Convert.FromBase64String(value));
						BinaryFormatter bf = new BinaryFormatter();
						
						InboxMessageData data = null;
						// Catch serializalion errors that might happen because of game upgdates, etc.
						// Remove all entries that might cause those errors
						try
						{
							data = bf.Deserialize(mStream) as InboxMessageData;
							messageCacheTotalBytes += Convert.FromBase64String(value).Length;
						}
						catch(Exception e)
						{
							UnityEngine.Debug.LogError("GameEngine::LoadMessagesFromCache - Deserialize failed, remove from cache, ex: " + e.Message);
							//Remove item from cache
							PlayerPrefs.DeleteKey(id);
						}
						
						if(data != null)
						{
							headers.Add(data);
						}
						else
						{
							LogError("GameEngine::LoadMessagesFromCache, message data null, id: " + id);
						}
					}
					else
					{
						LogError("GameEngine::LoadMessagesFromCache, message EMPTY, id: " + id);
					}
				}
			}
			
			//if cache is empty or holds too few headers, get all headers from server
			if(headers.Count < 5)
			{
				cacheEmptyWhenLoaded = true;
			}
			
			if(headers.Count > 0)
			{//count of messages is over 0
				this.HandleAllHeaderData(headers, true, true);
			}
			
			LogError("GameEngine::LoadMessagesFromCache - time that took: " + System.DateTime.Now.Subtract(before).TotalMilliseconds + "ms, size of cache in KBs: " + ((messageCacheTotalBytes + messageCacheIdsTotalBytes) / 1024f) +", total count of headers: " + ids.Length + ", size if indexes: " + (messageCacheIdsTotalBytes / 1024f));
			this.GetInboxMessagesFromServer(headersStartIndex);
		}
		else
		{
			//clear cache and update messages
			this.ClearWholeCache(true);
		}
	}
	
	private void ChechMessageCacheLimit(bool fromSave = false)
	{
		int rounds = 0;
		int removed = 0;
		if(((this.messageCacheTotalBytes + messageCacheIdsTotalBytes) / 1024f) > this.messagingCacheLimit)
		{
			while(((this.messageCacheTotalBytes + messageCacheIdsTotalBytes) / 1024f) > this.messagingCacheLimit && rounds < maxRankCount)
			{
				this.LogError("GameEngine::ChechMessageCacheLimit - MESSAGE HEADER CACHE IS OVER THE LIMIT!!!, round: " + rounds);
				//remove newest cached unarchived message
				for(int i = this.InboxMessages().Count-1; i > 0; i--)
				{
					if(!this.InboxMessages()[i].archived)
					{
						string rawString = PlayerPrefs.GetString("MessagingCacheIds", string.Empty);
						rawString = rawString.Replace(this.InboxMessages()[i].reportDBId, string.Empty);
						rawString = rawString.Replace("||", "|");
						PlayerPrefs.DeleteKey(this.InboxMessages()[i].reportDBId);
						
						//calculate new string memory size
						messageCacheIdsTotalBytes = 0;
						byte[] bytes = new byte[rawString.Length * sizeof(char)];
						System.Buffer.BlockCopy(rawString.ToCharArray(), 0, bytes, 0, bytes.Length);
						messageCacheIdsTotalBytes += (long)bytes.Length;
						
						//remove total cache count, because item will be removed
						MemoryStream ms = new MemoryStream();
						BinaryFormatter bf = new BinaryFormatter();
						bf.Serialize(ms, this.InboxMessages()[i]);
						messageCacheTotalBytes -= ms.Length;
						
						//remove item from memory
						this.InboxMessages().RemoveAt(i);
						removed++;
						break;
					}
				}
				rounds++;
			}
			
			this.LogError("GameEngine::ChechMessageCacheLimit - message removed: " + removed + ", rounds that it took: " + rounds);
		}
	}
	
	private void HandleAllHeaderData(ArrayList array, bool fromCache, bool isPush)
	{
		bool refresHeroStatuses = false;
		List<InboxMessageData> notifyingHeaders = new List<InboxMessageData>();
		int count = 0;
		int townResourceRequests = 0;
		List<string> missionHeaders = new List<string>();
		Log("GameEngine::HandleAllHeaderData - is called from cache: " + fromCache);
		foreach(InboxMessageData data in array)
		{
			//keep track of all messages in one array
			if(!uncachedMessagesList.Contains(data))
			{
				uncachedMessagesList.Add(data);
			}
			else
			{
				LogError("GameEngine::HandleAllHeaderData - message is already in iuncached, don't add");
			}
			
			HandleHeaderData(data, ref count, ref refresHeroStatuses, ref notifyingHeaders, ref missionHeaders, ref townResourceRequests, isPush);
		}
		
		if(townResourceRequests > 0)
		{
			this.LogError("GameEngine::HandleAllHeaderData - UpdateTownResources");
			if(this.TownServer != null)
			{
				this.TownServer.UpdateTownResources();
			}
		}
		
		//only one request / header sweep is needed and after this the hero statuses are handled by
		//TownGameServer so go ahead and refresh heroes to show right status
		if(refresHeroStatuses)
		{
			this.gameObject.GetComponent<HeroEngine>().RefreshHeroesAndSoldiers();
		}
		
		//deliver new inbox message list to hud, return headers only
		if(this.messageHeaderReceived != null)
		{
			messageHeaderReceived(notifyingHeaders.ToArray());
		}
		
		//for fetching mission progress messages
		if(missionHeaders.Count > 0)
		{
			FetchMultipleInboxDataFromServer(missionHeaders.ToArray());
		}
		
		Log("Headers count: " + count);
		
		if(count == maxRankCount && !fromCache)
		{
			LogError("GameEngine::HandleAllHeaderData - max messages received, get more messages with same timestamp");
			headersStartIndex += maxRankCount;
			this.GetInboxMessagesFromServer(headersStartIndex, true);
		}
		else if(count > 0 && !fromCache)
		{
			LogError("GameEngine::HandleAllHeaderData - some messages received, get more with new timestamp");
			//most messages got gotten, still not max calls to server so maybe some fringe messages remained
			//keep searching until there no messages returned
			//store timestamp only after full messages set is fetched
			if(!isPush)//don't update timestamp if these were pushed
			{
				LogError("1. Set time stamp: " + latestTimestamp);
				PlayerPrefs.SetString("LatestTimeStamp", latestTimestamp.ToString());
			}
			headersStartIndex = 0;
			this.GetInboxMessagesFromServer(headersStartIndex);
		}
		else
		{
			LogError("GameEngine::HandleAllHeaderData - no more messages received, stop fetching");
			//this fetchings done, still have the extra messages to the cache
			headersStartIndex = 0;
			if(!isPush)
			{
				LogError("2. Set time stamp: " + latestTimestamp);
				PlayerPrefs.SetString("LatestTimeStamp", latestTimestamp.ToString());	
			}
			
			//add only historical or relevant messages to the cache
			if(this.cacheEmptyWhenLoaded && fromCache == false)
			{
				this.cacheEmptyWhenLoaded = false;
				DumpAllMessagesToCache();
				uncachedMessagesList.Clear();
				
				if(this.newInboxMessageEvent != null)
				{
					this.newInboxMessageEvent();
				}
			}
			else
			{//add messages to allready filled cache if there were new messages
				if(!fromCache)
				{
					LogError("GameEngine::HandleAllHeaderData - add uncached messages to cache, count: " + uncachedMessagesList.Count);
					//sort by latest first
					uncachedMessagesList.Sort(delegate(InboxMessageData x, InboxMessageData y)
                    {
                        if (x.time > y.time)
                        {
                            return -1;
                        }
                        return 1;
                    });
					
					foreach(InboxMessageData data in uncachedMessagesList)
					{
						SaveMessageToCache(data);
					}
				}
				else
				{
					LogError("GameEngine::HandleAllHeaderData - was from cache, don't add then to cache");
				}
				
				uncachedMessagesList.Clear();
				if(this.newInboxMessageEvent != null)
				{
					this.newInboxMessageEvent();
				}
			}
		}
		
	}
	
	/// <summary>
	/// Handles the header data.
	/// </summary>
	/// <param name='header'>
	/// Header.
	/// </param>
	/// <param name='count'>
	/// Count.
	/// </param>
	/// <param name='refresHeroStatuses'>
	/// Refres hero statuses.
	/// </param>
	/// <param name='notifyingHeaders'>
	/// Notifying headers.
	/// </param>
	/// <param name='missionHeaders'>
	/// Mission headers.
	/// </param>
	/// <param name='townResourceRequests'>
	/// Town resource requests.
	/// </param>
	/// <param name='isPush'>
	/// Is push.
	/// </param>
	private void HandleHeaderData(InboxMessageData header, ref int count, ref bool refresHeroStatuses,
		ref List<InboxMessageData> notifyingHeaders, ref List<string> missionHeaders, ref int townResourceRequests, bool isPush)
	{
		if(header == null)
		{
			this.LogError("GameEngine::HandleHeaderData - NULL HEADER!!!");
			return;
		}
		
		//get latest time, see if it was written for this message (don't write over time)
		if(latestTimestamp < header.time)
		{
			this.LogError("GameEngine::HandleHeaderData - latestTimestamp: " + latestTimestamp);
			latestTimestamp = header.time;
		}
		
		//mark own sent messages read
		if(header.senderId == this.PlayerId())
		{
			if(header.reportType == 50 || header.reportType == 100 || header.reportType == 110)
			{
				header.read = 1;
			}
		}
		
		if(header.reportDBId == string.Empty)
		{
			this.LogError("GameEnine::HandleMessage - GOT EMPTY REPORT DB ID!!!!!!!!");
		}
			
		count++;
		InboxMessageData oldData = GetInboxHeadersById(header.reportDBId);
		//battle headers, refresh hero statuses if unread
		if(header.reportType == 1 || header.reportType == 2 ||
			header.reportType == 4 || header.reportType == 5)
		{
			if(header.read == 0)
			{
				refresHeroStatuses = true;
			}
		}
		
		//town has been captured, fetch details asap!
		if(header.reportType == 1 || header.reportType == 2)
		{
			if(header.townCaptured && header.read == 0)
			{
				this.LogError("GameEngine::HandleHeaderData - report with town capture, get data");
				ownServer.GetReportInfo(this.PlayerId(), header.reportDBId);
			}
		}
		
		if(oldData == null)
		{
			//get full data immediately for admin messages
			header.details.reportDBId = string.Empty;
			if(header.reportType == 100 && header.senderId == 1)
			{
				LogError("GameEngine::HandleHeaderData - admin message received, load info");
				ownServer.GetReportInfo(this.PlayerId(), header.reportDBId);
			}
			
			//refresh resources whenever taking damage
			if(header.reportType == 1 && TownServer != null && header.read == 0)
			{
				TownServer.UpdateTownResources();
			}
			
			//incoming attack, to be parsed to the world module
			if(header.reportType == 10 || header.reportType == 11 ||
				header.reportType == 13)
			{
				InboxMessageData detailsFetched = this.GetIncomingHeadersById(header.reportDBId);
				uint expireMargin = 60;
				
				//trade caravan arrival
				if(header.reportType == 13)
				{
					this.tradeEngine.BuySuccess();
					expireMargin = 0;
				}
				
				if(RemainingTime(header.expires + expireMargin) > 0 && detailsFetched == null)
				{
					Log("GameEngine - Get details for report: " + header.reportDBId);
					ownServer.GetReportInfo(this.PlayerId(), header.reportDBId);
					//store any incoming for hero verify
					incomingAttackList.Add(header);
				}
				else
				{
					Log("GameEngine - Incoming attack expired");
				}
			}
			else if(header.reportType == 14 && header.read == 0)
			{
				//successful buying, send itemprovide queue required messages		
				LogError("GameEngine::MessageHeader - Trade success");
				this.tradeEngine.SellSuccess();
				this.SetMessageRead(header.reportDBId, false);
			}
			else if(header.reportType == 20 && header.read == 0 && scoutReportReceived != null)
			{
				inboxList.Add(header);
				ownServer.GetReportInfo(this.PlayerId(), header.reportDBId);
			}
			else if(header.reportType == 70) //mission progress message
			{
				missionHeaders.Add(header.reportDBId);
				Log("Mission progress message header received, id: " + header.reportDBId);
				
				missionEngine.AddMissionMessage(header);
			}
			else if(header.reportType == 15 || header.reportType == 17 || header.reportType == 16 ||
				header.reportType == 19)//reinforce message received
			{
				Log("GameEngine - Reinforce header");
				//add to report db
				ownServer.GetReportInfo(this.PlayerId(), header.reportDBId);
				notifyingHeaders.Add(header);
				inboxList.Add(header);
			}
			else
			{
				inboxList.Add(header);
				notifyingHeaders.Add(header);
			}
			
		}
		
		//re-sort whenever new messages are added
		inboxList.Sort(delegate(InboxMessageData x, InboxMessageData y)
        {
            if (x.time > y.time)
            {
                return -1;
            }
            return 1;
        });
	
		if(header.reportType == 20 || header.reportType == 21)
		{
			Log("GameEngine - Scout report GOT!");
			//scouting notification
			if(header.reportType == 21 && header.read == 0)
			{
				Audio().Scouted();
			}
		}
		else if(header.reportType != 10 || header.reportType != 100 || header.reportType != 11)
		{
			townResourceRequests++;
		}
	}
	
	/// <summary>
	/// Logouts after message... delay desktop build
	/// </summary>
	public void PlayerLogout()
	{
		this.LogError("GameEngine::PlayerLogout");
		ownServer.PlayerLogout(PlayerId());
		Invoke("ForceLogout", 1f);
	}
	
	private void ForceLogout()
	{
		this.LogError("GameEngine::ForceLogout");
		this.Logout();
	}
}
