using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request for the player's invite code; the reply is read for status only.
/// </summary>
public class PlayerInviteCodeGetJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "icg";
    public const string MessageRespIdString = "icgr";

    public PlayerInviteCodeGetJSONMessage(string gameServerCookie, uint p_playerUserId)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
    }

    public PlayerInviteCodeGetJSONMessage(Byte[] response)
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
        messageId = MSG_PLAYER_INVITE_CODE_GET_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
    }
}
