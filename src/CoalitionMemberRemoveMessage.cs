/// <summary>
/// Requests removal of a user from a coalition and decodes the coalition id and user id from the
/// reply.
/// </summary>
public class CoalitionMemberRemoveMessage : GameEngineMsgBase
{
    public ushort coalitionId;

    public uint userId;

    private ushort coalitionMemberRemoveMsg_id = 18551;

    public CoalitionMemberRemoveMessage(ushort alliance_id, uint add_user_id)
    {
        this.messageId = this.coalitionMemberRemoveMsg_id;
        this.InitCode(12);
        this.SetNextItem(alliance_id);
        // A zero ushort separates the coalition id from the uint user id.
        this.SetNextItem((ushort)0);
        this.SetNextItem(add_user_id);
    }

    public CoalitionMemberRemoveMessage(byte[] response)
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
        this.GetNextItem(out this.userId);
    }
}
