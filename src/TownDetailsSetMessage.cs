using System;
using GameEngineLib;

/// <summary>
/// The request builds, upgrades or demolishes the building in one slot of a town. mode is 0 for a
/// normal build, 1 for an instant build and 2 to add it to the build queue.
/// </summary>
public class TownDetailsSetMessage : GameEngineMsgBase
{
    public ushort town_x;
    public ushort town_y;
    public byte slot_index;
    public uint time_to_ready;
    public byte slot_type;
    public byte slot_level;
    public byte mode;

    public TownDetailsSetMessage(ushort p_town_x, ushort p_town_y, byte p_slot_index, byte p_slot_type, byte p_slot_level, byte p_mode)
    {
        messageId = (ushort)EnumMessageIds.MSG_TOWN_BUILDING_MODIFY;
        // Laid out as the TownDetailsSet struct (header, town_x, town_y, slot_index, slot_type,
        // slot_level), which has no mode; mode was added as the last byte, for 12 bytes.
        InitCode(12);
        SetNextItem(p_town_x);
        SetNextItem(p_town_y);
        SetNextItem(p_slot_index);
        SetNextItem(p_slot_type);
        SetNextItem(p_slot_level);
        SetNextItem(p_mode);
    }

    public TownDetailsSetMessage(byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// Laid out as the TownDetailsSetResp struct: off 6 town_x, 8 town_y, 10 slot_index, 11 free,
    /// 12 time_to_ready u32, 16 slot type, 17 slot level. The struct has no mode, so mode was
    /// added at 18, with one pad byte after it; 20 bytes.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        InitDecode(resp);
        GetNextItem(out town_x);
        GetNextItem(out town_y);
        GetNextItem(out slot_index);
        IgnoreNextFreeByte();
        GetNextItem(out time_to_ready);
        GetNextItem(out slot_type);
        GetNextItem(out slot_level);
        GetNextItem(out mode);
        IgnoreNextFreeByte();
    }
}
