/*
 * Mission reward kinds stored as int.
 */
namespace GameEngineLib
{
	[System.Serializable]
	public enum EnumMissonsRewards : int
	{		   
		/// <summary>
		/// Zero is also the default for any unset reward value.
		/// </summary>
		g_MISSION_REWARD_NONE 				= 0,		
		g_MISSION_REWARD_GOLD				= 1,
		g_MISSION_REWARD_VMONEY				= 2,
		g_MISSION_REWARD_LUMBER				= 3,
		g_MISSION_REWARD_IRON				= 4,
		g_MISSION_REWARD_STONE				= 5,
		g_MISSION_REWARD_ALL_RESOURCES		= 6,
	};
}
