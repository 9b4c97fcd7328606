using GameEngineLib;

public static class BuildingProperty
{
	/// <summary>
	/// The buildings that recruit a class of soldiers: the garrison and the seven class barracks.
	/// Which name goes with which barracks was chosen.
	/// </summary>
	public enum Class
	{
		INFANTRY		= EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_SPEARMAN,
		LIGHT_SUPPORT	= EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_SWORDMAN,
		HEAVY_SUPPORT	= EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_AXEMAN,
		ARCHER			= EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_ARCHER,
		PRIEST			= EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_HEALER,
		CAVALLERY		= EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_HORSEMAN,
		SCOUT			= EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_ROGUE,
		SIEGE			= EnumBuildingIds.g_TOWN_BUILDING_BARRACKS,
	}
}
