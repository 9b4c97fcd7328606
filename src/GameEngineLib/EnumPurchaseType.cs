/*
 * Purchase kinds; MAX is one past the last, equal to their count.
 */
namespace GameEngineLib
{
	[System.Serializable]
	public enum EnumPurchaseType : int
	{
		g_PURCHASE_TYPE_NONE 		= 0,		// FREE
		g_PURCHASE_TYPE_MOONSTONE	= 1,
		g_PURCHASE_TYPE_MAX 		= 2,
	};
}
