/*
 * Declares the numeric message ids, error codes and plain data structs that the game's messages
 * share. Ids in the 0x20xx range end in _JSON_RESP, except MSG_SYSTEM_INFO_JSON. The 0x48xx and
 * 0x49xx ids mostly come in request and _RESP pairs. The structs hold only public fields and no
 * logic. Most response structs start with message_id and then error_id, and most others start with
 * message_id and then player_id.
 */
namespace GameMessages
{
	/// <summary>
	/// Because the class is static, it is never instantiated and only holds constants and nested
	/// struct types.
	/// </summary>
	public static class Messages
	{
		// constants
		public const ushort MSG_PLAYER_REGISTER_JSON_RESP = (ushort)0x2000;
		public const ushort MSG_PLAYER_NAMES_GET_JSON_RESP = (ushort)0x2001;
		public const ushort MSG_PLAYER_NAME_SET_JSON_RESP = (ushort)0x2002;
		public const ushort MSG_PLAYER_LOGOUT_JSON_RESP = (ushort)0x2003;
		public const ushort MSG_SESSION_REFRESH_JSON_RESP = (ushort)0x2004;
		public const ushort MSG_PLAYER_INFOS_GET_JSON_RESP = (ushort)0x2005;
		public const ushort MSG_PLAYER_INFOS_SET_JSON_RESP = (ushort)0x2006;
		public const ushort MSG_COALITION_NAMES_GET_JSON_RESP = (ushort)0x2007;
		public const ushort MSG_COALITION_NAME_SET_JSON_RESP = (ushort)0x2008;
		public const ushort MSG_COALITION_INFOS_GET_JSON_RESP = (ushort)0x2009;
		public const ushort MSG_COALITION_INFOS_SET_JSON_RESP = (ushort)0x2010;
		public const ushort MSG_TOWN_INFO_JSON_RESP = (ushort)0x2011;
		public const ushort MSG_TOWN_INFO_SET_JSON_RESP = (ushort)0x2012;
		public const ushort MSG_COALITION_PLAYER_JOIN_JSON_RESP = (ushort)0x2013;
		public const ushort MSG_REPORT_ALLIANCE_MESSAGE_SEND_JSON_RESP = (ushort)0x2014;
		public const ushort MSG_COALITION_RANKS_JSON_RESP = (ushort)0x2015;
		public const ushort MSG_REPORT_COALITION_HEADERS_GET_JSON_RESP = (ushort)0x2016;
		public const ushort MSG_COALITION_MESSAGE_REMOVE_JSON_RESP = (ushort)0x2017;
		public const ushort MSG_NEW_PLAYER_INVITE_JSON_RESP = (ushort)0x2018;
		public const ushort MSG_PLAYER_INVITE_CODE_GET_JSON_RESP = (ushort)0x2019;
		public const ushort MSG_REPORT_HEADERS_GET_JSON_RESP = (ushort)0x2021;
		public const ushort MSG_REPORT_INFO_GET_JSON_RESP = (ushort)0x2022;
		public const ushort MSG_REPORT_MESSAGE_SEND_JSON_RESP = (ushort)0x2023;
		public const ushort MSG_TRADE_OFFER_JSON_RESP = (ushort)0x2024;
		public const ushort MSG_TRADE_ITEMS_GET_JSON_RESP = (ushort)0x2025;
		public const ushort MSG_REPORT_INFO_UPDATE_JSON_RESP = (ushort)0x2026;
		public const ushort MSG_HERO_INFO_JSON_RESP = (ushort)0x2031;
		public const ushort MSG_HERO_INFO_SET_JSON_RESP = (ushort)0x2032;
		public const ushort MSG_PLAYER_RANKS_JSON_RESP = (ushort)0x2041;
		public const ushort MSG_PURCHASE_ITEMS_GET_JSON_RESP = (ushort)0x2051;
		public const ushort MSG_PURCHASE_VERIFY_JSON_RESP = (ushort)0x2052;
		/// <summary>
		/// This id has no RESP suffix and sits at 0x2999, apart from the rest of the 0x20xx block.
		/// </summary>
		public const ushort MSG_SYSTEM_INFO_JSON = (ushort)0x2999;
		/// <summary>
		/// Each response constant sits next to its request, and in most pairs its value is the
		/// request id plus one (0x4811 and 0x4812), so look up each _RESP constant by name instead
		/// of computing it.
		/// </summary>
		public const ushort MSG_PLAYER_DATA = (ushort)0x4831;
		public const ushort MSG_PLAYER_DATA_RESP = (ushort)0x4832;
		public const ushort MSG_TOWN_DATA_GET = (ushort)0x4811;
		public const ushort MSG_TOWN_DATA_GET_RESP = (ushort)0x4812;
		public const ushort MSG_TOWN_RESOURCES_GET = (ushort)0x4813;
		public const ushort MSG_TOWN_RESOURCES_GET_RESP = (ushort)0x4814;
		public const ushort MSG_TOWN_BUILDINGS_GET = (ushort)0x4815;
		public const ushort MSG_TOWN_BUILDINGS_GET_RESP = (ushort)0x4816;
		public const ushort MSG_TOWN_ALL_GET = (ushort)0x4819;
		public const ushort MSG_TOWN_ALL_GET_RESP = (ushort)0x4820;
		public const ushort MSG_WORLD_TILES_GET = (ushort)0x4823;
		public const ushort MSG_WORLD_TILES_GET_RESP = (ushort)0x4824;
		public const ushort MSG_TOWN_BARRACKS_RECRUIT = (ushort)0x4855;
		public const ushort MSG_TOWN_BARRACKS_RECRUIT_RESP = (ushort)0x4856;
		public const ushort MSG_TOWN_BARRACKS_STATUS = (ushort)0x4857;
		public const ushort MSG_TOWN_BARRACKS_STATUS_RESP = (ushort)0x4858;
		public const ushort MSG_GAME_SERVER_VERSION_GET = (ushort)0x48A1;
		public const ushort MSG_GAME_SERVER_VERSION_GET_RESP = (ushort)0x48A2;
		public const ushort MSG_GAME_SERVER_TIME_GET = (ushort)0x48A3;
		public const ushort MSG_GAME_SERVER_TIME_GET_RESP = (ushort)0x48A4;
		/// <summary>
		/// This response has no request constant, and ErrorMessageResp below carries its error_id.
		/// </summary>
		public const ushort MSG_ERROR_RESP = (ushort)0x48F1;
		public const ushort MSG_TEST_SPEED_SET = (ushort)0x4901;
		public const ushort MSG_TEST_SPEED_SET_RESP = (ushort)0x4902;
		/// <summary>
		/// The error codes are ushort like the ids but are numbered on their own: ERROR_NONE is 0
		/// and the town build errors run from 200 to 203.
		/// </summary>
		public const ushort ERROR_NONE = (ushort)0;
		public const ushort ERROR_TOWN_BUILD_TYPE_UNKNOWN = (ushort)200;
		public const ushort ERROR_TOWN_BUILD_MAX_LEVEL = (ushort)201;
		public const ushort ERROR_TOWN_BUILD_QUEUE_FULL = (ushort)202;
		public const ushort ERROR_TOWN_BUILD_IN_PROGRESS = (ushort)203;
		
		/// <summary>
		/// Unlike the other response structs, player_id comes before error_id here, so code that
		/// reads fields by position must not assume error_id is second.
		/// </summary>
		public struct ErrorMessageResp
		{
			public ushort message_id;
			public ushort player_id;
			public ushort error_id;
		}

		/// <summary>
		/// message_id and free take two bytes each, so under the default sequential layout of C#
		/// structs user_id starts at byte offset 4.
		/// </summary>
		public struct PlayerRegister
		{
			public ushort message_id;
			public ushort free;
			public uint user_id;
		}
		
		/// <summary>
		/// Six ushorts take 12 bytes, so user_id starts at offset 12, a multiple of four.
		/// </summary>
		public struct PlayerRegisterResp
		{
			public ushort message_id;
			public ushort error_id;
			public ushort player_id;
			public ushort capital_x;
			public ushort capital_y;
			public ushort free;
			public uint user_id;
		};
		
		public struct TownDetailsGet
		{
			public ushort message_id;
			public ushort player_id;
			public ushort town_x;
			public ushort town_y;
		};
		
		/// <summary>
		/// The slot arrives as three flat bytes, while TownDetailsSetResp returns it nested in a
		/// TownSlot.
		/// </summary>
		public struct TownDetailsSet
		{
			public ushort message_id;
			public ushort player_id;
			public ushort town_x;
			public ushort town_y;
			public byte slot_index;
			public byte slot_type;
			public byte slot_level;
		};

		/// <summary>
		/// Each resource has an amount, a maximum and a delta. The deltas are short, from -32768 to
		/// 32767, so they can be negative, while amounts and maxima are ushort, from 0 to 65535.
		/// </summary>
		public struct TownDetailsGetResp
		{
			public ushort message_id;
			public ushort error_id;
			public ushort player_id;
			public ushort town_x;
			public ushort town_y;
			public ushort tile_type;
			public ushort owner_player;
			public ushort gold;
			public ushort gold_max;
			public short  gold_delta;
			public ushort food;
			public ushort food_max;
			public short  food_delta;
			public ushort iron;
			public ushort iron_max;
			public short  iron_delta;
			public ushort lumber;
			public ushort lumber_max;
			public short  lumber_delta;
			public ushort stone;
			public ushort stone_max;
			public short  stone_delta;
		};
		
		public struct TownSlot
		{
			public byte type;
 			public byte level;
 		};
 		
 		/// <summary>
 		/// After five ushorts (10 bytes), slot_index and free1 take one byte each, so time_to_ready
 		/// starts at offset 12.
 		/// </summary>
 		public struct TownDetailsSetResp
		{
			public ushort message_id;
			public ushort error_id;
			public ushort player_id;
			public ushort town_x;
			public ushort town_y;
			public byte slot_index;
			public byte free1;
			public uint time_to_ready;
			public TownSlot slot;
		};
		
		/// <summary>
		/// count_x and count_y are bytes, so one request spans at most 255 by 255 tiles. That is
		/// 65025 in all, which fits within the ushort limit of 65535 on WorldTilesResp.count.
		/// </summary>
		public struct WorldTiles
		{
			public ushort message_id;
			public ushort player_id;
			public ushort start_x;
			public ushort start_y;
			public byte count_x;
			public byte count_y;
		};
		
		/// <summary>
		/// The field sizes add up to 14 bytes: 4 for reference, 2 each for x, y and allianceId, and
		/// 1 for each of the four byte fields.
		/// </summary>
		public struct WorldTile
		{
			public uint reference;
			public ushort x;
			public ushort y;
			public byte type;
			public byte extra_info;
			public byte state;
			public byte townSize;
			public ushort allianceId;
		};
		
		/// <summary>
		/// This struct declares no WorldTile array, only the header fields.
		/// </summary>
		public struct WorldTilesResp
		{
			public ushort message_id;
			public ushort error_id;
			public ushort player_id;
			public ushort count;
		};
		
		/// <summary>
		/// headCount is a ushort, so a single unit entry counts at most 65535.
		/// </summary>
		public struct ArmyUnit
		{
			public byte type;
			public ushort headCount;
		};
		
		/// <summary>
		/// units is an array, which is a reference type. Copying an ArmyInfo copies only the
		/// reference, so both copies share the same ArmyUnit elements, and a default ArmyInfo has
		/// units set to null.
		/// </summary>
		public struct ArmyInfo
		{
			public ushort reference;
			public ushort owner_id;
			public ushort location_x;
			public ushort location_y;
			public ushort target_x;
			public ushort target_y;
			public ArmyUnit[] units; 
		};
		
		/// <summary>
		/// Four single-byte fields come before time_to_ready, so it starts at byte offset 4.
		/// </summary>
		public struct TownBuildingQueue
		{
			public byte slot_index;
			public byte type;
			public byte level;
			public byte free;
			public uint time_to_ready;
		};
	}
}
