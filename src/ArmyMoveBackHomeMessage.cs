/// <summary>
/// Sends a request naming an army by owner user id and army id, built the same way as the army info
/// request, and decodes a reply describing the army's route: start and destination coordinates,
/// speed, arrival time, army id, a state byte and the owner id.
/// </summary>
public class ArmyMoveBackHomeMessage : GameEngineMsgBase
{
    public ushort startX;

    public ushort startY;

    public ushort destinationX;

    public ushort destinationY;

    public ushort speed;

    public uint timeAtDestination;

    public ushort armyId;

    public byte state;

    public uint armyOwnerId;

    private ushort ArmyMoveBackHomeMessageId = 18499;

    public ArmyMoveBackHomeMessage(uint p_army_owner_user_id, ushort p_army_id)
    {
        this.messageId = this.ArmyMoveBackHomeMessageId;
        this.InitCode(12);
        this.SetNextItem(p_army_owner_user_id);
        this.SetNextItem(p_army_id);
        this.SetNextItem((ushort)0);
    }

    public ArmyMoveBackHomeMessage(byte[] response)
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
        this.GetNextItem(out this.startX);
        this.GetNextItem(out this.startY);
        this.GetNextItem(out this.destinationX);
        this.GetNextItem(out this.destinationY);
        this.GetNextItem(out this.speed);
        this.GetNextItem(out this.timeAtDestination);
        this.GetNextItem(out this.armyId);
        this.GetNextItem(out this.state);
        // Skips one byte after the state byte so the owner id is read from the next position.
        this.IgnoreNextFreeByte();
        this.GetNextItem(out this.armyOwnerId);
    }
}
