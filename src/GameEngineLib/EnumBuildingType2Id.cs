namespace GameEngineLib
{
	/// <summary>
	/// Building types by the names the tutorial missions use. The hall of heroes is taken as the
	/// tavern, where heroes are recruited (chosen).
	/// </summary>
	public enum EnumBuildingType2Id
	{
		GarrisonBuilding	= EnumBuildingIds.g_TOWN_BUILDING_BARRACKS,
		HallOfHeroes		= EnumBuildingIds.g_TOWN_BUILDING_TAVERN,
		SwordsmithyBuilding	= EnumBuildingIds.g_TOWN_BUILDING_WEAPON_SMITH,
		FarmBuilding		= EnumBuildingIds.g_TOWN_BUILDING_FOOD,
	}
}
