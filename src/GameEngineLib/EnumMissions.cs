/*
 * Daily and shared mission path numbers.
 */
namespace GameEngineLib
{
	[System.Serializable]
	public enum EnumMissions
	{
		g_MISSION_PATH_DAILY_1 = 6, 
		g_MISSION_PATH_DAILY_2 = 7, 
		/// <summary>
		/// Equals g_MISSION_PATH_SHARED_1, so both names map to 8.
		/// </summary>
		g_MISSION_PATH_MAX = 8,
		
		g_MISSION_PATH_SHARED_1 = 8, 
		g_MISSION_PATH_SHARED_2 = 9, 
		g_MISSION_PATH_SHARED_3 = 10, 
		g_MISSION_PATH_SHARED_4 = 11, 
		g_MISSION_PATH_SHARED_MAX = 12,
		
		g_MISSION_MAX = 50
	};
}
