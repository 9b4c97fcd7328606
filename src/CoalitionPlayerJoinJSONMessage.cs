/*
 * Builds a JSON request to add a player to a coalition and reads back only the response id and the
 * status code. The constructor leaves the object open so GameEngineMsgBase.Code(string) can append
 * the cookie and the closing brace. Decode sets a fixed message id instead of reading one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class CoalitionPlayerJoinJSONMessage : GameEngineMsgBase
{
    private const string MessageIdString = "apj";
    public const string MessageRespIdString = "apjr";

    public string respId;

    public CoalitionPlayerJoinJSONMessage(string gameServerCookie, 
        uint p_playerUserId, ushort p_coalition_id)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request = request + ",\"ses\":" + gameServerSessionID;
        request = request + ",\"uid\":" + p_playerUserId;
        request = request + ",\"cid\":" + p_coalition_id;
    }

    public CoalitionPlayerJoinJSONMessage(Byte[] response)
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
        messageId = 8211;

        string resp_str = System.Text.Encoding.UTF8.GetString(resp);

        IDictionary jsonData
            = MiniJSONWarCaster.Json.Deserialize(resp_str)
            as Dictionary<String, System.Object>;

        respId = (string)jsonData["res"];
        // "sta" must be present and hold an integer, because the value is unboxed as long before
        // it is narrowed to ushort; the other messages here treat zero as success.
        errorId = (ushort)(long)jsonData["sta"];
    }
}
