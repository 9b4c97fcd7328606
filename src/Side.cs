using GameEngineLib;

/// <summary>
/// Winning side of a battle report; a battle both sides won is the no-side value (chosen).
/// </summary>
public enum Side
{
	Defender				= EnumBattleSides.g_SIDE_DEFENCE,
	BothAttackerAndDefender	= EnumBattleSides.g_SIDE_NONE,
}
