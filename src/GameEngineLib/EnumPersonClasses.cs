namespace GameEngineLib
{
	/// <summary>
	/// Soldier classes by the names the tutorial missions use (the swordmen mission counts
	/// spademen).
	/// </summary>
	public enum EnumPersonClasses
	{
		e_spear		= EnumHeroClassIds.g_HERO_CLASS_SPEARMAN,
		e_spademan	= EnumHeroClassIds.g_HERO_CLASS_SWORDMAN,
	}
}
