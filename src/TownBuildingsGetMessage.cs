using System;
using System.Collections;
using GameEngineLib;

/// <summary>
/// The request holds the town coordinates, set on townX and townY before sending. The reply lists
/// the town's building slots, queued constructions included.
/// </summary>
public class TownBuildingsGetMessage : GameEngineMsgBase
{
    public ushort townX;
    public ushort townY;
    /// <summary>
    /// TownBuilding entries.
    /// </summary>
    public ArrayList buildings;

    public struct TownBuilding
    {
        public byte slotIndex;
        public byte type;
        public byte level;
        /// <summary>
        /// 3 and 4 mark queued upgrades and downgrades.
        /// </summary>
        public byte status;
        public uint timeToReady;
    }

    public TownBuildingsGetMessage()
    {
        messageId = (ushort)EnumMessageIds.MSG_TOWN_BUILDINGS_GET;
    }

    protected override Byte[] Code()
    {
        InitCode(8);
        SetNextItem(townX);
        SetNextItem(townY);
        return BinaryData();
    }

    /// <summary>
    /// Chosen layout: off 6 townX, 8 townY, 10 building count (u16 each), then from 12 one 8-byte
    /// record per building laid out as the TownBuildingQueue struct: slot_index, type, level, the
    /// struct's free byte (which carries status here), time_to_ready u32.
    /// </summary>
    public override void Decode(byte[] resp)
    {
        ushort count;

        InitDecode(resp);
        GetNextItem(out townX);
        GetNextItem(out townY);
        GetNextItem(out count);

        buildings = new ArrayList();
        for (int i = 0; i < count; i++)
        {
            TownBuilding building = new TownBuilding();
            GetNextItem(out building.slotIndex);
            GetNextItem(out building.type);
            GetNextItem(out building.level);
            GetNextItem(out building.status);
            GetNextItem(out building.timeToReady);
            buildings.Add(building);
        }
    }
}
