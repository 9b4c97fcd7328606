namespace GameEngineLib
{
	/// <summary>
	/// Game-wide limits and tuning values; several entries are defined from others, so changing one
	/// base value moves all of them.
	/// </summary>
	public enum EnumGlobalIds
	{
		// -----------------------------------------
		// GLOBAL ALL ARE DERIVED FROM ESSENTIAL ONES
		// -----------------------------------------
		// Global Player Ids
		g_PLAYER_FREE											= 0,
		/// <summary>
		/// Player id 0 means free and none at once.
		/// </summary>
		g_PLAYER_NONE											= g_PLAYER_FREE,
		g_PLAYER_TOWN_MAX										= 10,
		g_PLAYER_HERO_MAX										= 50,
		g_PLAYER_ARMY_MAX										= 300,
		g_USER_MAX												= 50000,
		g_PLAYER_MAX											= 53000,
		g_PLAYER_GOLD_MAX										= 1000000,
		g_PLAYER_MOONSTONE_MAX									= 50000,
		g_NPC_GOLD_MAX											= 500,
		/// <summary>
		/// Reserved user ids sit below the NPC range starting at 1000; NPC ids run to 9999 and
		/// campaign NPCs start at 3000 inside that range.
		/// </summary>
		g_RESERVED_UID_ANNOUNCEMENT								= 10,
		g_RESERVED_UID_MYSELF									= 20,
		g_NPC_UID_START											= 1000,
		g_NPC_CAMPAIGN_UID_START								= 3000,
		g_NPC_UID_LAST											= 9999,

		g_PLAYER_NOT_RANKED_POPULATION_LIMIT					= 2,

		g_MANA_BASE_CAPACITY									= 100,
		g_MANA_MULTIPLIER_PER_TOWER_LEVEL						= 120,
		
		// Global Town Ids
		g_TOWN_BUILDING_DEPENDENCY_MAX							= 2,
		g_TOWN_UNDER_CONSTRUCTION_MAX							= 2,
		g_TOWN_CONSTRUCTION_QUEUE_MAX							= 4,
		g_TOWN_BUILDING_LEVEL_MAX								= 50,
		g_TOWN_SLOT_MAX											= 100,
		g_TOWN_HERO_MAX											= 5,
		/// <summary>
		/// The "no town" index equals the per-player town maximum (10), one past the last valid
		/// index 0-9.
		/// </summary>
		g_PLAYER_TOWN_NONE										= (g_PLAYER_TOWN_MAX+0), 
		
		// DO NOT CHANGE IF YOU PROGRAM BUILDING COSTS
		g_BUILDING_INSTANT_MIN_COST								= 2,	
		g_BUILDING_INSTANT_MIN_TIME_LIMIT						= (3600),
		g_BUILDING_INSTANT_EXTRA_COST							= 1,
		g_BUILDING_INSTANT_TIME_PER_EXTRA						= (1800),	
		/// <summary>
		/// Cost of each extra construction queue place; the 4 entries match the queue limit of 4.
		/// </summary>
		g_BUILDING_QUEUE_1_COST									= 1,
		g_BUILDING_QUEUE_2_COST									= 3,
		g_BUILDING_QUEUE_3_COST									= 5,
		g_BUILDING_QUEUE_4_COST									= 7,
		g_BUILDING_DOWNGRADE_TIME_PERCENTAGE					= 10,
		g_BUILDING_DOWNGRADE_COST_PERCENTAGE					= 10,
		
		g_RESOURCE_PRODUCTON_BASE								= 5,
		g_RESOURCE_INCREASE_LEVEL_1								= 6,
		/// <summary>
		/// Values ending in 1xx are percentages divided by 100, so 116 multiplies by 1.16 per
		/// level.
		/// </summary>
		g_RESOURCE_INCREASE_MULTIPLIER							= 116, // Divided by 100 (116%)
		g_RESOURCE_WAREHOUSE_BASE_CAPACITY						= 900,
		g_RESOURCE_WAREHOUSE_MULTIPLIER							= 122,
		g_RESOURCE_STASH_BASE_CAPACITY							= 54,
		g_RESOURCE_STASH_MULTIPLIER								= 124,

		// Profession Additions
		g_ARMORSMITH_BASE_INCREASE								= 100,
		g_ARMORSMITH_INCREASE_PER_LEVEL							= 100,
		g_WEAPONSMITH_BASE_INCREASE								= 100,
		g_WEAPONSMITH_INCREASE_PER_LEVEL						= 100,
		g_WALLS_BASE_INCREASE									= 100,
		g_WALLS_INCREASE_PER_LEVEL								= 100,
		g_TAX_COLLECTOR_INCREASE_PER_LEVEL						= 300,
		g_BUILDERS_HOUSE_INCREASE_PER_LEVEL						= 200,	// Must be more than 100 - TIME HAS BEEN CHANGED, MAKING UP EXPONETIAL TIME TUNING.

		// Barrack Additions
		g_BARRACKS_INCREASE_PER_LEVEL							= 300,	// Must be more than 100	
		
		// Army (Normal and Hero are not in same array. Group Mechanis with Id renaming)
		g_PLAYER_ARMY_NONE										= g_PLAYER_ARMY_MAX,
		g_ARMY_SPEED_MAX										= 720,
		g_TRADE_CARAVAN_SPEED									= 30,
		g_TRADE_CARAVAN_CARRY_MAX								= 2000,
		g_BATTLE_DURATION										= 60,

		// Heroes
		g_PLAYER_HERO_NONE										= g_PLAYER_HERO_MAX,
		g_HERO_LEVEL_MAX										= 100, 
		g_HERO_EXP_CONST_FOR_NEXT_LEVEL							= 5,
		g_HERO_SKILL_MAX										= 8,
		g_HERO_EQ_SLOT_MAX										= 8,
		g_HERO_SKILL_VALUE_MAX									= 50,
		g_HERO_SOLDIER_RECRUIT_COST_INSTANT						= 1,

		// Soldiers
		g_SOLDIER_MAX											= 10000000,

		// Alliance
		g_ALLIANCE_MAX											= 10000,
		g_ALLIANCE_NONE											= g_ALLIANCE_MAX,
		g_ALLIANCE_PLAYER_MAX									= 20,
		g_ALLIANCE_WAR_STATE_MAX								= 50,
		g_ALLIANCE_DECLARE_WAR_PRETIME							= 0,	// Once ordered for war, after this time actual war will raise
		/// <summary>
		/// 259200 seconds is 72 hours.
		/// </summary>
		g_ALLIANCE_WAR_TO_PEACE_TIME							= 259200,	// 72 hours
		
		// Algorihtm related
		g_PLAYER_SHARED_MISSION_MAX								= 4,
		g_SHARED_MISSION_LEVEL_MAX								= 5, 
		g_SHARED_MISSION_AMOUNT_MAX								= 100,
		g_MISSION_HERO_SPEED									= 40,

		// World
		g_WORLD_MAP_MAX_X										= 1000,
		g_WORLD_MAP_MAX_Y										= 1000,
		/// <summary>
		/// The "no coordinate" value equals the map size of 1000, one past the last valid
		/// coordinate 0-999.
		/// </summary>
		g_NO_COORDINATE											= 1000,
		g_WORLD_MAP_CACHE_IN_DAYS								= 3,

		g_CAMPAIGN_MAX											= 10,
	};
}
