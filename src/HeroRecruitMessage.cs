/*
 * Encodes a 10-byte request to recruit a hero of a given class and level in the town at the given
 * coordinates, and decodes those values and the assigned hero id.
 */
using System;
using static GameMessages.Messages;

/// <summary>
/// Hero recruit message.
/// </summary>
public class HeroRecruitMessage : GameEngineMsgBase
{
    public ushort townX;
    public ushort townY;
    public byte heroClass;
    public byte heroLevel;
    public byte heroId;

    private ushort HeroRecruitMessageId = 18561;

    public HeroRecruitMessage(ushort p_townX, ushort p_townY,
        byte p_hero_class, byte p_hero_level)
    {
        messageId = HeroRecruitMessageId;
        
        // 10 bytes hold the 4-byte header, two ushort coordinates, the class and the level
        // exactly.
        InitCode(10);
        SetNextItem(p_townX);
        SetNextItem(p_townY);
        SetNextItem(p_hero_class);
        SetNextItem(p_hero_level);
    }

    public HeroRecruitMessage(Byte[] response)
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
        GetNextItem(out townX);
        GetNextItem(out townY);
        GetNextItem(out heroClass);
        GetNextItem(out heroLevel);
        // The reply adds heroId at offset 12, after the header (0–5), the coordinates (6–9), the
        // class (10) and the level (11).
        GetNextItem(out heroId);
    }
}
