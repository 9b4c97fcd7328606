using GameEngineLib;

public static class BuildingData
{
	/// <summary>
	/// A forge at level 1 is a wasteland while it is still being built (chosen: the upgrading
	/// state).
	/// </summary>
	public enum Status
	{
		WASTELAND = EnumBuildingStateIds.g_TOWN_BUILDING_STATE_UPGRADING,
	}
}
