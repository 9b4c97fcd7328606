/*
 * Gives HERO_STATUS.IDLE the engine library's g_HERO_STATE_NORMAL id as its value.
 */
using GameEngineLib;

public enum HERO_STATUS
{
	IDLE = EnumHeroStateIds.g_HERO_STATE_NORMAL,
}
