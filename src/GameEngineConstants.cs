using GameEngineLib;

/// <summary>
/// Row and column names of SharedConstantsSpellAttributes.SpellAttributes.
/// </summary>
public static class GameEngineConstants
{
	public enum SpellId
	{
		HeroResurrect = EnumSpellIds.g_SPELL_HERO_AWAKE,
	}

	public enum SpellAttribute
	{
		MpCost = 1,
	}
}
