namespace GameEngineLib
{
	/// <summary>
	/// Rows of SharedConstantsSpellAttributes.SpellAttributes.
	/// </summary>
	public enum EnumSpellGroups
	{
		Scouting = EnumSpellIds.g_SPELL_SCOUT,
	}
}
