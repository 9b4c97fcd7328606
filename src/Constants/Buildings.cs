using GameEngineLib;

namespace Constants
{
	/// <summary>
	/// Building types by the names BaseBuildingDialogScriptV2 uses. The hall of heroes is the
	/// garrison (its dialog shows the garrison actions), the fortification the walls (named by
	/// level), the ruins the campaign forge, which starts as a wasteland to repair (chosen), and
	/// the main building the wizard tower (chosen).
	/// </summary>
	public static class Buildings
	{
		public const ushort MAIN_BUILDING	= (ushort)EnumBuildingIds.g_TOWN_BUILDING_TOWER;
		public const ushort HALL_OF_HEROES	= (ushort)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS;
		public const ushort MARKETPLACE		= (ushort)EnumBuildingIds.g_TOWN_BUILDING_MARKET_PLACE;
		public const ushort TAVERN			= (ushort)EnumBuildingIds.g_TOWN_BUILDING_TAVERN;
		public const ushort FORTIFICATION	= (ushort)EnumBuildingIds.g_TOWN_BUILDING_WALLS;
		public const ushort THE_COALITION	= (ushort)EnumBuildingIds.g_TOWN_BUILDING_COALITION_HOUSE;
		public const ushort RUINS			= (ushort)EnumBuildingIds.g_TOWN_BUILDING_CAMPAIGN_FORGE;
	}
}
