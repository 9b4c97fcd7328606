using GameEngineLib;

namespace Constants
{
	/// <summary>
	/// Status of a construction queue item, numbered as EnumBuildingStateIds. The dialog pairs
	/// FINISHED_BUILD with downgrades and FINISHED_DOWNGRADE with upgrades, so they were taken as
	/// the queued downgrade and the queued upgrade (chosen).
	/// </summary>
	public static class ConstructionQueItemStatus
	{
		public const byte UPGRADING				= (byte)EnumBuildingStateIds.g_TOWN_BUILDING_STATE_UPGRADING;
		public const byte DOWNGRADING			= (byte)EnumBuildingStateIds.g_TOWN_BUILDING_STATE_DOWNGRADING;
		public const byte FINISHED_DOWNGRADE	= (byte)EnumBuildingStateIds.g_TOWN_BUILDING_STATE_QUEUE_UPGRADE;
		public const byte FINISHED_BUILD		= (byte)EnumBuildingStateIds.g_TOWN_BUILDING_STATE_QUEUE_DOWNGRADE;
	}
}
