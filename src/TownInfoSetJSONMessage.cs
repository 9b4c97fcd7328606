using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request that renames a town; the reply carries only status.
/// </summary>
public class TownInfoSetJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "tis";
    public const string MessageRespIdString = "tisr";

    /// <summary>
    /// Keys as TownInfoJSONMessage's: "uid" the owner, "x" and "y" the town, "name".
    /// </summary>
    public TownInfoSetJSONMessage(string gameServerCookie, ushort p_townX, ushort p_townY, uint p_ownerId, string p_name)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_ownerId;
        request += ",\"x\":" + p_townX;
        request += ",\"y\":" + p_townY;
        request += ",\"name\":" + Json.Serialize(p_name ?? string.Empty);
    }

    public TownInfoSetJSONMessage(Byte[] response)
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
        messageId = MSG_TOWN_INFO_SET_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
    }
}
