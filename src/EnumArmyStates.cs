using GameEngineLib;

/// <summary>
/// A caravan coming to the player's town travels in the trade delivery state of the wire.
/// </summary>
public enum EnumArmyStates
{
	g_STATE_TRADE_TO_MY_TOWN = EnumArmyStateIds.g_ARMY_STATE_TRADE_DELIVERY,
}
