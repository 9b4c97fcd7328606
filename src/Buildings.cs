/*
 * Names two EnumBuildingIds values from the engine library for the game's code.
 */
using GameEngineLib;

public enum Buildings
{
	HEROESHOUSE	= EnumBuildingIds.g_TOWN_BUILDING_TAVERN,
	WALLS		= EnumBuildingIds.g_TOWN_BUILDING_WALLS,
}
