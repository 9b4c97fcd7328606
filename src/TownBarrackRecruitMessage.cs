using System;
using GameEngineLib;

/// <summary>
/// The request recruits count soldiers of one class in a town's barracks, at once when instant is 1.
/// The reply gives when the next and the last of them are ready.
/// </summary>
public class TownBarrackRecruitMessage : GameEngineMsgBase
{
    public byte soldierClass;
    public uint count;
    public uint timeAtReadyNext;
    public uint timeAtReadyAll;

    public TownBarrackRecruitMessage(ushort p_town_x, ushort p_town_y, byte p_soldierClass, uint p_count, byte p_instant)
    {
        messageId = (ushort)EnumMessageIds.MSG_TOWN_BARRACK_RECRUIT;
        // Chosen layout, 16 bytes: 4 town x, 6 town y, 8 soldier class u8, 9 instant u8, 10 pad
        // u16, 12 count u32.
        InitCode(16);
        SetNextItem(p_town_x);
        SetNextItem(p_town_y);
        SetNextItem(p_soldierClass);
        SetNextItem(p_instant);
        SetNextItem((ushort)0); //pad
        SetNextItem(p_count);
    }

    public TownBarrackRecruitMessage(byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// Chosen layout: off 6 soldierClass u8, 7 pad, 8 count, 12 timeAtReadyNext, 16 timeAtReadyAll
    /// (u32 each).
    /// </summary>
    public override void Decode(byte[] resp)
    {
        InitDecode(resp);
        GetNextItem(out soldierClass);
        IgnoreNextFreeByte();
        GetNextItem(out count);
        GetNextItem(out timeAtReadyNext);
        GetNextItem(out timeAtReadyAll);
    }
}
