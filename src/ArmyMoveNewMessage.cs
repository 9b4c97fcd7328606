/// <summary>
/// Encodes a request that sends an army from a town to a destination in a given mode, together with
/// exactly eight battle units. It decodes a reply that echoes the town and destination and adds
/// speed, arrival time, army id and mode.
/// </summary>
public class ArmyMoveNewMessage : GameEngineMsgBase
{
    public struct ArmyBattleUnits
    {
        public byte[] heroIds;

        public uint soldiers;
    }

    public ushort townX;

    public ushort townY;

    public ushort destinationX;

    public ushort destinationY;

    public ushort speed;

    public uint timeAtDestination;

    public ushort armyId;

    public byte mode;

    private ushort ArmyMoveNewMessageId = 18497;

    /// <summary>
    /// Requires at least eight entries in p_battleUnits, each with at least five hero ids; fewer
    /// raise IndexOutOfRangeException, and a null array or null heroIds raises
    /// NullReferenceException.
    /// </summary>
    public ArmyMoveNewMessage(ushort p_townX, ushort p_townY, ArmyMoveNewMessage.ArmyBattleUnits[] p_battleUnits, ushort p_destinationX, ushort p_destinationY, byte p_mode)
    {
        this.messageId = this.ArmyMoveNewMessageId;
        this.InitCode(116);
        this.SetNextItem(p_townX);
        this.SetNextItem(p_townY);
        this.SetNextItem(p_destinationX);
        this.SetNextItem(p_destinationY);
        // The zero values here and after the mode byte fill the rest of the header before the unit
        // records start.
        this.SetNextItem((ushort)0);
        this.SetNextItem(p_mode);
        this.SetNextItem((byte)0);
        this.SetNextItem(0u);
        for (int i = 0; i < 8; i++)
        {
            // Each unit record is five hero id bytes, three zero bytes and a uint soldier count.
            this.SetNextItem(p_battleUnits[i].heroIds[0]);
            this.SetNextItem(p_battleUnits[i].heroIds[1]);
            this.SetNextItem(p_battleUnits[i].heroIds[2]);
            this.SetNextItem(p_battleUnits[i].heroIds[3]);
            this.SetNextItem(p_battleUnits[i].heroIds[4]);
            this.SetNextItem((byte)0);
            this.SetNextItem((byte)0);
            this.SetNextItem((byte)0);
            this.SetNextItem(p_battleUnits[i].soldiers);
        }
    }

    public ArmyMoveNewMessage(byte[] response)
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
        this.GetNextItem(out this.townX);
        this.GetNextItem(out this.townY);
        this.GetNextItem(out this.destinationX);
        this.GetNextItem(out this.destinationY);
        this.GetNextItem(out this.speed);
        this.GetNextItem(out this.timeAtDestination);
        this.GetNextItem(out this.armyId);
        this.GetNextItem(out this.mode);
    }
}
