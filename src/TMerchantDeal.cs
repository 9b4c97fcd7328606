using GameEngineLib;

public static class TMerchantDeal
{
	/// <summary>
	/// Trade item types, numbered as EnumTradeItems.
	/// </summary>
	public enum ItemType
	{
		LUMBER	= EnumTradeItems.g_TRADE_ITEM_LUMBER,
		IRON	= EnumTradeItems.g_TRADE_ITEM_IRON,
		STONE	= EnumTradeItems.g_TRADE_ITEM_STONE,
	}
}
