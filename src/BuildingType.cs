/*
 * Gives the game's building names their ids from the engine library's EnumBuildingIds.
 */
using GameEngineLib;

public enum BuildingType
{
	Farm		= EnumBuildingIds.g_TOWN_BUILDING_FOOD,
	Coalition	= EnumBuildingIds.g_TOWN_BUILDING_COALITION_HOUSE,
	Forge		= EnumBuildingIds.g_TOWN_BUILDING_CAMPAIGN_FORGE,
}
