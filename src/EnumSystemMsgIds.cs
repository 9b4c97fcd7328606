/// <summary>
/// Codes of the system message; the pause code is the one ID_gameEngineSystemResp names.
/// </summary>
public enum EnumSystemMsgIds
{
	g_PAUSE = ID_gameEngineSystemResp.Paused,
}
