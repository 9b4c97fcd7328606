/*
 * Maps the game's success and dataNoFound codes onto the engine library's error ids.
 */
using GameEngineLib;

public enum GameEngineErrorCode
{
	success		= EnumErrorIds.g_ERROR_NONE,
	dataNoFound	= EnumErrorIds.g_ERROR_DB_NOT_FOUND,
}
