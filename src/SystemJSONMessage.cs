using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// A notice the game server sends unasked, with tag "sys": sta is an ID_gameEngineSystemResp code
/// (3 the session timed out, 30 the server pauses for maintenance).
/// </summary>
public class SystemJSONMessage : GameEngineMsgBase
{
    public const string MessageRespIdString = "sys";

    public string message;
    public byte status;

    public SystemJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    /// <summary>
    /// Chosen keys, read when present: "mes" the text shown to the player (the key messages use),
    /// "sst" the server state (an EnumServerStates value), which is only logged.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_SYSTEM_INFO_JSON;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        message = jsonData.Contains("mes") ? (string)jsonData["mes"] : string.Empty;
        if (jsonData.Contains("sst"))
        {
            status = (byte)(long)jsonData["sst"];
        }
    }
}
