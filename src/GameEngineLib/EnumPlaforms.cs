/*
 * Platform ids; ANDROID gets 1 by following WEB's explicit 0.
 */
namespace GameEngineLib
{
	[System.Serializable]
	public enum EnumPlaforms : int
	{
		g_PLATFORM_WEB = 0,
		g_PLATFORM_ANDROID,
	};
}
