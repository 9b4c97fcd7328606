using GameEngineLib;

/// <summary>
/// The move modes of ArmyMoveNew (HeroEngine sends 1 to move, 2 to attack, 3 to raid), which the
/// army then carries as its state.
/// </summary>
public enum AttackMode
{
	IDLE	= EnumArmyActionIds.g_ARMY_ACTION_MOVE,
	ATTACK	= EnumArmyActionIds.g_ARMY_ACTION_ATTACK,
	RAID	= EnumArmyActionIds.g_ARMY_ACTION_RAID,
}
