namespace GameEngineLib
{
	/// <summary>
	/// Class ids start at 1; 0 is kept unused and must not be given to a hero.
	/// </summary>
	[System.Serializable]
	public enum EnumHeroClassIds
	{
		g_HERO_CLASS_FUTURE_USE									= 0,    // VIRTUAL BYTE - DO NOT TOUCH
		g_HERO_CLASS_SPEARMAN									= 1,  // Hero Always Starts with Value 1! g_HERO_CLASS_SPEARMAN		
		g_HERO_CLASS_SWORDMAN									= 2,  // Hero Always Starts with Value 1! g_HERO_CLASS_SPEARMAN		
		g_HERO_CLASS_AXEMAN										= 3,	// Hero Always Starts with Value 1! g_HERO_CLASS_SPEARMAN		
		g_HERO_CLASS_ARCHER										= 4,	// Hero Always Starts with Value 1! g_HERO_CLASS_SPEARMAN		
		g_HERO_CLASS_HEALER										= 5,	// Hero Always Starts with Value 1! g_HERO_CLASS_SPEARMAN		
		g_HERO_CLASS_HORSEMAN									= 6,  // Hero Always Starts with Value 1! g_HERO_CLASS_SPEARMAN		
		g_HERO_CLASS_ROGUE										= 7, // Hero Always Starts with Value 1! g_HERO_CLASS_SPEARMAN
		/// <summary>
		/// Barrack classes use ids 1-7 and the count is 8; the warcaster reuses 8, so the count
		/// must stay at 8 or it collides.
		/// </summary>
		g_HERO_CLASS_BARRACK_COUNT								= 8,    // *WARNING* - MAXING SPEARMAN ID TO 8, Requires terrible logic!
		g_HERO_CLASS_WARCASTER									= g_HERO_CLASS_BARRACK_COUNT,

		//************ Max Barrack Count can not be more than 8 !!*******************
		g_HERO_CLASS_MAX										= 9,	// MAX BARRACK COUNT + 1

	};
}
