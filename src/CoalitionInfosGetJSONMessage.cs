/*
 * Builds a JSON text request for a coalition's info by coalition id and sends it as UTF-8 bytes.
 * It parses the JSON reply into a response id, a status code and, on status zero, the coalition's
 * name, description and id.
 */
using MiniJSONWarCaster;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class CoalitionInfosGetJSONMessage : GameEngineMsgBase
{
    private const string MessageIdString = "aig";

    public const string MessageRespIdString = "aigr";

    public string respId;

    public string name;

    public string describtion;

    public ushort coalitionId;

    public CoalitionInfosGetJSONMessage(string gameServerCookie, ushort p_coalitionId)
    {
        this.isBinaryMessage = false;
        this.request = "{\"req\":\"aig\"";
        this.request = this.request + ",\"ses\":" + GameEngineMsgBase.gameServerSessionID;
        // The user id is always sent as 0 in this request.
        this.request += ",\"uid\": 0";
        this.request = this.request + ",\"cid\":" + p_coalitionId;
    }

    public CoalitionInfosGetJSONMessage(byte[] response)
    {
        this.isBinaryMessage = false;
        this.Decode(response);
    }

    protected override byte[] Code()
    {
        return Encoding.UTF8.GetBytes(this.request);
    }

    public override void Decode(byte[] resp)
    {
        this.messageId = 8201;
        string @string = Encoding.UTF8.GetString(resp);
        IDictionary dictionary = Json.Deserialize(@string) as Dictionary<string, object>;
        this.respId = (string)dictionary["res"];
        // The status arrives as a boxed long, is unboxed and truncated to ushort, so 65537 would
        // become 1; a missing key makes the unboxing throw.
        this.errorId = (ushort)((long)dictionary["sta"]);
        if (this.errorId == 0)
        {
            // Each field is optional and keeps its previous value when its key is absent.
            if (dictionary.Contains("name"))
            {
                this.name = (string)dictionary["name"];
            }
            if (dictionary.Contains("des"))
            {
                this.describtion = (string)dictionary["des"];
            }
            if (dictionary.Contains("cid"))
            {
                this.coalitionId = (ushort)((long)dictionary["cid"]);
            }
        }
    }
}
