/*
 * Mission action kinds stored as int, with zero meaning none.
 */
namespace GameEngineLib
{
	[System.Serializable]
	public enum EnumMissonsActions : int
	{
		g_MA_NONE 							= 0,
		g_MA_VMONEY							= 1,
		g_MA_SWORDMAN						= 2,
	};		
}
