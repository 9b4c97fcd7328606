using GameEngineLib;

/// <summary>
/// States GameEngine gives an army made from an incoming attack (report 10) or raid (report 11)
/// report, before and after the battle; they are the army states of the wire, so HeroMoveQueue
/// treats them like the server's. The pairing of names to states was chosen.
/// </summary>
public enum ArmyState
{
	ARMY_STATE_ATTACKING_OUTGOING	= EnumArmyStateIds.g_ARMY_STATE_MOVING_ATTACK,
	ARMY_BATTLE_RESULT_OUTGOING		= EnumArmyStateIds.g_ARMY_STATE_BATTLE_ATTACK,
	ARMY_STATE_ATTACKING_RETURNING	= EnumArmyStateIds.g_ARMY_STATE_MOVING_RAID,
	ARMY_BATTLE_RESULT_RETURNING	= EnumArmyStateIds.g_ARMY_STATE_BATTLE_RAID,
}
