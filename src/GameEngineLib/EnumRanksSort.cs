/*
 * Rank sort keys.
 */
namespace GameEngineLib
{
	[System.Serializable]
	public enum EnumRanksSort
	{
		g_RANKS_SORT_POPULATION									= 0,
		g_RANKS_SORT_LOOT										= 1,
		g_RANKS_SORT_KILLS										= 2,
		/// <summary>
		/// Takes 3 by following the previous member.
		/// </summary>
		g_RANKS_SORT_CAMPAIGN,

		/// <summary>
		/// An alias sharing value 0.
		/// </summary>
		g_RANKS_SORT_POP = g_RANKS_SORT_POPULATION,

	};
}
