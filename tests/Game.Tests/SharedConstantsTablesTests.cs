using GameEngineLib;
using Xunit;

public class SharedConstantsTablesTests
{
	// ConstructionCosts looks costs up by building type and HeroEngine, TavernProducts and
	// HeroDetails read unit attributes by class id, so each table's row i must be id i.
	[Fact]
	public void CostAndUnitRowsAreIndexedByTheirIds()
	{
		ushort[,] costs = new SharedConstantsBuildingCosts().BuildingCosts;
		Assert.Equal((int)EnumBuildingIds.g_TOWN_BUILDING_TYPE_MAX, costs.GetLength(0));
		for (int i = 0; i < costs.GetLength(0); i++)
		{
			Assert.Equal(i, costs[i, 0]);
		}

		short[,] units = new SharedConstantsUnitAttributes().UnitAttributes;
		Assert.Equal((int)EnumHeroClassIds.g_HERO_CLASS_MAX, units.GetLength(0));
		for (int i = 0; i < units.GetLength(0); i++)
		{
			Assert.Equal(i, units[i, 0]);
		}

		ushort[,] spells = new SharedConstantsSpellAttributes().SpellAttributes;
		Assert.Equal((int)EnumSpellIds.g_SPELL_HERO_AWAKE, spells[(int)EnumSpellIds.g_SPELL_HERO_AWAKE, 0]);
	}

	// Every building a count or a prerequisite names is a type that has costs.
	[Fact]
	public void CountAndDependencyRowsNameKnownBuildings()
	{
		ushort[,] max = new SharedConstantsBuildingCountMax().BuildingCountMax;
		for (int i = 0; i < max.GetLength(0); i++)
		{
			Assert.InRange(max[i, 0], 1, (int)EnumBuildingIds.g_TOWN_BUILDING_TYPE_MAX - 1);
		}

		ushort[,] deps = new SharedConstantsBuildingDependencies().BuildingDependencies;
		for (int i = 0; i < deps.GetLength(0); i++)
		{
			Assert.InRange(deps[i, 0], 1, (int)EnumBuildingIds.g_TOWN_BUILDING_TYPE_MAX - 1);
			Assert.InRange(deps[i, 1], 1, (int)EnumBuildingIds.g_TOWN_BUILDING_TYPE_MAX - 1);
		}
	}
}
