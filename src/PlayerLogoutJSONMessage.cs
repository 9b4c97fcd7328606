using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// The request ends the player's game server session; the reply carries only status.
/// </summary>
public class PlayerLogoutJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "logout";
    public const string MessageRespIdString = "logoutr";

    public PlayerLogoutJSONMessage(string gameServerCookie, uint p_playerUserId)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
    }

    public PlayerLogoutJSONMessage(Byte[] response)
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
        messageId = MSG_PLAYER_LOGOUT_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
    }
}
