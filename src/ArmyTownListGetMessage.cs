/*
 * Requests every army listed for a town by its coordinates and decodes the reply into an array of
 * ArmyData records. The reply begins with the town coordinates and an army count. Each record that
 * follows has the same field order as the single army in ArmyInfoGetMessage.Decode, so both
 * decoders must change together if that layout changes.
 */
using GameEngineLib;

public class ArmyTownListGetMessage : GameEngineMsgBase
{
    private const ushort ArmyTownListGetMessageId = 18501;

    public ArmyData[] armyList;

    public ushort townX;

    public ushort townY;

    public ushort armyCount;

    public ArmyTownListGetMessage(ushort p_townX, ushort p_townY)
    {
        this.messageId = 18501;
        this.InitCode(8);
        this.SetNextItem(p_townX);
        this.SetNextItem(p_townY);
    }

    public ArmyTownListGetMessage(byte[] response)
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
        this.GetNextItem(out this.armyCount);
        // The count read from the reply sizes the array; a count of zero yields an empty array and
        // the loop never runs, and the ushort count caps the list at 65535 records.
        this.armyList = new ArmyData[(int)this.armyCount];
        for (int i = 0; i < (int)this.armyCount; i++)
        {
            this.armyList[i] = new ArmyData();
            this.armyList[i].soldiers = new uint[8];
            this.armyList[i].soldiersInjured = new uint[8];
            // Hero slots are prefilled with 50 and then overwritten by the five reads near the end
            // of the record.
            this.armyList[i].hero_ids = new byte[5];
            for (int j = 0; j < this.armyList[i].hero_ids.Length; j++)
            {
                this.armyList[i].hero_ids[j] = 50;
            }
            this.GetNextItem(out this.armyList[i].timeAtDestination);
            // Every record holds exactly eight soldier counts, eight injured counts and five hero
            // ids, matching the array sizes above; a reply with more or fewer would shift all
            // later reads.
            for (int k = 0; k < 8; k++)
            {
                this.GetNextItem(out this.armyList[i].soldiers[k]);
            }
            for (int l = 0; l < 8; l++)
            {
                this.GetNextItem(out this.armyList[i].soldiersInjured[l]);
            }
            this.GetNextItem(out this.armyList[i].currentX);
            this.GetNextItem(out this.armyList[i].currentY);
            this.GetNextItem(out this.armyList[i].startX);
            this.GetNextItem(out this.armyList[i].startY);
            this.GetNextItem(out this.armyList[i].destinationX);
            this.GetNextItem(out this.armyList[i].destinationY);
            this.GetNextItem(out this.armyList[i].speed);
            this.GetNextItem(out this.armyList[i].armyId);
            for (int m = 0; m < 5; m++)
            {
                this.GetNextItem(out this.armyList[i].hero_ids[m]);
            }
            this.GetNextItem(out this.armyList[i].soldiersFlee);
            this.GetNextItem(out this.armyList[i].battleUnitCount);
            this.GetNextItem(out this.armyList[i].state);
            this.GetNextItem(out this.armyList[i].defencePower);
            this.GetNextItem(out this.armyList[i].attackPower);
            this.GetNextItem(out this.armyList[i].carryGold);
            this.GetNextItem(out this.armyList[i].carryIron);
            this.GetNextItem(out this.armyList[i].carryLumber);
            this.GetNextItem(out this.armyList[i].carryStone);
            this.GetNextItem(out this.armyList[i].ownerUserId);
            this.GetNextItem(out this.armyList[i].homeTownX);
            this.GetNextItem(out this.armyList[i].homeTownY);
        }
    }
}
