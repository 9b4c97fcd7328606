/*
 * Map tile type codes from 0 to 14.
 */
namespace GameEngineLib
{
	[System.Serializable]
	public enum EnumMapTileTypestIds
	{
		/// <summary>
		/// Zero is also the default value of any unset field of this enum.
		/// </summary>
		g_TILE_TYPE_UNKNOWN										= 0,
		g_TILE_TYPE_WATER										= 1,
		g_TILE_TYPE_PLAINS										= 2,
		g_TILE_TYPE_FOREST										= 3,
		g_TILE_TYPE_HILL										= 4,
		g_TILE_TYPE_MOUNTAIN									= 5,
		g_TILE_TYPE_ICE											= 6,
		g_TILE_TYPE_FREE2										= 7,
		g_TILE_TYPE_FREE3										= 8,
		g_TILE_TYPE_FREE4										= 9,
		g_TILE_TYPE_FREE5										= 10,
		g_TILE_TYPE_FREE6										= 11,
		g_TILE_TYPE_FREE7										= 12,
		g_TILE_TYPE_FREE8										= 13,
		g_TILE_TYPE_FREE9										= 14,
		
		/// <summary>
		/// One past the last tile value, so it equals the count of 15.
		/// </summary>
		g_TILE_TYPE_MAX											= 15
	};
}
