/*
 * Builds a JSON request that renames a coalition on a player's behalf, sends it as UTF-8 bytes,
 * and reads back the response id and status code.
 */
using MiniJSONWarCaster;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class CoalitionNameSetJSONMessage : GameEngineMsgBase
{
    private const string MessageIdString = "ans";

    public const string MessageRespIdString = "ansr";

    public string respId;

    public CoalitionNameSetJSONMessage(string gameServerCookie, uint p_playerUserId, ushort p_coalition_id, string p_name)
    {
        this.isBinaryMessage = false;
        this.request = "{\"req\":\"ans\"";
        this.request = this.request + ",\"ses\":" + GameEngineMsgBase.gameServerSessionID;
        this.request = this.request + ",\"uid\":" + p_playerUserId;
        this.request = this.request + ",\"cid\":" + p_coalition_id;
        // Unlike the description setter, the name is appended even when null; Json.Serialize
        // decides how it appears.
        this.request = this.request + ",\"name\":" + Json.Serialize(p_name);
    }

    public CoalitionNameSetJSONMessage(byte[] response)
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
        // messageId is set here on decode, not in the request constructor, so only instances built
        // from a response carry it.
        this.messageId = 8200;
        string @string = Encoding.UTF8.GetString(resp);
        IDictionary dictionary = Json.Deserialize(@string) as Dictionary<string, object>;
        this.respId = (string)dictionary["res"];
        this.errorId = (ushort)((long)dictionary["sta"]);
    }
}
