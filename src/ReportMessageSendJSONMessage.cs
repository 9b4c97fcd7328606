using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request that sends a message to another player, named by id or, when the id is 0, by
/// name. The reply gives the id of the report it became.
/// </summary>
public class ReportMessageSendJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "ms";
    public const string MessageRespIdString = "msr";

    public string sentReportId;

    /// <summary>
    /// Keys as report headers name them: "to" the receiver id, "rname" the receiver name, and
    /// "mes" the text, as a type 100 report carries it.
    /// </summary>
    public ReportMessageSendJSONMessage(string gameServerCookie, uint p_playerUserId, string p_receiverName, string p_message, uint p_receiverId)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
        request += ",\"to\":" + p_receiverId;
        request += ",\"rname\":" + Json.Serialize(p_receiverName ?? string.Empty);
        request += ",\"mes\":" + Json.Serialize(p_message ?? string.Empty);
    }

    public ReportMessageSendJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// "_id" the new report's id (the key of report ids in headers), read when present.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_REPORT_MESSAGE_SEND_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        sentReportId = jsonData.Contains("_id") ? (string)jsonData["_id"] : string.Empty;
    }
}
