using System;
using static GameMessages.Messages;


/// <summary>
/// Class for setting hero equipment.
/// </summary>
public class HeroEquipmentSetMessage : GameEngineMsgBase
{
    /// <summary>
    /// Decoded from the reply; equipment always has 8 slots.
    /// </summary>
    public byte heroId;
    public byte[] equipment;

    private ushort HeroEquipmentSetId = 18583;

    public HeroEquipmentSetMessage(byte p_heroId, byte[] p_equipment)
    {
        messageId = HeroEquipmentSetId;

        // 14 bytes: 4 header, hero id, padding, 8 equipment slots.
        InitCode(14);
        SetNextItem(p_heroId);
        byte padding = 0;
        SetNextItem(padding); //pad

        // Exactly 8 slots are always written; entries past 8 in p_equipment are dropped.
        for (int i = 0; i < 8; i++)
        {
            // Take only as many slots as p_equipment holds.
            if (i < p_equipment.Length)
            {
                SetNextItem(p_equipment[i]);
            }
            // If it is shorter set reminaing equipment slots to 0 (none).
            else
            {
                SetNextItem((byte)0); 
            }            
        }
    }

    public HeroEquipmentSetMessage(Byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    public override void Decode(byte[] resp)
    {
        equipment = new byte[8];
        byte padding = 0;
     
        InitDecode(resp);
        GetNextItem(out heroId);
        // The padding byte is read only to move the cursor.
        GetNextItem(out padding);

        for (int i = 0; i < 8; i++)
        {
            GetNextItem(out equipment[i]);
        }
    }
}
