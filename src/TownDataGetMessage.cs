using System;
using GameEngineLib;

/// <summary>
/// The request holds the town coordinates, set on townX and townY before sending. The reply gives
/// the town's tile, owner, state and settings.
/// </summary>
public class TownDataGetMessage : GameEngineMsgBase
{
    public ushort townX;
    public ushort townY;
    public ushort tileType;
    public ushort ownerPlayer;
    public uint timeOfChange;
    public byte state;
    public byte settingDefenceLimit;
    public byte settingsAllowReinforcements;

    public TownDataGetMessage()
    {
        messageId = (ushort)EnumMessageIds.MSG_TOWN_DATA_GET;
    }

    /// <summary>
    /// Laid out as the TownDetailsGet struct: header, town_x, town_y.
    /// </summary>
    protected override Byte[] Code()
    {
        InitCode(8);
        SetNextItem(townX);
        SetNextItem(townY);
        return BinaryData();
    }

    /// <summary>
    /// Starts as the TownDetailsGetResp struct does: off 6 town_x, 8 town_y, 10 tile_type,
    /// 12 owner_player (u16 each). The struct goes on with resources, which now come in
    /// TownResourcesGetMessage, so the rest was chosen: 14 pad u16, 16 timeOfChange u32, 20 state,
    /// 21 settingDefenceLimit, 22 settingsAllowReinforcements (u8 each), 23 pad; 24 bytes.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        InitDecode(resp);
        GetNextItem(out townX);
        GetNextItem(out townY);
        GetNextItem(out tileType);
        GetNextItem(out ownerPlayer);
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();
        GetNextItem(out timeOfChange);
        GetNextItem(out state);
        GetNextItem(out settingDefenceLimit);
        GetNextItem(out settingsAllowReinforcements);
        IgnoreNextFreeByte();
    }
}
