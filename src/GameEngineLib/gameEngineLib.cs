/*
 * Numeric codes declared as enums: login and system response results, campaign settings, army
 * states and actions, character colours, and alliance, ban, battle side and town building ids and
 * states. Many members fix their numbers explicitly and gaps are common, so a value means its
 * number, not its declared position. Several enums give second names to existing numbers; these
 * aliases add no new values and compare equal to the originals. moodEngine casts army states and
 * battle sides to uint to compare them with fields of army and report data.
 */
using UnityEngine;

/// <summary>
/// Values are sparse, and LoginException uses 65535, the largest 16-bit unsigned number. Because
/// the aliases below share numbers, ToString or Enum.GetName on such a value may give either name,
/// so compare values rather than names.
/// </summary>
public enum ID_loginStatus
{
	OK = 0,
	InvalidRequest = 1,
	Unknownrequest = 2,
	NotAuthorized = 3,
	DBError = 10,
	PlayernameNotFree = 19,
	UsernameNotFree = 20,
	WrongPassword = 21,
	ServerNotResponding = 22,
	NoConnection = 23,
	WrongPasswordOrUsername = 24,
	Paused = 30,
	NotLoggedIn = 99,
	LoginException = 65535,

	/// <summary>
	/// The names GameEngine's login messages use, paired by the text each shows.
	/// </summary>
	NickTaken = PlayernameNotFree,
	UserNameWantedAlready = UsernameNotFree,
	LoginFail = WrongPassword,
	UserRegisteredAlready = WrongPasswordOrUsername,
}

/// <summary>
/// Codes 1, 2, 3 and 30 carry the same names and numbers as in ID_loginStatus, so the two enums
/// match by number; 90 exists only here.
/// </summary>
public enum ID_gameEngineSystemResp
{
	InvalidRequest = 1,
	Unknownrequest = 2,
	NotAuthorized = 3,
	Paused = 30,
	Banned = 90,
}

namespace GameEngineLib
{
	public enum EnumCampaignType
	{
		g_CAMPAIGN_TYPE_NONE = 0,
		g_CAMPAIGN_TYPE_STATUE_OF_POWER = 1
	}
	
	public enum EnumCampaignPointsType
	{
		g_CAMPAIGN_POINTS_RESOURCES_EACH = 0,
	}
	
	public enum EnumCampaignVictoryType
	{
		g_CAMPAIGN_VICTORY_POINTS = 0,
	}
	
	/// <summary>
	/// Always sits at 255, apart from the conditional settings 0 to 2; 3 to 254 are unused.
	/// </summary>
	public enum EnumCampaignSetting
	{
		g_CAMPAIGN_SETT_ALLOW_NEVER = 0,
		g_CAMPAIGN_SETT_ALLOW_IF_FORGE = 1,
		g_CAMPAIGN_SETT_ALLOW_IF_NOT_FORGE = 2,
		
		g_CAMPAIGN_SETT_ALLOW_ALWAYS = 255,	
	}

	
	/// <summary>
	/// Grouped by tens: 1 to 4 travel, 10 to 12 the battle matching each attacking move (move value
	/// plus 8), 20 sieging, 30 and 31 trade, 50 to 53 missions and 60 their return. MAX is one
	/// above the highest real state, and UNDEFINED lies above MAX.
	/// </summary>
	public enum EnumArmyStateIds
	{
		g_ARMY_STATE_IDLE = 0,
		g_ARMY_STATE_MOVING = 1,
		g_ARMY_STATE_MOVING_ATTACK = 2,
		g_ARMY_STATE_MOVING_RAID = 3,
		g_ARMY_STATE_MOVING_SIEGE = 4,
		g_ARMY_STATE_BATTLE_ATTACK = 10,
		g_ARMY_STATE_BATTLE_RAID = 11,
		g_ARMY_STATE_BATTLE_SIEGE = 12,
		g_ARMY_STATE_SIEGEING = 20,
		g_ARMY_STATE_TRADE_DELIVERY = 30,
		g_ARMY_STATE_TRADE_RETURN = 31,
		g_ARMY_STATE_MISSION_1 = 50,
		g_ARMY_STATE_MISSION_2 = 51,
		g_ARMY_STATE_MISSION_3 = 52,
		g_ARMY_STATE_MISSION_4 = 53,
		g_ARMY_STATE_MISSION_RETURN = 60,
		g_ARMY_STATE_MAX = 61,

		/// <summary>
		/// The names ArmyBehaviour switches on. An attack of units or of buildings is the move to
		/// attack, raid or siege, and its preparing the battle of the same kind (chosen pairing);
		/// undefined is a value no army has.
		/// </summary>
		g_ARMY_STATE_UNDEFINED = 255,
		g_ARMY_STATE_MOVE = g_ARMY_STATE_MOVING,
		g_ARMY_STATE_ATTACK_UNIT_SINGLE = g_ARMY_STATE_MOVING_ATTACK,
		g_ARMY_STATE_ATTACK_UNIT_MULTI = g_ARMY_STATE_MOVING_RAID,
		g_ARMY_STATE_ATTACK_BUILD_SINGLE = g_ARMY_STATE_MOVING_SIEGE,
		g_ARMY_STATE_ATTACK_UNIT_SINGLE_PREPARE = g_ARMY_STATE_BATTLE_ATTACK,
		g_ARMY_STATE_ATTACK_UNIT_MULTI_PREPARE = g_ARMY_STATE_BATTLE_RAID,
		g_ARMY_STATE_ATTACK_BUILD_SINGLE_PREPARE = g_ARMY_STATE_BATTLE_SIEGE,
		g_ARMY_STATE_MISSION01 = g_ARMY_STATE_MISSION_1,
		g_ARMY_STATE_MISSION02 = g_ARMY_STATE_MISSION_2,
		g_ARMY_STATE_MISSION03 = g_ARMY_STATE_MISSION_3,
		g_ARMY_STATE_MISSION04 = g_ARMY_STATE_MISSION_4,
		g_ARMY_STATE_CARAVAN = g_ARMY_STATE_TRADE_DELIVERY,
		g_ARMY_STATE_CARAVAN_RETURN = g_ARMY_STATE_TRADE_RETURN,
	}
	
	/// <summary>
	/// Actions 2 to 4 and 50 to 53 carry the same numbers as the army states of the same names; MAX
	/// is one past the last mission.
	/// </summary>
	public enum EnumArmyActionIds
	{
		g_ARMY_ACTION_MOVE = 1,
		g_ARMY_ACTION_ATTACK = 2,
		g_ARMY_ACTION_RAID = 3,
		g_ARMY_ACTION_SIEGE = 4,
		g_ARMY_ACTION_REINFORCE = 5,
		g_ARMY_ACTION_MISSION_1 = 50,
		g_ARMY_ACTION_MISSION_2 = 51,
		g_ARMY_ACTION_MISSION_3 = 52,
		g_ARMY_ACTION_MISSION_4 = 53,
		g_ARMY_ACTION_MAX = 54,
	}
	
	/// <summary>
	/// Numbers are not in declaration order, since 35 to 38 sit inside earlier groups; each number
	/// from 0 to 58 is used exactly once, so the next free one is 59.
	/// </summary>
	public enum EnumCharacterColors
	{
		g_COLOR_BLACK = 0,
		g_COLOR_WHITE = 1,

		//Whiter skins I-V		
		g_COLOR_PALE_WHITESKIN = 2,
		g_COLOR_PALE_WHITESKIN2 = 3,
		g_COLOR_PALE_ASIANSKIN = 4,
		g_COLOR_TANNED_ASIANSKIN = 5,
		g_COLOR_TANNED_WHITESKIN = 6,
		
		//Darker skins VI-XI
		g_COLOR_TANNED_WHITESKIN2 = 7,

		g_COLOR_MIXEDSKIN = 8,
		g_COLOR_DARKSKIN = 9,
		g_COLOR_DARKER_DARKSKIN = 10,
		g_COLOR_BLACKSKIN = 11,
		
		//mixed white colors
		g_COLOR_GRAYWHITE = 12,
		
		//color red
		g_COLOR_LIGHT_RED = 13,
		g_COLOR_DARK_RED = 14,
		 
		
		//color orange
		g_COLOR_ORANGE = 15,
		g_COLOR_MUTED_YELLOW = 35,
		
		g_COLOR_MUTED_DARK_YELLOW = 36,
		g_COLOR_MUTED_GREEN = 37,
		
		g_COLOR_BROWN = 16,
		
		//color green
		g_COLOR_LIGHT_GREEN = 17,
		
		g_COLOR_DARK_GREEN = 18,
		g_COLOR_EMERALD_GREEN = 19,
		g_COLOR_EMERALD_GREEN2 = 20,
		
		//color blue
		g_COLOR_CYAN_BLUE = 21,
		g_COLOR_CYAN_BLUE2 = 22,
		g_COLOR_LIGHT_BLUE = 23,
		g_COLOR_DARK_BLUE = 24,
		
		//color purple
		g_COLOR_LIGHT_PURPLE = 25,
		g_COLOR_DARK_PURPLE = 26,
		
		//color red purple
		g_COLOR_RED_PURPLE = 27,		
		g_COLOR_NATURAL_WHITE = 38,
		
		//color pink
		g_COLOR_PINK = 28,
		
		//white_gray to white_black
		g_COLOR_WHITE_GRAY = 29,
		g_COLOR_LIGHT_GREY = 30,
		g_COLOR_MID_GREY = 31,
		g_COLOR_MID_GREY2 = 32,
		g_COLOR_DARK_GREY = 33,
		g_COLOR_BLACK_GREY = 34,

		//blonde to brown
		g_COLOR_BLONDE = 39,
		g_COLOR_BLONDE2 = 40,
		g_COLOR_LIGHT_BROWN = 41,
		g_COLOR_MID_BROWN = 42,
		g_COLOR_COLORFUL_MID_BROWN = 43,
		g_COLOR_MID_BROWN2 = 44,
		 g_COLOR_COLORFUL_MID_BROWN2 = 45,
		 g_COLOR_DARK_BROWN = 46,
		 g_COLOR_BLACK_BROWN = 47,		

		//flashy colors
		g_COLOR_FLASHY_RED = 48,
		g_COLOR_FLASHY_DARK_RED = 49,
		g_COLOR_REDBROWN = 50,
		
		g_COLOR_FLASHY_ORANGE = 51,
		
		g_COLOR_FLASHY_GREEN = 52,
		
		g_COLOR_FLASHY_BLUE = 53,
		g_COLOR_FLASHY_DARK_BLUE = 54,
		
		g_COLOR_FLASHY_PURPLE = 55,
		g_COLOR_FLASHY_PURPLE2 = 56,
		g_COLOR_FLASHY_REDPURPLE = 57,
		
		g_COLOR_FLASHY_REDPINK = 58,
	}

	/// <summary>
	/// MAX equals the number of leader slots, 3, and works as an array length indexed by the other
	/// members.
	/// </summary>
	public enum EnumAllianceLeadersIndex
	{
		g_ALLIANCE_INDEX_LEADER = 0,
		g_ALLIANCE_INDEX_DEPUTY1 = 1,
		g_ALLIANCE_INDEX_DEPUTY2 = 2,
		
		g_ALLIANCE_INDEX_LEADERS_INDEX_MAX = 3,
	}
	
	/// <summary>
	/// Implicit numbering gives 0 to 3, with MAX counting the three states.
	/// </summary>
	public enum EnumAllianceWarStates
	{
		g_ALLIANCE_STATE_PEACE = 0,
		g_ALLIANCE_STATE_WAR_DECLARED,
		g_ALLIANCE_STATE_WAR,
		g_ALLIANCE_STATE_MAX
	}
	
	public enum EnumBanReasonsIds
	{
  		g_BAN_REASON_NONE = 0, // no ban
  		g_BAN_REASON_GAME_RULES_NOT_OBEYED = 1, // e.g. multiple accounts
  		g_BAN_REASON_INAPPROPRIATE_BEHAVIOUR = 2, // e.g. insulting chat
  		g_BAN_REASON_MULTIPLAYER = 3, // establishing / residing in a multiplayer situation
  		g_BAN_REASON_CHEATING = 4 // exploiting bugs, hacking etc...
	}
	
	/// <summary>
	/// Implicit numbering follows the member before: NONE is 2, MAX repeats 2, and
	/// OFFENCE_TOWN_CAPTURE therefore becomes 3.
	/// </summary>
	public enum EnumBattleSides
	{
		g_SIDE_DEFENCE = 0,
		g_SIDE_OFFENCE,
		g_SIDE_NONE,
		g_SIDE_MAX = g_SIDE_NONE,//deprecated
		g_SIDE_OFFENCE_TOWN_CAPTURE//deprecated
	}
	
	public enum EnumBuildModes
	{
		g_TOWN_BUILD_MODE_NORMAL = 0,
		g_TOWN_BUILD_MODE_INSTANT,
		g_TOWN_BUILD_MODE_QUEUE,
		g_TOWN_BUILD_MODE_MAX
	}
	
	/// <summary>
	/// Implicit numbering runs from TOWER at 1 to CAMPAIGN_FORGE at 25, so TYPE_MAX is 26, the
	/// count of real types; inserting a member shifts every later value.
	/// </summary>
	public enum EnumBuildingIds
	{
		g_TOWN_BUILDING_FREE = 0,
		g_TOWN_BUILDING_TOWER,
		g_TOWN_BUILDING_BARRACKS,
		g_TOWN_BUILDING_WAREHOUSE,
		g_TOWN_BUILDING_MARKET_PLACE,
		g_TOWN_BUILDING_TAVERN,
		g_TOWN_BUILDING_WEAPON_SMITH,
		g_TOWN_BUILDING_ARMOR_SMITH,
		g_TOWN_BUILDING_TAX_COLLECTOR,
		g_TOWN_BUILDING_WALLS,
		g_TOWN_BUILDING_FOOD,
		g_TOWN_BUILDING_LUMBER,
		g_TOWN_BUILDING_IRON,
		g_TOWN_BUILDING_STONE,
		g_TOWN_BUILDING_STASH,
		g_TOWN_BUILDING_BUILDERS_HOUSE,
		g_TOWN_BUILDING_BARRACKS_FREE,
		g_TOWN_BUILDING_BARRACKS_SPEARMAN,
		g_TOWN_BUILDING_BARRACKS_SWORDMAN,
		g_TOWN_BUILDING_BARRACKS_AXEMAN,
		g_TOWN_BUILDING_BARRACKS_ARCHER,
		g_TOWN_BUILDING_BARRACKS_HEALER,
		g_TOWN_BUILDING_BARRACKS_HORSEMAN,
		g_TOWN_BUILDING_BARRACKS_ROGUE,
		g_TOWN_BUILDING_COALITION_HOUSE,
		g_TOWN_BUILDING_CAMPAIGN_FORGE,
		
		g_TOWN_BUILDING_TYPE_MAX,

		/// <summary>
		/// The same types by the names the building scripts use; the gold mine is taken as the
		/// smelter, whose production table they share (chosen), and the older barracks names pair
		/// with the classes of EnumCharacterClassIds.
		/// </summary>
		WIZARDS_TOWER = g_TOWN_BUILDING_TOWER,
		/// <summary>
		/// Each alias gives its number explicitly, so adding one here changes no existing value;
		/// STASH and CACHE are both 14.
		/// </summary>
		WAREHOUSE = g_TOWN_BUILDING_WAREHOUSE,
		MARKETPLACE = g_TOWN_BUILDING_MARKET_PLACE,
		WEAPONSMITH = g_TOWN_BUILDING_WEAPON_SMITH,
		ARMORSMITH = g_TOWN_BUILDING_ARMOR_SMITH,
		TAX_COLLECTOR = g_TOWN_BUILDING_TAX_COLLECTOR,
		WALLS = g_TOWN_BUILDING_WALLS,
		FOOD_HARVESTER = g_TOWN_BUILDING_FOOD,
		GOLD_MINE = g_TOWN_BUILDING_IRON,
		STASH = g_TOWN_BUILDING_STASH,
		CACHE = g_TOWN_BUILDING_STASH,
		BUILDERS_HUT = g_TOWN_BUILDING_BUILDERS_HOUSE,
		g_TOWN_BUILDING_BARRACKS_CANNONEERS = g_TOWN_BUILDING_BARRACKS_SPEARMAN,
		g_TOWN_BUILDING_BARRACKS_FOOTMAN = g_TOWN_BUILDING_BARRACKS_SWORDMAN,
		g_TOWN_BUILDING_BARRACKS_BERSERKERS = g_TOWN_BUILDING_BARRACKS_AXEMAN,
		g_TOWN_BUILDING_BARRACKS_ARCHERS = g_TOWN_BUILDING_BARRACKS_ARCHER,
		g_TOWN_BUILDING_BARRACKS_WIZARDS = g_TOWN_BUILDING_BARRACKS_HEALER,
		g_TOWN_BUILDING_BARRACKS_RANGERS = g_TOWN_BUILDING_BARRACKS_HORSEMAN,
		g_TOWN_BUILDING_BARRACKS_ROGUES = g_TOWN_BUILDING_BARRACKS_ROGUE,
	}
	
	/// <summary>
	/// The queued upgrade and downgrade (3, 4) follow the active ones (1, 2); MAX is 5.
	/// </summary>
	public enum EnumBuildingStateIds
	{
		g_TOWN_BUILDING_STATE_IDLE = 0,
		g_TOWN_BUILDING_STATE_UPGRADING = 1,
		g_TOWN_BUILDING_STATE_DOWNGRADING = 2,
		g_TOWN_BUILDING_STATE_QUEUE_UPGRADE = 3,
		g_TOWN_BUILDING_STATE_QUEUE_DOWNGRADE = 4,
		g_TOWN_BUILDING_STATE_MAX
	}
}
