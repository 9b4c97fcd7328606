/*
 * Builds a JSON request that sets a coalition's description for a player, sends it as UTF-8 bytes,
 * and reads back only the response id and status code.
 */
using MiniJSONWarCaster;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class CoalitionInfosSetJSONMessage : GameEngineMsgBase
{
    private const string MessageIdString = "ais";

    public const string MessageRespIdString = "aisr";

    public string respId;

    public CoalitionInfosSetJSONMessage(string gameServerCookie, uint p_playerUserId, ushort p_coalitionId, string p_description)
    {
        this.isBinaryMessage = false;
        this.request = "{\"req\":\"ais\"";
        this.request = this.request + ",\"ses\":" + GameEngineMsgBase.gameServerSessionID;
        this.request = this.request + ",\"uid\":" + p_playerUserId;
        this.request = this.request + ",\"cid\":" + p_coalitionId;
        // A null description leaves out the des key entirely; Json.Serialize turns a given string
        // into a JSON value before it is appended.
        if (p_description != null)
        {
            this.request = this.request + ",\"des\":" + Json.Serialize(p_description);
        }
    }

    public CoalitionInfosSetJSONMessage(byte[] response)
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
        this.messageId = 8208;
        string @string = Encoding.UTF8.GetString(resp);
        // The non-generic IDictionary indexer returns null for a missing key, so a missing res
        // leaves respId null, while a missing sta throws on unboxing.
        IDictionary dictionary = Json.Deserialize(@string) as Dictionary<string, object>;
        this.respId = (string)dictionary["res"];
        this.errorId = (ushort)((long)dictionary["sta"]);
    }
}
