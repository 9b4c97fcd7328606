using GameMessages;

/// <summary>
/// Ids the JSON replies carry once decoded, so GameEngine's switch routes them.
/// </summary>
public enum GameEngineProtoMsgType
{
	reportInfoUpdate = Messages.MSG_REPORT_INFO_UPDATE_JSON_RESP,
}
