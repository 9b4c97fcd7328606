/*
 * Builds a JSON request that removes an item, identified by a string id, from a coalition on a
 * player's behalf. It sends the request as UTF-8 bytes and reads back the response id and status
 * code.
 */
using MiniJSONWarCaster;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class CoalitionMessageRemoveJSONMessage : GameEngineMsgBase
{
    private const string MessageIdString = "ard";

    public const string MessageRespIdString = "ardr";

    public string respId;

    public CoalitionMessageRemoveJSONMessage(string gameServerCookie, uint p_playerUserId, ushort p_coalitionId, string p_id)
    {
        this.isBinaryMessage = false;
        this.request = "{\"req\":\"ard\"";
        this.request = this.request + ",\"ses\":" + GameEngineMsgBase.gameServerSessionID;
        this.request = this.request + ",\"uid\":" + p_playerUserId;
        this.request = this.request + ",\"cid\":" + p_coalitionId;
        // The id passes through Json.Serialize instead of plain concatenation, unlike the numeric
        // fields above.
        this.request = this.request + ",\"id\":" + Json.Serialize(p_id);
    }

    public CoalitionMessageRemoveJSONMessage(byte[] response)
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
        this.messageId = 8215;
        string @string = Encoding.UTF8.GetString(resp);
        IDictionary dictionary = Json.Deserialize(@string) as Dictionary<string, object>;
        this.respId = (string)dictionary["res"];
        // Status is unboxed as long and then cast to ushort; Decode takes no further action on any
        // status value.
        this.errorId = (ushort)((long)dictionary["sta"]);
    }
}
