/// <summary>
/// Requests a coalition's campaign status by coalition id and decodes the campaign id, the points
/// total and a counted list of per-town campaign records.
/// </summary>
public class CampaignCoalitionStatusMessage : GameEngineMsgBase
{
    public ushort coalitionId;

    public uint campaignId;

    public uint points;

    public ushort count;

    public CampaignTownData[] campaignTownList;

    public CampaignCoalitionStatusMessage(ushort p_coalitionId)
    {
        this.messageId = 18629;
        this.InitCode(6);
        this.SetNextItem(p_coalitionId);
    }

    public CampaignCoalitionStatusMessage(byte[] response)
    {
        this.Decode(response);
    }

    protected override byte[] Code()
    {
        return this.BinaryData();
    }

    public override void Decode(byte[] resp)
    {
        this.InitDecode(resp);
        this.GetNextItem(out this.coalitionId);
        this.GetNextItem(out this.campaignId);
        this.GetNextItem(out this.points);
        // Two bytes between the points and the town count are skipped.
        this.IgnoreNextFreeByte();
        this.IgnoreNextFreeByte();
        this.GetNextItem(out this.count);
        // The array length comes from the reply's count; zero gives an empty array.
        this.campaignTownList = new CampaignTownData[(int)this.count];
        for (int i = 0; i < (int)this.count; i++)
        {
            this.campaignTownList[i] = new CampaignTownData();
            this.GetNextItem(out this.campaignTownList[i].userId);
            this.GetNextItem(out this.campaignTownList[i].townX);
            this.GetNextItem(out this.campaignTownList[i].townY);
            this.GetNextItem(out this.campaignTownList[i].claimableLevel);
            this.GetNextItem(out this.campaignTownList[i].claimedCount);
            this.GetNextItem(out this.campaignTownList[i].claimedPoints);
            this.GetNextItem(out this.campaignTownList[i].progressNextLevel);
            this.GetNextItem(out this.campaignTownList[i].campaignBuildingLevel);
            // Each town record ends with three skipped bytes, so the next record's user id is read
            // after them; dropping these skips would misread every record after the first.
            this.IgnoreNextFreeByte();
            this.IgnoreNextFreeByte();
            this.IgnoreNextFreeByte();
        }
    }
}
