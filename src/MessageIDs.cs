using GameMessages;

/// <summary>
/// Ids the JSON replies carry once decoded, so GameEngine's switch routes them.
/// </summary>
public static class MessageIDs
{
	public const ushort ReportInfoGetJSON = Messages.MSG_REPORT_INFO_GET_JSON_RESP;
}
