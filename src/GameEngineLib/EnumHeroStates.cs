namespace GameEngineLib
{
	/// <summary>
	/// A hero in a coma is the injured state of the wire; an awake spell moves it to awaking.
	/// </summary>
	public enum EnumHeroStates
	{
		STATE_COMA		= EnumHeroStateIds.g_HERO_STATE_INJURED,
		STATE_AWAKENING	= EnumHeroStateIds.g_HERO_STATE_AWAKING,
	}
}
