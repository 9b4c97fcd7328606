using System;
using GameEngineLib;

/// <summary>
/// The request claims (or, for a shared mission, accepts or declines) the mission of a path. The
/// reply gives back the path and mission it was about.
/// </summary>
public class PlayerMissionClaimMessage : GameEngineMsgBase
{
    public byte missionPath;
    public byte missionId;

    public PlayerMissionClaimMessage(byte p_missionPath, byte p_missionId, byte p_targetId, byte p_accept)
    {
        messageId = (ushort)EnumMessageIds.MSG_PLAYER_MISSION_CLAIM;
        // 8 bytes: 4 header, path, mission id, target id, accept (1 yes, 0 no).
        InitCode(8);
        SetNextItem(p_missionPath);
        SetNextItem(p_missionId);
        SetNextItem(p_targetId);
        SetNextItem(p_accept);
    }

    public PlayerMissionClaimMessage(byte[] response)
    {
        Decode(response);
    }

    protected override Byte[] Code()
    {
        return BinaryData();
    }

    /// <summary>
    /// Chosen layout: off 6 missionPath u8, 7 missionId u8, as they were sent.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        InitDecode(resp);
        GetNextItem(out missionPath);
        GetNextItem(out missionId);
    }
}
