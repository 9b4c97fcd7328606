namespace GameEngineLib
{
	[System.Serializable]
	public enum EnumMapDynamicInfoIds
	{
		g_MAP_INFO_EMPTY										= 0,	// Store nothing
		/// <summary>
		/// The town entry packs owner, town index and size; NPC town kinds start at 100 and
		/// campaign towns at 200.
		/// </summary>
		g_MAP_INFO_TOWN											= 1,	// Store userId(short), Store townId(byte), Store Town Size(byte)
		g_MAP_INFO_TOWN_NPC_BANDIT								= 100,
		g_MAP_INFO_TOWN_NPC_WITCH								= 101,
		g_MAP_INFO_TOWN_NPC_FREE1								= 102,
		g_MAP_INFO_TOWN_NPC_FREE2								= 103,
		g_MAP_INFO_TOWN_CAMPAIGN								= 200,

		/// <summary>
		/// The maximum is one past the campaign value, 200.
		/// </summary>
		g_MAP_INFO_MAX											= 201,
	};
}
