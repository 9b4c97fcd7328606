/// <summary>
/// Sends a request with no items beyond the message id and decodes a list of campaign definitions,
/// each with timing, victory and point settings followed by four flags.
/// </summary>
public class CampaignListGetMessage : GameEngineMsgBase
{
    private const ushort CampaignListGetMessageId = 18625;

    public CampaignData[] campaignList;

    public byte count;

    public CampaignListGetMessage()
    {
        this.messageId = 18625;
        this.InitCode(4);
    }

    public CampaignListGetMessage(byte[] response)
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
        // One byte is skipped before the count; the count is a byte, so the list holds at most 255
        // campaigns, and zero gives an empty array.
        this.IgnoreNextFreeByte();
        this.GetNextItem(out this.count);
        this.campaignList = new CampaignData[(int)this.count];
        for (int i = 0; i < (int)this.count; i++)
        {
            this.campaignList[i] = new CampaignData();
            // Fields are read in wire order; moving any read shifts all later fields of this entry
            // and of the entries after it.
            this.GetNextItem(out this.campaignList[i].campaignId);
            this.GetNextItem(out this.campaignList[i].startTime);
            this.GetNextItem(out this.campaignList[i].endTime);
            this.GetNextItem(out this.campaignList[i].campaignType);
            this.GetNextItem(out this.campaignList[i].victoryType);
            this.GetNextItem(out this.campaignList[i].victoryTarget);
            this.GetNextItem(out this.campaignList[i].pointType);
            this.GetNextItem(out this.campaignList[i].pointCost);
            this.GetNextItem(out this.campaignList[i].valuePerTown);
            this.GetNextItem(out this.campaignList[i].visibleTime);
            // Eight bytes between visibleTime and the flags are skipped; the four flag reads after
            // them rely on exactly this many.
            this.IgnoreNextFreeByte();
            this.IgnoreNextFreeByte();
            this.IgnoreNextFreeByte();
            this.IgnoreNextFreeByte();
            this.IgnoreNextFreeByte();
            this.IgnoreNextFreeByte();
            this.IgnoreNextFreeByte();
            this.IgnoreNextFreeByte();
            this.GetNextItem(out this.campaignList[i].allowTownCapture);
            this.GetNextItem(out this.campaignList[i].allowPointsClaim);
            this.GetNextItem(out this.campaignList[i].allowInstantBuild);
            this.GetNextItem(out this.campaignList[i].deleteAfterClaim);
        }
    }
}
