/// <summary>
/// Owner ids up to 9999 are the server's NPC towns (TownDialog and CityBehaviour treat ids above
/// 9999 as players), and coalition 10000 is no coalition (CityBehaviour). The NPC town position
/// a new player starts with before registering was chosen.
/// </summary>
public static class CommonConstants
{
	public const uint NPC_MIN_OWNER_ID		= 1;
	public const uint NPC_MAX_OWNER_ID		= 9999;
	public const ushort NPC_TOWN_X			= 0;
	public const ushort NPC_TOWN_Y			= 0;
	public const ushort NPC_COALITION_ID	= 10000;
}
