using GameEngineLib;

/// <summary>
/// The paths of the shared missions, numbered as in EnumMissions.
/// </summary>
public static class MissionUtil
{
	public const byte MISSION_PATH_SHARED_8		= (byte)EnumMissions.g_MISSION_PATH_SHARED_1;
	public const byte MISSION_PATH_SHARED_9		= (byte)EnumMissions.g_MISSION_PATH_SHARED_2;
	public const byte MISSION_PATH_SHARED_10	= (byte)EnumMissions.g_MISSION_PATH_SHARED_3;
	public const byte MISSION_PATH_SHARED_11	= (byte)EnumMissions.g_MISSION_PATH_SHARED_4;
	public const byte MISSION_PATH_SHARED_12	= (byte)EnumMissions.g_MISSION_PATH_SHARED_MAX;
}
