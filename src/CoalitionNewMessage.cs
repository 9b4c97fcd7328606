/*
 * Sends a header-only binary request of 4 bytes (message id and session id) and reads the new
 * coalition's id from the reply, right after its 6-byte response header.
 */
using System;
using static GameMessages.Messages;

public class CoalitionNewMessage : GameEngineMsgBase
{
    private ushort coalitionNewMsg_id = 18545;
    public ushort coalitionId;

    public CoalitionNewMessage()
    {
        messageId = coalitionNewMsg_id;

        InitCode(4);
    }

    public CoalitionNewMessage(Byte[] response)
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
        GetNextItem(out coalitionId);
    }
}
