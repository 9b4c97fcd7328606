/*
 * Plain mutable record for one army unit, holding readiness both as raw times and a DateTime.
 */
using System;

public class ArmyUnitDetails {
    public string name;
    public ushort type;
    public uint headcount;
    public uint timeAtReady;
    public uint timeAtReadyAll;
    public DateTime dateTimeAtReady;
    public uint armyId;
    public ArmyUnitDetails() {
    }
}
