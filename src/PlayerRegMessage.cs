using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// The first request on a game server connection: it registers the login server's session with
/// the game server. Its "c" field carries the login server's cookie. The reply gives the game
/// server's own cookie, how many minutes it stays valid, the player's user id and the capital.
/// </summary>
public class PlayerRegMessage : GameEngineMsgBase
{
    /// <summary>
    /// Sent as JSON, not as the binary MSG_PLAYER_REGISTER: its fields are text, and the reply is
    /// JSON. The request id was chosen to match the reply's "regr".
    /// </summary>
    private const string MessageIdString = "reg";
    public const string MessageRespIdString = "regr";

    public string cookie;
    public uint cookieValidyTime;
    public uint playerUserId;
    public ushort capitalX;
    public ushort capitalY;

    /// <summary>
    /// Chosen keys: "id" the login session id (the login server's key for it), "name" the player
    /// name asked for (empty unless the first choice was taken), "typ" the registration type.
    /// The login cookie goes in "c", added by Code(cookie).
    /// </summary>
    public PlayerRegMessage(string p_loginSessionId, string p_playerName, byte p_regType, string p_loginCookie)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"id\":" + Json.Serialize(p_loginSessionId ?? string.Empty);
        request += ",\"name\":" + Json.Serialize(p_playerName ?? string.Empty);
        request += ",\"typ\":" + p_regType;
    }

    public PlayerRegMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// Chosen keys, each read when present: "c" the game server cookie (as the login server names
    /// its cookie), "cvt" its validity in minutes, "uid" the user id, "x" and "y" the capital.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_PLAYER_REGISTER_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        // ServerConnector takes the cookie from every reply, so a reply without one leaves it
        // empty rather than null.
        cookie = jsonData.Contains("c") ? (string)jsonData["c"] : string.Empty;
        if (jsonData.Contains("cvt"))
        {
            cookieValidyTime = (uint)(long)jsonData["cvt"];
        }
        if (jsonData.Contains("uid"))
        {
            playerUserId = (uint)(long)jsonData["uid"];
        }
        if (jsonData.Contains("x"))
        {
            capitalX = (ushort)(long)jsonData["x"];
        }
        if (jsonData.Contains("y"))
        {
            capitalY = (ushort)(long)jsonData["y"];
        }
    }
}
