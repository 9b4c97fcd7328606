using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request for a page of a coalition's report headers newer than a time stamp, with the keys
/// ReportHeadersGetJSONMessage uses for the player's own.
/// </summary>
public class ReportCoalitionHeadersGetJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "rahg";
    public const string MessageRespIdString = "rahgr";

    public byte returnedItemCount;
    /// <summary>
    /// InboxMessageData entries.
    /// </summary>
    public ArrayList reportHeaders;

    public ReportCoalitionHeadersGetJSONMessage(string gameServerCookie, uint p_playerUserId, ushort p_coalitionId, ushort p_startIndex, uint p_timestamp)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
        request += ",\"cid\":" + p_coalitionId;
        request += ",\"ind\":" + p_startIndex;
        request += ",\"tim\":" + p_timestamp;
    }

    public ReportCoalitionHeadersGetJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// When sta is 0, "list" holds the headers, each key read when present: "_id", "typ", "tim",
    /// "to", "rname" (the fields the coalition views read). reportHeaders is empty, never null, on
    /// an error.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_REPORT_COALITION_HEADERS_GET_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        reportHeaders = new ArrayList();
        returnedItemCount = 0;

        if (errorId == 0 && jsonData.Contains("list"))
        {
            IList list = (IList)jsonData["list"];
            // A byte count, as ReportHeadersGetJSONMessage keeps it; a page holds at most 255.
            returnedItemCount = (byte)list.Count;
            for (int i = 0; i < returnedItemCount; i++)
            {
                IDictionary item = (IDictionary)list[i];
                InboxMessageData header = new InboxMessageData();
                header.reportDBId = item.Contains("_id") ? (string)item["_id"] : string.Empty;
                if (item.Contains("typ"))
                {
                    header.reportType = (byte)(long)item["typ"];
                }
                if (item.Contains("tim"))
                {
                    header.time = (uint)(long)item["tim"];
                }
                if (item.Contains("to"))
                {
                    header.receiverId = (uint)(long)item["to"];
                }
                header.receiverName = item.Contains("rname") ? (string)item["rname"] : string.Empty;
                reportHeaders.Add(header);
            }
        }
    }
}
