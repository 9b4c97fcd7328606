/*
 * Defines the shared integer ids for game rules: mission types, spell flags, special skills, town
 * states, effects and settings, trade actions and trade items. Each enum is a flat list of
 * constants with no logic. Most end with a MAX or LAST member one greater than the value before
 * it. Internal or shared values are placed at 100 or above, apart from the regular ones.
 */
namespace GameEngineLib
{
	//-------------------------------------------------------------
	// Shared Missons
	//-------------------------------------------------------------
	
	public enum EnumSharedMissons
	{
		/// <summary>
		/// NONE is 0, which is also what an unset field of this enum type holds.
		/// </summary>
		g_SHARED_MISSION_TYPE_NONE					= 0,
		
		// Standard Missions
		g_SHARED_MISSION_TYPE_STONE_TROLLS_NEARBY              		= 1,   // test
		g_SHARED_MISSION_TYPE_BANDIT_ROB_PRINCESS              		= 2,	
		g_SHARED_MISSION_TYPE_WITCH_AND_FARMERS				= 3,	
		g_SHARED_MISSION_TYPE_STONE_TROLLS_AT_GATE			= 4,
		g_SHARED_MISSION_TYPE_BANDIT_MISSING_DONKEY			= 5,
		g_SHARED_MISSION_TYPE_WITCH_AMULET				= 6,
		g_SHARED_MISSION_TYPE_AXEMAN_ENCHANTED_TREES			= 7,
		g_SHARED_MISSION_TYPE_SHAMAN_PLAGUE				= 8,
		g_SHARED_MISSION_TYPE_DAGGER_STOLEN_GOLD			= 9,
		g_SHARED_MISSION_TYPE_BOWMAN_JACKDAWS				= 10,
		g_SHARED_MISSION_TYPE_HERSEKI_PONY_ESCAPE			= 11,
		g_SHARED_MISSION_TYPE_SWORDMAN_YOUNG_DRAGON			= 12,
		g_SHARED_MISSION_TYPE_SPEARMAN_TRAINING				= 13,
		/// <summary>
		/// MAX is 14, one past the last standard mission, so standard ids run from 1 to 13, and 15
		/// to 99 are unassigned.
		/// </summary>
		g_SHARED_MISSION_TYPE_MAX					= 14,
		
		// Shared missions (used by multiple simultaneously)
		g_SHARED_MISSION_TYPE_START					= 100,
		/// <summary>
		/// START is 100 and SHARED_MAX is 105, so the shared ids run from 101 to 104 and never
		/// overlap the standard block.
		/// </summary>
		g_SHARED_MISSION_TYPE_SHARED_1					= 101,
		g_SHARED_MISSION_TYPE_SHARED_2					= 102,
		g_SHARED_MISSION_TYPE_SHARED_3					= 103,
		g_SHARED_MISSION_TYPE_SHARED_4					= 104,
		g_SHARED_MISSION_TYPE_SHARED_MAX				= 105,
	};

	public enum EnumSpellIds
	{
		g_SPELL_NONE							= 0,
		
		// hero flags
		g_SPELL_SCOUT							= 1,
		g_SPELL_HERO_AWAKE						= 2,

		// internal flags
		g_SPELL_PLAYER_BANNED						= 100,
		g_SPELL_LAST							= 101
	};

	//-------------------------------------------------------------
	// Special Skills
	//-------------------------------------------------------------
	public enum EnumSpecialSkillIds
	{
		g_SPECIAL_SKILL_NONE							= 0,
		
		/// <summary>
		/// LAST is 1, so no skill id other than NONE is defined.
		/// </summary>
		g_SPECIAL_SKILL_LAST							= 1,
	};

	//-------------------------------------------------------------
	// Town Effect Logic
	//-------------------------------------------------------------

	public enum EnumTownStateIds
	{
		g_TOWN_STATE_NORMAL			= 0,
		g_TOWN_STATE_PROTECTED			= 1,
		g_TOWN_STATE_UNDER_ATTACK		= 2,
		g_TOWN_STATE_SIEGED			= 3,

		/// <summary>
		/// The internal state sits at 100 with MAX one past it, which leaves 4 to 99 unassigned.
		/// </summary>
		g_TOWN_INTERNAL_STATE_FROSEN		= 100,
		g_TOWN_STATE_MAX			= 101,
	};

	public enum EnumTownEffectIds
	{
		g_TOWN_EFFECT_NONE			= 0,
		/// <summary>
		/// Effects 1 and 2 share their numbers with the PROTECTED and UNDER_ATTACK states, and the
		/// internal effect shares 100 with the internal state.
		/// </summary>
		g_TOWN_EFFECT_PROTECT			= 1,
		g_TOWN_EFFECT_UNDER_ATTACK		= 2,
		
		g_TOWN_INTERNAL_EFFECT_FROSEN		= 100,
		g_TOWN_EFFECT_MAX			= 101,
	};

	//-------------------------------------------------------------
	// Town Settings Logic
	//-------------------------------------------------------------
	public enum EnumTownSettingIds
	{
		/// <summary>
		/// The setting ids are contiguous from 0, so MAX equals the number of settings, 2.
		/// </summary>
		g_TOWN_SETTING_DEFEND_LIMIT			= 0,
		g_TOWN_SETTING_REINFORCEMENTS			= 1,
		
		g_TOWN_SETTING_MAX				= 2,	// this is the end of the allowable settings
	};

	public enum EnumTownSettingDefendLimitIds
	{
		/// <summary>
		/// These values are not contiguous (0, 100, 255), there is no MAX member, and every value
		/// fits in a byte.
		/// </summary>
		g_TSETTING_DEFEND_ALWAYS			= 0,
		g_TSETTING_DEFEND_WHEN_STRONGER    		= 100,
		g_TSETTING_DEFEND_NEVER 	   		= 255,
	};
	
	public enum EnumTownSettingReinforcementIds
	{
		/// <summary>
		/// The ids are contiguous from 0 to 2, so MAX, at 3, equals their count.
		/// </summary>
		g_TSETTING_REINFORCEMENTS_ALLOW_ALL		= 0,
		g_TSETTING_REINFORCEMENTS_ALLOW_ALLIANCE_ONLY	= 1,
		g_TSETTING_REINFORCEMENTS_ALLOW_NONE		= 2,
		
		g_TSETTING_REINFORCEMENTS_MAX			= 3,	// this is the end of the allowable settings
	};

	//-------------------------------------------------------------
	// Trade Action
	//-------------------------------------------------------------
	public enum EnumTradeAction
	{
		g_TRADE_ACTION_NONE				= 0,
		
		/// <summary>
		/// The two offer kinds are 1 and 2, and the two responses to an offer follow them as 3 and
		/// 4.
		/// </summary>
		g_TRADE_ACTION_OFFER_SELL			= 1,
		g_TRADE_ACTION_OFFER_BUY			= 2,
		
		g_TRADE_ACTION_OFFER_ACCEPT 			= 3,
		g_TRADE_ACTION_OFFER_CANCEL 			= 4,
		
		g_TRADE_ACTION_MAX				= 5,	// this is the end of the allowable actions
	}
	
	//-------------------------------------------------------------
	// Trade Items
	//-------------------------------------------------------------
	public enum EnumTradeItems
	{
		g_TRADE_ITEM_NONE				= 0,
		g_TRADE_ITEM_LUMBER				= 1,
		g_TRADE_ITEM_IRON				= 2,
		g_TRADE_ITEM_STONE				= 3,
		
		/// <summary>
		/// SEND_RESOURCES comes right after the three resource items, at 4.
		/// </summary>
		g_TRADE_ITEM_SEND_RESOURCES 			= 4,
		
		g_TRADE_ITEM_MAX				= 5,	// this is the end of the allowable items
	};
}
