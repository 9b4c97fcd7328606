/*
 * Three hero states numbered from zero; MAX equals their count.
 */
namespace GameEngineLib
{
	[System.Serializable]
	public enum EnumHeroStateIds
	{
		g_HERO_STATE_NORMAL										= 0,
		g_HERO_STATE_INJURED									= 1,
		g_HERO_STATE_AWAKING									= 2,
		g_HERO_STATE_MAX										= 3
	};
}
