using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request for the items on sale in the shop; the reply lists them and gives the store key
/// the purchase handler is set up with.
/// </summary>
public class PlayerPurchaseItemsGetJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "vpg";
    public const string MessageRespIdString = "vpgr";

    public string key;
    public PurchaseItemData[] purchaseItems;

    public struct PurchaseItemData
    {
        public string productId;
        public int amount;
        /// <summary>
        /// An EnumPurchaseType value.
        /// </summary>
        public byte type;
        public uint expires;
        public int priceInCents;
    }

    public PlayerPurchaseItemsGetJSONMessage(string gameServerCookie, uint p_playerUserId)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
    }

    public PlayerPurchaseItemsGetJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// Chosen keys, each read when present: "key", and "list" the items: "pid" product id, "amo"
    /// amount, "typ" type, "ex" expiry time (the key report headers use for it), "cen" price in
    /// cents. purchaseItems is never null, since its length is logged before the status is looked
    /// at.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_PURCHASE_ITEMS_GET_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        key = jsonData.Contains("key") ? (string)jsonData["key"] : string.Empty;

        IList list = jsonData.Contains("list") ? (IList)jsonData["list"] : new List<object>();
        purchaseItems = new PurchaseItemData[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            IDictionary item = (IDictionary)list[i];
            purchaseItems[i].productId = item.Contains("pid") ? (string)item["pid"] : string.Empty;
            if (item.Contains("amo"))
            {
                purchaseItems[i].amount = (int)(long)item["amo"];
            }
            if (item.Contains("typ"))
            {
                purchaseItems[i].type = (byte)(long)item["typ"];
            }
            if (item.Contains("ex"))
            {
                purchaseItems[i].expires = (uint)(long)item["ex"];
            }
            if (item.Contains("cen"))
            {
                purchaseItems[i].priceInCents = (int)(long)item["cen"];
            }
        }
    }
}
