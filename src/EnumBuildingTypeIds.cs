/*
 * Gives enumBldMarketplace the engine library's g_TOWN_BUILDING_MARKET_PLACE id as its value.
 */
using GameEngineLib;

public enum EnumBuildingTypeIds
{
	enumBldMarketplace = EnumBuildingIds.g_TOWN_BUILDING_MARKET_PLACE,
}
