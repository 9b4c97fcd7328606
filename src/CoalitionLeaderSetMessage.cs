/// <summary>
/// Requests that a user be placed at a leader index in a coalition and decodes the coalition id,
/// index and user id echoed in the reply.
/// </summary>
public class CoalitionLeaderSetMessage : GameEngineMsgBase
{
    public ushort coalitionId;

    public uint userId;

    public byte index;

    private ushort coalitionLeaderSetMsg_id = 18557;

    public CoalitionLeaderSetMessage(ushort p_alliance_id, byte p_leader_index, uint p_userID)
    {
        this.messageId = this.coalitionLeaderSetMsg_id;
        this.InitCode(12);
        this.SetNextItem(p_alliance_id);
        this.SetNextItem(p_leader_index);
        // A zero pad byte sits between the index byte and the uint user id.
        this.SetNextItem((byte)0);
        this.SetNextItem(p_userID);
    }

    public CoalitionLeaderSetMessage(byte[] response)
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
        this.GetNextItem(out this.index);
        // Three bytes are skipped between the index and the user id in the reply.
        this.IgnoreNextFreeByte();
        this.IgnoreNextFreeByte();
        this.IgnoreNextFreeByte();
        this.GetNextItem(out this.userId);
    }
}
