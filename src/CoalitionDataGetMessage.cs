/// <summary>
/// Requests a coalition's record by its id and decodes the coalition id together with three user
/// ids: the leader and two deputies.
/// </summary>
public class CoalitionDataGetMessage : GameEngineMsgBase
{
    public ushort coalitionId;

    public uint leaderId;

    public uint deputy1Id;

    public uint deputy2Id;

    private ushort coalitionDataGetMsg_id = 18555;

    public CoalitionDataGetMessage(ushort p_alliance_id)
    {
        this.messageId = this.coalitionDataGetMsg_id;
        this.InitCode(8);
        this.SetNextItem(p_alliance_id);
    }

    public CoalitionDataGetMessage(byte[] response)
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
        // Reading stops after the second deputy; anything later in the reply is left unread.
        this.GetNextItem(out this.coalitionId);
        this.GetNextItem(out this.leaderId);
        this.GetNextItem(out this.deputy1Id);
        this.GetNextItem(out this.deputy2Id);
    }
}
