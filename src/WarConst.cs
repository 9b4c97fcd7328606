using GameEngineLib;

public static class WarConst
{
	/// <summary>
	/// A building's status, numbered as EnumBuildingStateIds; "not active" is the building under
	/// construction, and the two queue names are the queued upgrade and downgrade (chosen).
	/// </summary>
	public enum TBuildingStatus
	{
		ACTIVE						= EnumBuildingStateIds.g_TOWN_BUILDING_STATE_IDLE,
		NOT_ACTIVE					= EnumBuildingStateIds.g_TOWN_BUILDING_STATE_UPGRADING,
		DOWNGRADING					= EnumBuildingStateIds.g_TOWN_BUILDING_STATE_DOWNGRADING,
		CONSTRUCTION_QUEUING		= EnumBuildingStateIds.g_TOWN_BUILDING_STATE_QUEUE_UPGRADE,
		CONSTRUCTION_TOBE_QUEUED	= EnumBuildingStateIds.g_TOWN_BUILDING_STATE_QUEUE_DOWNGRADE,
	}
}
