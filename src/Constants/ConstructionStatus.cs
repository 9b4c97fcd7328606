using GameEngineLib;

namespace Constants
{
	/// <summary>
	/// A building's status, numbered as EnumBuildingStateIds.
	/// </summary>
	public static class ConstructionStatus
	{
		public const byte BUILDING		= (byte)EnumBuildingStateIds.g_TOWN_BUILDING_STATE_UPGRADING;
		public const byte DOWNGRADING	= (byte)EnumBuildingStateIds.g_TOWN_BUILDING_STATE_DOWNGRADING;
	}
}
