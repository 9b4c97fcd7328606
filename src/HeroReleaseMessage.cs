/*
 * Sends a 6-byte request to release one hero; decoding reads only the common response header into
 * messageId, errorId and sessionId.
 */
using System;
using static GameMessages.Messages;


/// <summary>
/// Response: EmptyResponse
/// </summary>
public class HeroReleaseMessage : GameEngineMsgBase
{
    private ushort HeroReleaseMessageId = 18563;

    public HeroReleaseMessage(byte p_heroId)
    {
        messageId = HeroReleaseMessageId;

        InitCode(6);
        SetNextItem(p_heroId);
        // The pad byte fills the last byte of the 6-byte buffer.
        SetNextItem((byte)0); //pad
    }

    public HeroReleaseMessage(Byte[] response)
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
