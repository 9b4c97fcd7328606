using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request that renames the player; the reply carries only status (19: the name is taken).
/// </summary>
public class PlayerNameSetJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "pis";
    public const string MessageRespIdString = "pisr";

    public PlayerNameSetJSONMessage(string gameServerCookie, uint p_playerUserId, string p_name)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
        request += ",\"name\":" + Json.Serialize(p_name ?? string.Empty);
    }

    public PlayerNameSetJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    public override void Decode(Byte[] resp)
    {
        messageId = MSG_PLAYER_NAME_SET_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
    }
}
