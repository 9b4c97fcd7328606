using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// The request asks for a new game server cookie before the current one expires. The reply gives
/// the new cookie and how many minutes it stays valid, with the keys PlayerRegMessage's reply uses.
/// </summary>
public class PlayerSessionRefreshJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "refresh";
    public const string MessageRespIdString = "refreshr";

    public string cookie;
    public uint cookieValidyTime;

    public PlayerSessionRefreshJSONMessage(string gameServerCookie, uint p_playerUserId)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
    }

    public PlayerSessionRefreshJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// Chosen keys: "c" the new cookie, "cvt" its validity in minutes.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_SESSION_REFRESH_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        // ServerConnector takes the cookie from every reply, so a reply without one leaves it
        // empty rather than null.
        cookie = jsonData.Contains("c") ? (string)jsonData["c"] : string.Empty;
        if (jsonData.Contains("cvt"))
        {
            cookieValidyTime = (uint)(long)jsonData["cvt"];
        }
    }
}
