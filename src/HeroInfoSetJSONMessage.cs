/*
 * Sends a JSON request to rename one hero, named by owner id and hero id, and reads back only the
 * response id and status.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class HeroInfoSetJSONMessage : GameEngineMsgBase
{
    private const string MessageIdString = "his";
    public const string MessageRespIdString = "hisr";

    public string respId;

    public HeroInfoSetJSONMessage(string gameServerCookie, 
        uint p_ownerPlayerId, byte p_heroId, string p_name)
    {
        isBinaryMessage = false;
        // Backslashes are escaped before quotes, so the backslashes added for quotes are not
        // doubled: a"b becomes a\"b. A null name becomes an empty string, and other characters
        // pass through unchanged.
        string escapedName = (p_name ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"");
        request = "{\"req\":\"" + MessageIdString + "\"";
        request = request + ",\"ses\":" + gameServerSessionID;
        request = request + ",\"uid\":" + p_ownerPlayerId;
        request = request + ",\"hid\":" + p_heroId;
        request = request + ",\"name\":\"" + escapedName + "\"";
    }

    public HeroInfoSetJSONMessage(Byte[] response)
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
        messageId = 8242;

        string resp_str = System.Text.Encoding.UTF8.GetString(resp);

        IDictionary jsonData
            = MiniJSONWarCaster.Json.Deserialize(resp_str)
            as Dictionary<String, System.Object>;

        respId = (string)jsonData["res"];
        // Only the status is decoded; the new name is not echoed back into this object.
        errorId = (ushort)(long)jsonData["sta"];
    }
}
