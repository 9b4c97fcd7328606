using System;
using GameEngineLib;

/// <summary>
/// The request casts the scout spell on a town. mode is an EnumScoutModesIds value; scouted holds
/// one byte per building slot, 1 for each slot the scout reached. The reply carries only the error
/// id.
/// </summary>
public class TownScoutMessage : GameEngineMsgBase
{
    public TownScoutMessage(ushort p_town_x, ushort p_town_y, ushort p_mode, byte[] p_scouted)
    {
        messageId = (ushort)EnumMessageIds.MSG_SPELL_TOWN_SCOUT;
        // Chosen layout: 4 town x, 6 town y, 8 mode, 10 slot count (u16 each), then the slot
        // bytes from 12.
        InitCode(12 + p_scouted.Length);
        SetNextItem(p_town_x);
        SetNextItem(p_town_y);
        SetNextItem(p_mode);
        SetNextItem((ushort)p_scouted.Length);
        for (int i = 0; i < p_scouted.Length; i++)
        {
            SetNextItem(p_scouted[i]);
        }
    }

    public TownScoutMessage(byte[] response)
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
