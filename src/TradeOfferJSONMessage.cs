using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request on the market: action 1 offers items for sale, 2 asks to buy them, 3 accepts and 4
/// cancels the offer with the given trade id. The reply gives back the action.
/// </summary>
public class TradeOfferJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "ta";
    public const string MessageRespIdString = "tar";

    public ushort tradeAction;

    /// <summary>
    /// Keys: "x" and "y" the player's town, "act" the action, "ti", "tc" and "tp" the item type,
    /// count and price (as trade reports name them), "id" the trade id (as
    /// CoalitionMessageRemoveJSONMessage sends an id it got as "_id").
    /// </summary>
    public TradeOfferJSONMessage(string gameServerCookie, uint p_playerUserId, ushort p_townX, ushort p_townY, ushort p_action,
        ushort p_itemType, uint p_itemCount, uint p_price, string p_tradeId)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
        request += ",\"x\":" + p_townX;
        request += ",\"y\":" + p_townY;
        request += ",\"act\":" + p_action;
        request += ",\"ti\":" + p_itemType;
        request += ",\"tc\":" + p_itemCount;
        request += ",\"tp\":" + p_price;
        request += ",\"id\":" + Json.Serialize(p_tradeId ?? string.Empty);
    }

    public TradeOfferJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// "act", as sent, read when present whatever the status, since the client refreshes the
    /// market list for that action after a failed offer.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_TRADE_OFFER_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        if (jsonData.Contains("act"))
        {
            tradeAction = (ushort)(long)jsonData["act"];
        }
    }
}
