using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request for a page of market offers, filtered by owner, item type and action (0 for any);
/// keys as TradeOfferJSONMessage's.
/// </summary>
public class TradeItemsGetJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "tog";
    public const string MessageRespIdString = "togr";

    public byte returnedCount;
    public uint startIndex;
    public TradeItemInternal[] tradeItems;

    /// <summary>
    /// Keys: "x" and "y" the player's town, "fuid" (chosen) the owner to filter on, "ti" the item
    /// type, "act" the action, "ind" the start index (as ReportHeadersGetJSONMessage names it).
    /// </summary>
    public TradeItemsGetJSONMessage(string gameServerCookie, uint p_playerUserId, ushort p_townX, ushort p_townY, uint p_filterUid,
        ushort p_filterType, ushort p_filterAction, uint p_startIndex)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
        request += ",\"x\":" + p_townX;
        request += ",\"y\":" + p_townY;
        request += ",\"fuid\":" + p_filterUid;
        request += ",\"ti\":" + p_filterType;
        request += ",\"act\":" + p_filterAction;
        request += ",\"ind\":" + p_startIndex;
    }

    public TradeItemsGetJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// When sta is 0: "ind" the start index and "list" the offers, each key read when present:
    /// "_id", "uid" owner, "x", "y" the owner's town, "act", "ti", "tc", "tp", "tim" time put on
    /// sale. tradeItems is empty, never null, on an error.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_TRADE_ITEMS_GET_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        returnedCount = 0;
        tradeItems = new TradeItemInternal[0];

        if (errorId == 0)
        {
            if (jsonData.Contains("ind"))
            {
                startIndex = (uint)(long)jsonData["ind"];
            }
            IList list = jsonData.Contains("list") ? (IList)jsonData["list"] : new List<object>();
            // A byte count; a page holds at most 255 offers.
            returnedCount = (byte)list.Count;
            tradeItems = new TradeItemInternal[returnedCount];
            for (int i = 0; i < returnedCount; i++)
            {
                IDictionary item = (IDictionary)list[i];
                TradeItemInternal tradeItem = new TradeItemInternal();
                tradeItem.id = item.Contains("_id") ? (string)item["_id"] : string.Empty;
                if (item.Contains("uid"))
                {
                    tradeItem.uid = (uint)(long)item["uid"];
                }
                if (item.Contains("x"))
                {
                    tradeItem.x = (ushort)(long)item["x"];
                }
                if (item.Contains("y"))
                {
                    tradeItem.y = (ushort)(long)item["y"];
                }
                if (item.Contains("act"))
                {
                    tradeItem.action = (ushort)(long)item["act"];
                }
                if (item.Contains("ti"))
                {
                    tradeItem.type = (ushort)(long)item["ti"];
                }
                if (item.Contains("tc"))
                {
                    tradeItem.count = (uint)(long)item["tc"];
                }
                if (item.Contains("tp"))
                {
                    tradeItem.price = (uint)(long)item["tp"];
                }
                if (item.Contains("tim"))
                {
                    tradeItem.time = (uint)(long)item["tim"];
                }
                tradeItems[i] = tradeItem;
            }
        }
    }
}
