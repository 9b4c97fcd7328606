/*
 * Encodes an 8-byte war declaration from one coalition on another and decodes the two ids and the
 * war start time from the reply.
 */
using System;
using static GameMessages.Messages;

public class CoalitionWarDeclareMessage : GameEngineMsgBase
{
    public ushort fromCoalitionId;
    public ushort toCoalitionId;
    public uint warStartTime;

    private ushort coalitionWarDeclareMsg_id = 18585;

    public CoalitionWarDeclareMessage(ushort p_from_alliance_id,
        ushort p_to_alliance_id)
    {
        messageId = coalitionWarDeclareMsg_id;

        // 8 bytes hold the 4-byte header and the two ushort coalition ids exactly.
        InitCode(8);
        SetNextItem(p_from_alliance_id);
        SetNextItem(p_to_alliance_id);
    }

    public CoalitionWarDeclareMessage(Byte[] response)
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
        GetNextItem(out fromCoalitionId);
        GetNextItem(out toCoalitionId);
        // The two skipped bytes put the 32-bit start time on a 4-byte boundary: header 0–5, from
        // 6–7, to 8–9, gap 10–11, start time 12–15.
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();
        GetNextItem(out warStartTime);
    }
}
