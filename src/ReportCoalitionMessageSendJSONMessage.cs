using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request that sends a message to every member of a coalition. The reply gives the id of
/// the report it became.
/// </summary>
public class ReportCoalitionMessageSendJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "cms";
    public const string MessageRespIdString = "cmsr";

    public string sentReportId;

    /// <summary>
    /// Keys as ReportMessageSendJSONMessage's, with "cid" the coalition.
    /// </summary>
    public ReportCoalitionMessageSendJSONMessage(string gameServerCookie, uint p_playerUserId, ushort p_coalitionId, string p_message)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
        request += ",\"cid\":" + p_coalitionId;
        request += ",\"mes\":" + Json.Serialize(p_message ?? string.Empty);
    }

    public ReportCoalitionMessageSendJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// "_id" the new report's id, read when present.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_REPORT_ALLIANCE_MESSAGE_SEND_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        sentReportId = jsonData.Contains("_id") ? (string)jsonData["_id"] : string.Empty;
    }
}
