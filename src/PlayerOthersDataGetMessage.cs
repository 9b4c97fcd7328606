using System;
using GameEngineLib;

/// <summary>
/// The request holds another player's user id. The reply gives that player's coalition and towns.
/// </summary>
public class PlayerOthersDataGetMessage : GameEngineMsgBase
{
    public uint userId;
    public ushort coalitionId;
    public TownDataItem[] towns;

    public struct TownDataItem
    {
        public ushort townX;
        public ushort townY;
        public ushort population;
    }

    public PlayerOthersDataGetMessage(uint p_userId)
    {
        messageId = (ushort)EnumMessageIds.MSG_PLAYER_OTHERS_DATA_GET;
        InitCode(8);
        SetNextItem(p_userId);
    }

    public PlayerOthersDataGetMessage(byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// Chosen layout: off 6 coalitionId u16, 8 userId u32, 12 town count u16, then from 14 one
    /// 6-byte record per town: townX, townY, population (u16 each).
    /// </summary>
    public override void Decode(byte[] resp)
    {
        ushort townCount;

        InitDecode(resp);
        GetNextItem(out coalitionId);
        GetNextItem(out userId);
        GetNextItem(out townCount);

        towns = new TownDataItem[townCount];
        for (int i = 0; i < townCount; i++)
        {
            GetNextItem(out towns[i].townX);
            GetNextItem(out towns[i].townY);
            GetNextItem(out towns[i].population);
        }
    }
}
