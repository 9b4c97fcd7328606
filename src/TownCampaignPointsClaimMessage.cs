using System;
using GameEngineLib;

/// <summary>
/// The request claims the campaign points of a town. The reply carries only the error id.
/// </summary>
public class TownCampaignPointsClaimMessage : GameEngineMsgBase
{
    public TownCampaignPointsClaimMessage(ushort p_townX, ushort p_townY)
    {
        messageId = (ushort)EnumMessageIds.MSG_CAMPAIGN_POINTS_CLAIM;
        InitCode(8);
        SetNextItem(p_townX);
        SetNextItem(p_townY);
    }

    public TownCampaignPointsClaimMessage(byte[] response)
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
