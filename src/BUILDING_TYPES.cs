/*
 * Gives the game's name GARRISON the engine library's g_TOWN_BUILDING_BARRACKS id.
 */
using GameEngineLib;

public enum BUILDING_TYPES
{
	GARRISON = EnumBuildingIds.g_TOWN_BUILDING_BARRACKS,
}
