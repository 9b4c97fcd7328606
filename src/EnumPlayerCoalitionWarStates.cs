using GameEngineLib;

/// <summary>
/// War states of a coalition pair; which direction is the declared and which the running war was
/// chosen.
/// </summary>
public enum EnumPlayerCoalitionWarStates
{
	g_COALITION_STATE_WARTO		= EnumAllianceWarStates.g_ALLIANCE_STATE_WAR_DECLARED,
	g_COALITION_STATE_WARFROM	= EnumAllianceWarStates.g_ALLIANCE_STATE_WAR,
}
