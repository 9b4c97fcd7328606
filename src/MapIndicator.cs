using GameEngineLib;

/// <summary>
/// The battle states a hostile attack or raid turns into when it arrives.
/// </summary>
public enum MapIndicator
{
	ATTACK_BATTLE	= EnumArmyStateIds.g_ARMY_STATE_BATTLE_ATTACK,
	RAID_BATTLE		= EnumArmyStateIds.g_ARMY_STATE_BATTLE_RAID,
}
