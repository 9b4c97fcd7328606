/*
 * Requests one hero's details with a 6-byte message and unpacks the reply field by field into a
 * new HeroData. Each field's width comes from the type of its HeroData member through GetNextItem
 * overload resolution, so changing a member type shifts every later offset. The reply must
 * therefore follow exactly this field order.
 */
using System;
using static GameMessages.Messages;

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
        InitCode(6);
        SetNextItem(p_heroId);
        // The pad byte makes the written data fill the 6-byte buffer: 4-byte header, hero id, pad.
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

    public override void Decode(byte[] resp)
    {
        heroDetails = new HeroData();

        InitDecode(resp);
        GetNextItem(out heroDetails.homeTownX);
        GetNextItem(out heroDetails.homeTownY);
        GetNextItem(out heroDetails.experience);
        GetNextItem(out heroDetails.offencePower);
        GetNextItem(out heroDetails.defencePower);

        // Skills and equipment are always read as fixed 8-byte arrays, whatever the hero.
        heroDetails.skill = new byte[8];
        for (int i = 0; i < 8; i++)
        {
            GetNextItem(out heroDetails.skill[i]);
        }

        heroDetails.equipment = new byte[8];
        for (int i = 0; i < 8; i++)
        {
            GetNextItem(out heroDetails.equipment[i]);
        }

        GetNextItem(out heroDetails.heroId);
        GetNextItem(out heroDetails.classId);
        GetNextItem(out heroDetails.level);
        GetNextItem(out heroDetails.state);
        GetNextItem(out heroDetails.hitPoints);
        GetNextItem(out heroDetails.hitPointsMax);
        GetNextItem(out heroDetails.specialSkill);
        // The skipped single bytes are gaps in the reply layout; dropping either shifts armyId or
        // leaves the cursor short of the end.
        IgnoreNextFreeByte();
        GetNextItem(out heroDetails.armyId);
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();
    }
}
