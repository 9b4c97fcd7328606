using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONWarCaster;
using static GameMessages.Messages;

/// <summary>
/// JSON request that hands a store purchase to the server to check; the reply names the product
/// (status 0 or 510, already consumed, lets the client consume it).
/// </summary>
public class PlayerPurchaseVerifyJSONMessage : GameEngineMsgBase
{
    // Chosen: the reply's tag without its final "r", as the other JSON messages pair them.
    private const string MessageIdString = "vpt";
    public const string MessageRespIdString = "vptr";

    public string productId;

    /// <summary>
    /// Chosen keys, all texts: "be" store back end, "oid" order id, "pid" product id, "ptm"
    /// purchase time, "pst" purchase state, "pay" developer payload, "tok" purchase token.
    /// </summary>
    public PlayerPurchaseVerifyJSONMessage(string gameServerCookie, uint p_playerUserId, string p_backEnd, string p_orderId,
        string p_productId, string p_purchaseTime, string p_purchaseState, string p_developerPayload, string p_purchaseToken)
    {
        isBinaryMessage = false;
        request = "{\"req\":\"" + MessageIdString + "\"";
        request += ",\"ses\":" + gameServerSessionID;
        request += ",\"uid\":" + p_playerUserId;
        request += ",\"be\":" + Json.Serialize(p_backEnd ?? string.Empty);
        request += ",\"oid\":" + Json.Serialize(p_orderId ?? string.Empty);
        request += ",\"pid\":" + Json.Serialize(p_productId ?? string.Empty);
        request += ",\"ptm\":" + Json.Serialize(p_purchaseTime ?? string.Empty);
        request += ",\"pst\":" + Json.Serialize(p_purchaseState ?? string.Empty);
        request += ",\"pay\":" + Json.Serialize(p_developerPayload ?? string.Empty);
        request += ",\"tok\":" + Json.Serialize(p_purchaseToken ?? string.Empty);
    }

    public PlayerPurchaseVerifyJSONMessage(Byte[] response)
    {
        isBinaryMessage = false;
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return System.Text.Encoding.UTF8.GetBytes(request);
    }

    /// <summary>
    /// "pid", as sent, read when present.
    /// </summary>
    public override void Decode(Byte[] resp)
    {
        messageId = MSG_PURCHASE_VERIFY_JSON_RESP;

        IDictionary jsonData = Json.Deserialize(System.Text.Encoding.UTF8.GetString(resp)) as Dictionary<string, object>;

        errorId = (ushort)(long)jsonData["sta"];
        productId = jsonData.Contains("pid") ? (string)jsonData["pid"] : string.Empty;
    }
}
