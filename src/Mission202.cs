public class Mission202 : MissionBase
{
public Mission202()
{
mission_path= 2;
mission_id = 2;
mission_fullid = "202";
InitMission();
}
/// <summary>
/// Building type 9 is passed as a raw number; the check is BuildingExists with the default minimum
/// level 1 and count 1.
/// </summary>
public override bool ReadyToClaim()
{
return BuildingExists(9);
}
}
