/*
 * Scout mode codes from 0 to 4; LAST, at 5, lies one past the final mode.
 */
namespace GameEngineLib
{
	[System.Serializable]
	public enum EnumScoutModesIds
	{
		g_SCOUT_MODE_RESOURCES									= 0,
		g_SCOUT_MODE_MILITARY									= 1,
		g_SCOUT_MODE_BUILDINGS									= 2,
		g_SCOUT_MODE_BY_CLIENT									= 3,
		g_SCOUT_MODE_ALL										= 4,
		g_SCOUT_MODE_LAST										= 5
	};
}
