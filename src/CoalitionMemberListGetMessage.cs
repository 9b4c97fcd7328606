/// <summary>
/// Requests a coalition's members by coalition id and decodes two parallel arrays: member user ids
/// and, at the same index, each member's days since last login.
/// </summary>
public class CoalitionMemberListGetMessage : GameEngineMsgBase
{
    public ushort coalitionId;

    public byte memberCount;

    public uint[] memberList;

    public byte[] days_since_last_login;

    private ushort coalitionMemberListGetMsg_id = 18553;

    public CoalitionMemberListGetMessage(ushort p_alliance_id)
    {
        this.messageId = this.coalitionMemberListGetMsg_id;
        this.InitCode(8);
        this.SetNextItem(p_alliance_id);
    }

    public CoalitionMemberListGetMessage(byte[] response)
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
        // Three bytes after the coalition id are skipped before the byte-sized member count, which
        // caps the list at 255 members.
        this.IgnoreNextFreeByte();
        this.IgnoreNextFreeByte();
        this.IgnoreNextFreeByte();
        this.GetNextItem(out this.memberCount);
        this.memberList = new uint[(int)this.memberCount];
        for (int i = 0; i < (int)this.memberCount; i++)
        {
            this.GetNextItem(out this.memberList[i]);
        }
        // All ids come first in the reply, then all login-day bytes; with a count of 2 the reads
        // are id 0, id 1, day 0, day 1.
        this.days_since_last_login = new byte[(int)this.memberCount];
        for (int j = 0; j < (int)this.memberCount; j++)
        {
            this.GetNextItem(out this.days_since_last_login[j]);
        }
    }
}
