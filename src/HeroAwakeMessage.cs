/*
 * Sends a 6-byte request (4-byte header, hero id, instant flag) to wake a hero, and decodes the
 * hero id, the flag and the time the hero will be ready.
 */
using System;
using static GameMessages.Messages;

public class HeroAwakeMessage : GameEngineMsgBase
{
    public byte heroId;
    public byte instantBuild;
    public uint timeAtReady;

    private ushort HeroAwakeMessageId = 18581;

    public HeroAwakeMessage(byte p_heroId, 
        byte p_instantBuild)
    {
        messageId = HeroAwakeMessageId;

        InitCode(6);
        SetNextItem(p_heroId);
        SetNextItem(p_instantBuild);
    }

    public HeroAwakeMessage(Byte[] response)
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
        GetNextItem(out heroId);
        // Reply layout: header 0–5, hero id 6, flag 7, timeAtReady 8–11, so no padding is needed.
        GetNextItem(out instantBuild);
        GetNextItem(out timeAtReady);
    }
}
