/*
 * Exposes the engine library's g_REPORT_ALLIANCE_INVITE report type as a byte constant.
 */
using GameEngineLib;

public static class GenericReport
{
	public static class ReportType
	{
		public const byte CoalitionInvitedByLeader = (byte)EnumReportTypes.g_REPORT_ALLIANCE_INVITE;
	}
}
