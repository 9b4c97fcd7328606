using System;
using GameEngineLib;

/// <summary>
/// The request holds the town coordinates, set on townX and townY before sending. The reply gives
/// the town's food costs, resources and storage.
/// </summary>
public class TownResourcesGetMessage : GameEngineMsgBase
{
    public ushort townX;
    public ushort townY;
    public uint mCostBuildingsFood;
    public uint mCostTroopsFood;
    public uint mCostTroopsGold;
    public int foodDelta;
    public uint iron;
    public uint lumber;
    public uint stone;
    public uint storageMax;
    public short ironDelta;
    public short lumberDelta;
    public short stoneDelta;

    public TownResourcesGetMessage()
    {
        messageId = (ushort)EnumMessageIds.MSG_TOWN_RESOURCES_GET;
    }

    protected override Byte[] Code()
    {
        InitCode(8);
        SetNextItem(townX);
        SetNextItem(townY);
        return BinaryData();
    }

    /// <summary>
    /// No struct gives this reply, so the layout was chosen: off 6 townX, 8 townY, 10 pad (u16
    /// each), 12 mCostBuildingsFood, 16 mCostTroopsFood, 20 mCostTroopsGold, 24 foodDelta (i32),
    /// 28 iron, 32 lumber, 36 stone, 40 storageMax (u32 each), 44 ironDelta, 46 lumberDelta,
    /// 48 stoneDelta (i16 each), 50 pad u16; 52 bytes.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        InitDecode(resp);
        GetNextItem(out townX);
        GetNextItem(out townY);
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();
        GetNextItem(out mCostBuildingsFood);
        GetNextItem(out mCostTroopsFood);
        GetNextItem(out mCostTroopsGold);
        GetNextItem(out foodDelta);
        GetNextItem(out iron);
        GetNextItem(out lumber);
        GetNextItem(out stone);
        GetNextItem(out storageMax);
        GetNextItem(out ironDelta);
        GetNextItem(out lumberDelta);
        GetNextItem(out stoneDelta);
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();
    }
}
