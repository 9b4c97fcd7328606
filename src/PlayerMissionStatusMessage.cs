using System;
using GameEngineLib;

/// <summary>
/// The request is the header only. The reply holds the current mission of every mission path and
/// the shared missions.
/// </summary>
public class PlayerMissionStatusMessage : GameEngineMsgBase
{
    /// <summary>
    /// One zero-based mission number per path, indexed by path.
    /// </summary>
    public byte[] missions;
    public sharedMissionItem[] sharedMissions;

    public struct sharedMissionItem
    {
        public uint timeOfExpire;
        public ushort x;
        public ushort y;
        public ushort difficulty;
        public ushort rewardAmount;
        public byte type;
        public byte level;
        public byte duration;
        public byte progress;
        public byte contribution;
        public byte rewardType;
    }

    public PlayerMissionStatusMessage()
    {
        messageId = (ushort)EnumMessageIds.MSG_PLAYER_MISSION_STATUS_GET;
        InitCode(4);
    }

    public PlayerMissionStatusMessage(byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// No struct gives this reply, so the layout was chosen: off 6 one byte for each of the
    /// g_MISSION_PATH_MAX (8) paths, 14 shared mission count u8, 15 pad, then from 16 one 20-byte
    /// record per shared mission: timeOfExpire u32, x, y, difficulty, rewardAmount (u16 each),
    /// type, level, duration, progress, contribution, rewardType (u8 each), 2 pad.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        byte sharedCount;

        InitDecode(resp);
        missions = new byte[(int)EnumMissions.g_MISSION_PATH_MAX];
        for (int i = 0; i < missions.Length; i++)
        {
            GetNextItem(out missions[i]);
        }
        GetNextItem(out sharedCount);
        IgnoreNextFreeByte();

        sharedMissions = new sharedMissionItem[sharedCount];
        for (int i = 0; i < sharedCount; i++)
        {
            GetNextItem(out sharedMissions[i].timeOfExpire);
            GetNextItem(out sharedMissions[i].x);
            GetNextItem(out sharedMissions[i].y);
            GetNextItem(out sharedMissions[i].difficulty);
            GetNextItem(out sharedMissions[i].rewardAmount);
            GetNextItem(out sharedMissions[i].type);
            GetNextItem(out sharedMissions[i].level);
            GetNextItem(out sharedMissions[i].duration);
            GetNextItem(out sharedMissions[i].progress);
            GetNextItem(out sharedMissions[i].contribution);
            GetNextItem(out sharedMissions[i].rewardType);
            IgnoreNextFreeByte();
            IgnoreNextFreeByte();
        }
    }
}
