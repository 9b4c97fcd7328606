namespace GameEngineLib
{
	/// <summary>
	/// Army states by the names the countdown list uses, each one of EnumArmyStateIds: hostile
	/// attack and raid on the way, our own attack and raid in battle, the missions from the first
	/// to the return, and caravans. Standing armies and sieges get no countdown row; the pairing
	/// of the names with the battle and siege states was chosen.
	/// </summary>
	public enum MobileStates
	{
		STATE_PERSISTENT						= EnumArmyStateIds.g_ARMY_STATE_IDLE,
		STATE_HEROATTACKINGPLAYER2				= EnumArmyStateIds.g_ARMY_STATE_MOVING_ATTACK,
		STATE_HEROATTACKINGPLAYER3				= EnumArmyStateIds.g_ARMY_STATE_MOVING_RAID,
		STATE_PLAYERHEROATTACKINGPLAYER2		= EnumArmyStateIds.g_ARMY_STATE_BATTLE_ATTACK,
		STATE_PLAYERHERODEFENDINGFROMATTACK3	= EnumArmyStateIds.g_ARMY_STATE_BATTLE_RAID,
		STATE_PLAYER_YGGDRASIL					= EnumArmyStateIds.g_ARMY_STATE_SIEGEING,
		STATE_CARAVAN_OUTBOUND					= EnumArmyStateIds.g_ARMY_STATE_TRADE_DELIVERY,
		STATE_CARAVANTORETURN					= EnumArmyStateIds.g_ARMY_STATE_TRADE_RETURN,
		STATE_HERODEFENDINGPLAYER2				= EnumArmyStateIds.g_ARMY_STATE_MISSION_1,
		STATE_HEROATTACKMONSTER					= EnumArmyStateIds.g_ARMY_STATE_MISSION_RETURN,
	}
}
