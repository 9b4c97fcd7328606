/*
 * Builds a binary request that asks for one army by owner user id and army id, and decodes the
 * reply into an ArmyData record. The request constructor writes its items into the base-class
 * buffer, and Code returns that buffer. The byte[] constructor hands the reply to Decode, which
 * reads items strictly in wire order, so changing the order or the counts of reads shifts every
 * later field.
 */
using GameEngineLib;

public class ArmyInfoGetMessage : GameEngineMsgBase
{
    private const ushort ArmyInfoGetMessageId = 18503;

    public ArmyData armyData;

    public uint armyOwner;

    public ushort armyId;

    /// <summary>
    /// Request items follow in this order: owner id, army id, then a zero ushort as the last item.
    /// </summary>
    public ArmyInfoGetMessage(uint p_army_owner_user_id, ushort p_army_id)
    {
        this.messageId = 18503;
        this.InitCode(12);
        this.SetNextItem(p_army_owner_user_id);
        this.SetNextItem(p_army_id);
        this.SetNextItem((ushort)0);
    }

    public ArmyInfoGetMessage(byte[] response)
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
        // The reply carries the army id before the owner id, the reverse of the request order.
        this.GetNextItem(out this.armyId);
        this.GetNextItem(out this.armyOwner);
        this.armyData = new ArmyData();
        this.armyData.soldiers = new uint[8];
        this.armyData.soldiersInjured = new uint[8];
        this.armyData.hero_ids = new byte[5];
        // Fills each of the five hero slots with 50 before reading; the loop further down
        // overwrites all five.
        for (int i = 0; i < this.armyData.hero_ids.Length; i++)
        {
            this.armyData.hero_ids[i] = 50;
        }
        this.GetNextItem(out this.armyData.timeAtDestination);
        // The loop bounds of 8 and 5 below must equal the array lengths allocated above, or a read
        // runs past the end of an array.
        for (int j = 0; j < 8; j++)
        {
            this.GetNextItem(out this.armyData.soldiers[j]);
        }
        for (int k = 0; k < 8; k++)
        {
            this.GetNextItem(out this.armyData.soldiersInjured[k]);
        }
        this.GetNextItem(out this.armyData.currentX);
        this.GetNextItem(out this.armyData.currentY);
        this.GetNextItem(out this.armyData.startX);
        this.GetNextItem(out this.armyData.startY);
        this.GetNextItem(out this.armyData.destinationX);
        this.GetNextItem(out this.armyData.destinationY);
        this.GetNextItem(out this.armyData.speed);
        this.GetNextItem(out this.armyData.armyId);
        for (int l = 0; l < 5; l++)
        {
            this.GetNextItem(out this.armyData.hero_ids[l]);
        }
        this.GetNextItem(out this.armyData.soldiersFlee);
        this.GetNextItem(out this.armyData.battleUnitCount);
        this.GetNextItem(out this.armyData.state);
        this.GetNextItem(out this.armyData.defencePower);
        this.GetNextItem(out this.armyData.attackPower);
        this.GetNextItem(out this.armyData.carryGold);
        this.GetNextItem(out this.armyData.carryIron);
        this.GetNextItem(out this.armyData.carryLumber);
        this.GetNextItem(out this.armyData.carryStone);
        this.GetNextItem(out this.armyData.ownerUserId);
        this.GetNextItem(out this.armyData.homeTownX);
        this.GetNextItem(out this.armyData.homeTownY);
    }
}
