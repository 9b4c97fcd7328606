/// <summary>
/// Column of SharedConstantsUnitAttributes.UnitAttributes: the loot one soldier carries, the
/// column HeroEngine.GetUnitLootByClassId reads.
/// </summary>
public enum GameDefinesUnitAttributes
{
	g_UNIT_ATTRIBUTES_CARRY_CAPACITY = 9,
}
