using System;
using GameEngineLib;

/// <summary>
/// The request holds the town coordinates. The reply gives the town's soldiers, injured soldiers
/// and recruit queue, one entry per soldier class.
/// </summary>
public class TownBarracksStatusMessage : GameEngineMsgBase
{
    public uint[] soldiers;
    public uint[] soldiersInjured;
    public RecruitQueueItem[] recruitQueue;

    public struct RecruitQueueItem
    {
        public uint count;
        public uint timeAtReadyNext;
        public uint timeAtReadyAll;
    }

    public TownBarracksStatusMessage(ushort p_town_x, ushort p_town_y)
    {
        messageId = (ushort)EnumMessageIds.MSG_TOWN_BARRACK_STATUS_GET;
        InitCode(8);
        SetNextItem(p_town_x);
        SetNextItem(p_town_y);
    }

    public TownBarracksStatusMessage(byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// Chosen layout, with g_HERO_CLASS_BARRACK_COUNT (8) classes: off 6 pad u16, 8 soldiers
    /// u32[8], 40 soldiersInjured u32[8], then from 72 one 12-byte record per class: count,
    /// timeAtReadyNext, timeAtReadyAll (u32 each); 168 bytes.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        int classCount = (int)EnumHeroClassIds.g_HERO_CLASS_BARRACK_COUNT;

        InitDecode(resp);
        IgnoreNextFreeByte();
        IgnoreNextFreeByte();

        soldiers = new uint[classCount];
        for (int i = 0; i < classCount; i++)
        {
            GetNextItem(out soldiers[i]);
        }
        soldiersInjured = new uint[classCount];
        for (int i = 0; i < classCount; i++)
        {
            GetNextItem(out soldiersInjured[i]);
        }
        recruitQueue = new RecruitQueueItem[classCount];
        for (int i = 0; i < classCount; i++)
        {
            GetNextItem(out recruitQueue[i].count);
            GetNextItem(out recruitQueue[i].timeAtReadyNext);
            GetNextItem(out recruitQueue[i].timeAtReadyAll);
        }
    }
}
