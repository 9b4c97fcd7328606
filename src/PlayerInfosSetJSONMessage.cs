using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request that sets the player's description or caster mod; the reply carries only status.
/// The callers set one of the two at a time and pass the other empty, so an empty one is left out
/// and the server keeps its old value.
/// </summary>
public class PlayerInfosSetJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "pss";
    public const string MessageRespIdString = "pssr";

    /// <summary>
    /// Keys as PlayerInfosGetJSONMessage's reply: "des" the description (base64 of the UTF-8
    /// text), "mod" the caster mod (a JSON text).
    /// </summary>
    public PlayerInfosSetJSONMessage(string gameServerCookie, uint p_playerUserId, string p_describtion, string p_mod)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
        if (!string.IsNullOrEmpty(p_describtion))
        {
            request += ",\"des\":" + Json.Serialize(p_describtion);
        }
        if (!string.IsNullOrEmpty(p_mod))
        {
            request += ",\"mod\":" + Json.Serialize(p_mod);
        }
    }

    public PlayerInfosSetJSONMessage(Byte[] response)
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
        messageId = MSG_PLAYER_INFOS_SET_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
    }
}
