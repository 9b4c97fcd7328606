namespace GameEngineLib
{
	public enum EnumReportTypes
	{
		/// <summary>
		/// Values without an explicit number follow the one before, so battle types run 0-5 and
		/// incoming types run 10-11.
		/// </summary>
		g_REPORT_BATTLE								= 0,
		g_REPORT_BATTLE_DEFEND,
		g_REPORT_BATTLE_ATTACK,
		g_REPORT_BATTLE_RAID,
		g_REPORT_BATTLE_RAID_DEFEND,
		g_REPORT_BATTLE_RAID_ATTACK,
		g_REPORT_INCOMING_ATTACK					= 10,
		g_REPORT_INCOMING_RAID,
		/// <summary>
		/// Caravan and reinforcement reports run 13-19 and end just before the scout value 20.
		/// </summary>
		g_REPORT_INCOMING_TRADE_CARAVAN				= 13,
		g_REPORT_LEAVING_TRADE_CARAVAN,
		g_REPORT_INCOMING_REINFORCEMENTS,
		g_REPORT_LEAVING_REINFORCEMENTS,
		g_REPORT_RETURNED_REINFORCEMENTS,
		g_REPORT_REINFORCEMENTS_ARRIVED,
		g_REPORT_RETURNING_REINFORCEMENTS,
		g_REPORT_TOWN_SCOUT							= 20,
		g_REPORT_TOWN_SCOUTED,
		g_REPORT_TRADE								= 30,
		g_REPORT_SOLDIERS_FLEE						= 40,
		g_REPORT_ALLIANCE_INVITE					= 50,
		g_REPORT_ALLIANCE_WAR_DECLARED				= 60,
		g_REPORT_MISSION							= 70,
		g_REPORT_CAMPAIGN							= 80,

		g_REPORT_MESSAGE							= 100,
		g_REPORT_MESSAGE_ALLIANCE					= 110,
		g_REPORT_SYSTEM								= 200,

		/// <summary>
		/// 255 is the "not found" value and 256 the count, so a valid type fits in a byte.
		/// </summary>
		g_REPORT_NOT_FOUND							= 255,
		g_REPORT_MAX								= 256,

		/// <summary>
		/// A coalition message is the alliance message. The NPC scan result (taken as a battle
		/// kind after 5) and the join request (after the invite) were numbered by choice.
		/// </summary>
		g_REPORT_COALITION_MESSAGE					= g_REPORT_MESSAGE_ALLIANCE,
		g_REPORT_NPC_SCAN_RESULT					= 6,
		g_REPORT_COALITION_JOIN_REQUEST				= 51,
	};
}
