using GameEngineLib;

namespace Constants
{
	/// <summary>
	/// Classes in the unit table that the tavern never offers: the unused class 0, the warcaster
	/// and the end of the table (which name goes with which was chosen).
	/// </summary>
	public static class HeroClasses
	{
		public const byte SIEGE_ENGINE		= (byte)EnumHeroClassIds.g_HERO_CLASS_FUTURE_USE;
		public const byte SIEGE_ASSESSOR	= (byte)EnumHeroClassIds.g_HERO_CLASS_WARCASTER;
		public const byte NOBILES			= (byte)EnumHeroClassIds.g_HERO_CLASS_MAX;
	}
}
