using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;

public class NewPlayerInviteJSONMessage : GameEngineMsgBase
{
    /// <summary>
    /// The message id string to be sent in the request
    /// </summary>
    private const string MessageIdString = "inv";

    /// <summary>
    /// The message respose id string
    /// </summary>
    public const string MessageRespIdString = "invr";

    public string respId;
    /// <summary>
    /// The constructor to be used when sending a request to the gameserver
    /// </summary>
    /// <param name="gameServerCookie">Session ID</param>
    public NewPlayerInviteJSONMessage(string gameServerCookie, uint p_playerUserId, string p_email, string p_message)
    {
        isBinaryMessage = false;

        request = "{\"req\":\"" + MessageIdString + "\"";

        request += ",\"ses\":" + gameServerSessionID;

        // The id is written unquoted, as a JSON number.
        request += ",\"uid\":" + p_playerUserId;

        // Json.Serialize quotes and escapes the address so embedded quotes cannot break the
        // request; a null address is sent as an empty string rather than null.
        request += ",\"to\":" + Json.Serialize(p_email ?? string.Empty);

        request += ",\"mes\":" + Json.Serialize(p_message ?? string.Empty);
    }

    /// <summary>
    /// The constructor to be used when we receive a response from the server
    /// </summary>
    /// <param name="response">Response.</param>
    public NewPlayerInviteJSONMessage(byte[] response)
    {
        isBinaryMessage = false;

        Decode(response);
    }

    /// <summary>
    /// Encode this request into bytes
    /// to the server
    /// </summary>
    /// <returns>Encoded request</returns>
    protected override byte[] Code()
    {
        return System.Text.UTF8Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// Figures out what response the server sent and parses it accordingly
    /// </summary>
    /// <param name="resp">Response from the server that we must decode</param>
    public override void Decode(byte[] resp)
    {
        messageId = 8216;

        // Reinterpret cast to string.  Now we have json.
        string jsonMessage = System.Text.UTF8Encoding.UTF8.GetString(resp);

        // If the reply is not a JSON object, the "as" cast gives null and the lookups below throw.
        IDictionary jsonRet = Json.Deserialize(jsonMessage) as Dictionary<string, object>;

        // A missing "res" or "sta" key throws KeyNotFoundException.
        respId = (string)jsonRet["res"];
        // MiniJSON returns whole numbers boxed as long, so unbox to long first; a status above
        // 65535 wraps when narrowed.
        errorId = (UInt16)(long)jsonRet["sta"];
    }
}
