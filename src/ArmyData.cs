/*
 * Plain data holder for one army: public fields only, with no behaviour of its own. The
 * constructor sets nothing, so the three array fields stay null until something assigns them.
 */
using System;


public class ArmyData
{
    public uint timeAtDestination;
    public uint[] soldiers;
    public uint[] soldiersInjured;
    public UInt16 currentX;
    public UInt16 currentY;
    public UInt16 startX;
    public UInt16 startY;
    public UInt16 destinationX;
    public UInt16 destinationY;
    public UInt16 speed;
    public UInt16 armyId;
    public byte[] hero_ids;
    public byte soldiersFlee;
    public byte battleUnitCount;
    public byte state;
    public UInt32 defencePower;
    public UInt32 attackPower;
    public UInt32 carryGold;
    public UInt32 carryIron;
    public UInt32 carryLumber;
    public UInt32 carryStone;
    public UInt32 ownerUserId;
    public UInt16 homeTownX;
    public UInt16 homeTownY;

    public ArmyData()
    {

    }
    
}
