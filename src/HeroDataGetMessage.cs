using System;
using GameMessages.Messages;

/// <summary>
/// Class for receiving hero details.
/// </summary>
public class HeroDataGetMessage : GameEngineMsgBase
{
    public HeroData heroDetails;

    private ushort HeroDataGetMessageId = 18565;

    public HeroDataGetMessage(byte p_heroId)
    {
        messageId = HeroDataGetMessageId;        
        // 6 bytes: 4 header, hero id, one padding byte.
        InitCode(6);
        SetNextItem(p_heroId);
        SetNextItem((byte)0); //pad
    }

    public HeroDataGetMessage(Byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// The read order below must match the server layout exactly; field widths come from the
    /// HeroData field types.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        heroDetails = new HeroData();

        InitDecode(resp);
        GetNextItem(ref heroDetails.homeTownX);
        GetNextItem(ref heroDetails.homeTownY);
        GetNextItem(ref heroDetails.experience);
        GetNextItem(ref heroDetails.offencePower);
        GetNextItem(ref heroDetails.defencePower);

        // Skills and equipment are 8 bytes each, read one by one.
        heroDetails.skill = new byte[8];
        for (int i = 0; i < 8; i++)
        {
            GetNextItem(ref heroDetails.skill[i]);
        }

        heroDetails.equipment = new byte[8];
        for (int i = 0; i < 8; i++)
        {
            GetNextItem(ref heroDetails.equipment[i]);
        }

        GetNextItem(ref heroDetails.heroId);
        GetNextItem(ref heroDetails.classId);
        GetNextItem(ref heroDetails.level);
        GetNextItem(ref heroDetails.state);
        GetNextItem(ref heroDetails.hitPoints);
        GetNextItem(ref heroDetails.hitPointsMax);
        GetNextItem(ref heroDetails.specialSkill);
        // Padding bytes keep the army id and the end of the record aligned.
        IgnoreNextFreeByte();
        GetNextItem(ref heroDetails.armyId);
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();
    }
}
