using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request for a player's card: name, description (base64 of the UTF-8 text, as it was set)
/// and caster mod (a JSON text).
/// </summary>
public class PlayerInfosGetJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "pfg";
    public const string MessageRespIdString = "pfgr";

    public uint playerUserId;
    public string name;
    public string describtion;
    public string mod;

    /// <summary>
    /// "uid" is the player asked about.
    /// </summary>
    public PlayerInfosGetJSONMessage(string gameServerCookie, uint p_playerUserId)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
    }

    public PlayerInfosGetJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// When sta is 0: "uid", "name", "des" (as CoalitionInfosGetJSONMessage names a description)
    /// and "mod", each read when present; missing texts stay empty.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_PLAYER_INFOS_GET_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        name = string.Empty;
        describtion = string.Empty;
        mod = string.Empty;

        if (errorId == 0)
        {
            if (jsonData.Contains("uid"))
            {
                playerUserId = (uint)(long)jsonData["uid"];
            }
            if (jsonData.Contains("name"))
            {
                name = (string)jsonData["name"];
            }
            if (jsonData.Contains("des"))
            {
                describtion = (string)jsonData["des"];
            }
            if (jsonData.Contains("mod"))
            {
                mod = (string)jsonData["mod"];
            }
        }
    }
}
