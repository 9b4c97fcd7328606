using System;
using GameEngineLib;

/// <summary>
/// The request sends a caravan with iron, lumber and stone from a town to another. The reply
/// carries only the error id.
/// </summary>
public class TradeCaravanSendMessage : GameEngineMsgBase
{
    public TradeCaravanSendMessage(ushort p_townX, ushort p_townY, ushort p_destX, ushort p_destY, uint p_iron, uint p_lumber, uint p_stone)
    {
        messageId = (ushort)EnumMessageIds.MSG_TRADE_CARAVAN_SEND;
        // 24 bytes: 4 town x, 6 town y, 8 destination x, 10 destination y (u16 each), 12 iron,
        // 16 lumber, 20 stone (u32 each).
        InitCode(24);
        SetNextItem(p_townX);
        SetNextItem(p_townY);
        SetNextItem(p_destX);
        SetNextItem(p_destY);
        SetNextItem(p_iron);
        SetNextItem(p_lumber);
        SetNextItem(p_stone);
    }

    public TradeCaravanSendMessage(byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    public override void Decode(byte[] resp)
    {
        InitDecode(resp);
    }
}
