/*
 * Report action codes from 0 to 3.
 */
namespace GameEngineLib
{
	[System.Serializable]
	public enum EnumReportActions
	{
		g_REPORT_ACTION_MARK_AS_READ				= 0,
		g_REPORT_ACTION_SET_AS_ARCHIVED 			= 1,
		g_REPORT_ACTION_DELETE						= 2,
		g_REPORT_ACTION_UNARCHIVE					= 3,

		/// <summary>
		/// Equals the count of actions.
		/// </summary>
		g_REPORT_ACTION_MAX 						= 4
	};
}
