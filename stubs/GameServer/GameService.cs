// Stand-in for the game's game server (not rebuilt): answers each frame the client's ServerConnector
// sends. A frame is {"msg":"<base64 binary request>","c":"<cookie>"} or a JSON request
// {"req":"<id>",...,"c":"<cookie>"}. A binary request gets a raw binary reply (ids 0x48xx) laid out
// as the client's message class of that id decodes it; a JSON request gets {"res":"<id>r","sta":...}.
// The cookie is checked on every request: the register carries the login server's, every other the
// game cookie the register or a refresh gave. The requests it knows are answered from the state; any
// other gets an error the client handles (MSG_ERROR_RESP for a binary request, sta Unknownrequest for
// a JSON one).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text.Json;
using GameEngineLib;

namespace StandIn
{
	public partial class GameService
	{
		const ushort InvalidRequest = (ushort)ID_gameEngineSystemResp.InvalidRequest;
		const ushort UnknownRequest = (ushort)ID_gameEngineSystemResp.Unknownrequest;
		const ushort NotAuthorized = (ushort)ID_gameEngineSystemResp.NotAuthorized;
		const ushort NotFound = (ushort)EnumErrorIds.g_ERROR_DB_NOT_FOUND;
		const ushort NoTown = (ushort)EnumErrorIds.g_ERROR_TOWN_NO_TOWN;

		readonly GameServer server;
		readonly World world;

		public GameService(GameServer server, World world)
		{
			this.server = server;
			this.world = world;
		}

		/// <summary>What the time has brought until now: the armies' arrivals.</summary>
		public void Settle()
		{
			SettleArmies(world.Ticks());
		}

		/// <summary>The reply to one frame; registered is the player the connection registered, if any.</summary>
		public byte[] Handle(byte[] request, ref Player registered)
		{
			JsonDocument document;
			try
			{
				document = JsonDocument.Parse(request);
			}
			catch (JsonException)
			{
				return Error(InvalidRequest);
			}
			using (document)
			{
				SettleArmies(world.Ticks());
				JsonElement root = document.RootElement;
				if (root.ValueKind != JsonValueKind.Object)
				{
					return Error(InvalidRequest);
				}
				string cookie = Text(root, "c");
				string msg = Text(root, "msg");
				if (msg != null)
				{
					byte[] body;
					try
					{
						body = Convert.FromBase64String(msg);
					}
					catch (FormatException)
					{
						return Error(InvalidRequest);
					}
					return body.Length < 4 ? Error(InvalidRequest) : Binary(body, world.PlayerByCookie(cookie));
				}
				string req = Text(root, "req");
				if (req == null)
				{
					return Error(InvalidRequest);
				}
				if (req == "reg")
				{
					return Register(root, cookie, ref registered);
				}
				return Json(req, root, world.PlayerByCookie(cookie));
			}
		}

		byte[] Binary(byte[] body, Player player)
		{
			ushort id = BinaryPrimitives.ReadUInt16BigEndian(body);
			byte[] reply;
			if (player == null)
			{
				reply = Error(NotAuthorized);
			}
			else
			{
				SettleSpell(player);
				switch ((EnumMessageIds)id)
				{
					case EnumMessageIds.MSG_GAME_SERVER_TIME_GET:
						reply = ServerTime();
						break;
					case EnumMessageIds.MSG_GAME_SERVER_VERSION_GET:
						int[] version = server.MinClientVersion;
						reply = new ReplyWriter((ushort)EnumMessageIds.MSG_GAME_SERVER_VERSION_GET_RESP, 0)
							.U16(version[0]).U16(version[1]).U16(version[2]).U16(version[0]).U16(version[1]).U16(version[2]).ToArray();
						break;
					case EnumMessageIds.MSG_PLAYER_DATA_GET:
						reply = PlayerData(player);
						break;
					case EnumMessageIds.MSG_PLAYER_TOWN_LIST_GET:
						reply = TownList(player);
						break;
					case EnumMessageIds.MSG_PLAYER_OTHERS_DATA_GET:
						reply = body.Length < 8 ? Error(InvalidRequest) : OthersData(BinaryPrimitives.ReadUInt32BigEndian(body.AsSpan(4)));
						break;
					case EnumMessageIds.MSG_TOWN_DATA_GET:
					case EnumMessageIds.MSG_TOWN_RESOURCES_GET:
					case EnumMessageIds.MSG_TOWN_BUILDINGS_GET:
					case EnumMessageIds.MSG_TOWN_ALL_GET:
					case EnumMessageIds.MSG_TOWN_ARMY_LIST_GET:
						reply = body.Length < 8 ? Error(InvalidRequest) : TownRequest((EnumMessageIds)id, player,
							BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4)), BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(6)));
						break;
					case EnumMessageIds.MSG_TOWN_BUILDING_MODIFY:
						reply = body.Length < 12 ? Error(InvalidRequest) : Build(player, BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4)),
							BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(6)), body[8], body[9], body[10], body[11]);
						break;
					case EnumMessageIds.MSG_TOWN_SETTING_SET:
						reply = body.Length < 10 ? Error(InvalidRequest) : TownSetting(player, BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4)),
							BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(6)), body[8], body[9]);
						break;
					case EnumMessageIds.MSG_TOWN_BARRACK_STATUS_GET:
					case EnumMessageIds.MSG_TOWN_BARRACK_RECRUIT:
					case EnumMessageIds.MSG_HERO_LIST_GET:
					case EnumMessageIds.MSG_HERO_DATA_GET:
					case EnumMessageIds.MSG_HERO_RECRUIT:
					case EnumMessageIds.MSG_HERO_RELEASE:
					case EnumMessageIds.MSG_HERO_AWAKE:
						reply = Army((EnumMessageIds)id, player, body);
						break;
					case EnumMessageIds.MSG_ALLIANCE_NEW:
						reply = NewCoalition(player);
						break;
					case EnumMessageIds.MSG_ALLIANCE_PLAYER_INVITE:
					case EnumMessageIds.MSG_ALLIANCE_MEMBER_REMOVE:
						reply = body.Length < 12 ? Error(InvalidRequest) : id == (ushort)EnumMessageIds.MSG_ALLIANCE_PLAYER_INVITE
							? Invite(player, BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4)), BinaryPrimitives.ReadUInt32BigEndian(body.AsSpan(8)))
							: RemoveMember(player, BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4)), BinaryPrimitives.ReadUInt32BigEndian(body.AsSpan(8)));
						break;
					case EnumMessageIds.MSG_ALLIANCE_LEADER_SET:
						reply = body.Length < 12 ? Error(InvalidRequest) : SetLeader(player, BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4)), body[6],
							BinaryPrimitives.ReadUInt32BigEndian(body.AsSpan(8)));
						break;
					case EnumMessageIds.MSG_ALLIANCE_DATA_GET:
					case EnumMessageIds.MSG_ALLIANCE_MEMBER_LIST_GET:
					case EnumMessageIds.MSG_ALLIANCE_WAR_STATES_GET:
						reply = body.Length < 6 ? Error(InvalidRequest) : CoalitionRequest((EnumMessageIds)id, BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4)));
						break;
					case EnumMessageIds.MSG_WORLD_DYNAMIC_MAP_GET:
						reply = body.Length < 16 ? Error(InvalidRequest) : WorldTiles(body);
						break;
					case EnumMessageIds.MSG_TRADE_CARAVAN_SEND:
						reply = body.Length < 24 ? Error(InvalidRequest) : SendCaravan(player, body);
						break;
					case EnumMessageIds.MSG_ARMY_MOVE_NEW:
						reply = body.Length < 116 ? Error(InvalidRequest) : MoveArmy(player, body);
						break;
					case EnumMessageIds.MSG_ARMY_INFO_GET:
						reply = body.Length < 10 ? Error(InvalidRequest) : ArmyInfo(player, BinaryPrimitives.ReadUInt32BigEndian(body.AsSpan(4)),
							BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(8)));
						break;
					case EnumMessageIds.MSG_SPELL_TOWN_SCOUT:
						reply = body.Length < 12 ? Error(InvalidRequest) : Scout(player, body);
						break;
					case EnumMessageIds.MSG_PLAYER_MISSION_STATUS_GET:
						reply = MissionStatus(player);
						break;
					case EnumMessageIds.MSG_PLAYER_MISSION_CLAIM:
						reply = body.Length < 8 ? Error(InvalidRequest) : ClaimMission(player, body[4], body[5], body[7] != 0);
						break;
					case EnumMessageIds.MSG_CAMPAIGN_LIST_GET:
						reply = CampaignList();
						break;
					case EnumMessageIds.MSG_CAMPAIGN_ALLIANCE_STATUS:
						reply = body.Length < 6 ? Error(InvalidRequest) : CampaignStatus(BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4)));
						break;
					case EnumMessageIds.MSG_CAMPAIGN_POINTS_CLAIM:
						reply = body.Length < 8 ? Error(InvalidRequest) : ClaimCampaignPoints(player, BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4)),
							BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(6)));
						break;
					default:
						reply = Error(UnknownRequest);
						break;
				}
			}
			server.Log("game: " + Who(player) + string.Format("0x{0:X4} -> 0x{1:X4}, error {2}", id,
				BinaryPrimitives.ReadUInt16BigEndian(reply), BinaryPrimitives.ReadUInt16BigEndian(reply.AsSpan(2))));
			return reply;
		}

		/// <summary>
		/// MSG_ERROR_RESP. Every reply has its error at offset 2, where ServerConnector reads it, while
		/// the client's ErrorMessageResp takes offset 2 as a player id and reads the error at offset 4:
		/// the error goes in both.
		/// </summary>
		static byte[] Error(ushort errorId)
		{
			byte[] reply = new ReplyWriter((ushort)EnumMessageIds.MSG_ERROR_RESP, errorId).ToArray();
			reply[4] = reply[2];
			reply[5] = reply[3];
			return reply;
		}

		/// <summary>ServerTimeGetMessage: the server's local date and time, and the game's time in seconds.</summary>
		byte[] ServerTime()
		{
			DateTime now = DateTime.Now;
			return new ReplyWriter((ushort)EnumMessageIds.MSG_GAME_SERVER_TIME_GET_RESP, 0)
				.U16(now.Year).U8(now.Month).U8(now.Day).U8(now.Hour).U8(now.Minute).U8(now.Second).Pad(3)
				.U32(world.Ticks()).ToArray();
		}

		/// <summary>PlayerDataMessage's layout.</summary>
		byte[] PlayerData(Player player)
		{
			return new ReplyWriter((ushort)EnumMessageIds.MSG_PLAYER_DATA_GET_RESP, 0)
				.U16(player.coalitionId)
				.U8(player.spell).Pad(3)
				.U32(player.spellTarget)
				.U32(player.spellReadyAt)
				.U32(player.gold)
				// Gold an hour: nothing earns or costs gold yet (no tax collector, no troops).
				.U32(0)
				.U32(world.Mana(player))
				.U16(World.ManaDelta).Pad(2)
				.U32(world.ManaMax(player))
				// The moonstones to spend, with those of the packs a purchase's verification added.
				.U32(player.virtualMoney)
				.U16(0)
				.U16(0)
				.ToArray();
		}

		/// <summary>PlayerTownListGetMessage's layout.</summary>
		byte[] TownList(Player player)
		{
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_PLAYER_TOWN_LIST_GET_RESP, 0).U8(player.towns.Count).Pad(1);
			foreach (Town town in player.towns)
			{
				reply.U16(town.x).U16(town.y);
			}
			return reply.ToArray();
		}

		/// <summary>PlayerOthersDataGetMessage's layout; a town's population is the food its buildings take, as the client counts it.</summary>
		byte[] OthersData(uint userId)
		{
			Player other;
			if (!world.players.TryGetValue(userId, out other) && !world.npcs.TryGetValue(userId, out other))
			{
				return new ReplyWriter((ushort)EnumMessageIds.MSG_PLAYER_OTHERS_DATA_GET_RESP, NotFound)
					.U16((int)EnumGlobalIds.g_ALLIANCE_NONE).U32(userId).U16(0).ToArray();
			}
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_PLAYER_OTHERS_DATA_GET_RESP, 0)
				.U16(other.coalitionId).U32(other.id).U16(other.towns.Count);
			foreach (Town town in other.towns)
			{
				reply.U16(town.x).U16(town.y).U16((int)town.BuildingsFood());
			}
			return reply.ToArray();
		}

		/// <summary>The requests for one town; a tile without a town gets g_ERROR_TOWN_NO_TOWN with the coordinates and the rest zero.</summary>
		byte[] TownRequest(EnumMessageIds id, Player player, ushort x, ushort y)
		{
			Town town = world.TownAt(x, y);
			if (town != null)
			{
				town.Settle(world.Ticks());
			}
			switch (id)
			{
				case EnumMessageIds.MSG_TOWN_DATA_GET:
					return TownData(x, y, town);
				case EnumMessageIds.MSG_TOWN_RESOURCES_GET:
					return TownResources(x, y, town);
				case EnumMessageIds.MSG_TOWN_BUILDINGS_GET:
					return TownBuildings(x, y, town);
				case EnumMessageIds.MSG_TOWN_ALL_GET:
					// TownAllGetMessage's layout: the other three replies, each after its length.
					return new ReplyWriter((ushort)EnumMessageIds.MSG_TOWN_ALL_GET_RESP, town == null ? NoTown : (ushort)0).U16(x).U16(y)
						.Part(TownData(x, y, town)).Part(TownResources(x, y, town)).Part(TownBuildings(x, y, town)).ToArray();
				default:
					return TownArmies(player, x, y, town);
			}
		}

		/// <summary>TownDataGetMessage's layout (24 bytes).</summary>
		static byte[] TownData(ushort x, ushort y, Town town)
		{
			if (town == null)
			{
				return new ReplyWriter((ushort)EnumMessageIds.MSG_TOWN_DATA_GET_RESP, NoTown).U16(x).U16(y).Pad(14).ToArray();
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_TOWN_DATA_GET_RESP, 0).U16(x).U16(y)
				.U16(town.tileType).U16((int)town.owner.id).Pad(2).U32(town.timeOfChange)
				.U8(town.state).U8(town.defenceLimit).U8(town.reinforcements).Pad(1).ToArray();
		}

		/// <summary>TownResourcesGetMessage's layout (52 bytes); amounts as they stand now, deltas an hour.</summary>
		byte[] TownResources(ushort x, ushort y, Town town)
		{
			if (town == null)
			{
				return new ReplyWriter((ushort)EnumMessageIds.MSG_TOWN_RESOURCES_GET_RESP, NoTown).U16(x).U16(y).Pad(42).ToArray();
			}
			uint now = world.Ticks();
			return new ReplyWriter((ushort)EnumMessageIds.MSG_TOWN_RESOURCES_GET_RESP, 0).U16(x).U16(y).Pad(2)
				.U32(town.BuildingsFood())
				.U32(town.TroopsFood())
				// Troops' gold: nothing in the client's tables costs gold an hour.
				.U32(0)
				.U32(town.FoodLeft())
				.U32(town.Amount(town.iron, EnumBuildingIds.g_TOWN_BUILDING_IRON, now))
				.U32(town.Amount(town.lumber, EnumBuildingIds.g_TOWN_BUILDING_LUMBER, now))
				.U32(town.Amount(town.stone, EnumBuildingIds.g_TOWN_BUILDING_STONE, now))
				.U32(town.StorageMax())
				.U16(town.Production(EnumBuildingIds.g_TOWN_BUILDING_IRON))
				.U16(town.Production(EnumBuildingIds.g_TOWN_BUILDING_LUMBER))
				.U16(town.Production(EnumBuildingIds.g_TOWN_BUILDING_STONE))
				.Pad(2)
				.ToArray();
		}

		/// <summary>TownBuildingsGetMessage's layout: the slots as the town lists them (Town.BuildingRecords), 8 bytes each.</summary>
		static byte[] TownBuildings(ushort x, ushort y, Town town)
		{
			List<BuildingRecord> records = town == null ? new List<BuildingRecord>() : town.BuildingRecords();
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_TOWN_BUILDINGS_GET_RESP, town == null ? NoTown : (ushort)0)
				.U16(x).U16(y).U16(records.Count);
			foreach (BuildingRecord record in records)
			{
				reply.U8(record.slot).U8(record.type).U8(record.level).U8(record.status).U32(record.timeToReady);
			}
			return reply.ToArray();
		}

		/// <summary>
		/// TownDetailsSetMessage: an order to build one level up or down (mode 0 now, with nothing else
		/// under way; mode 2 after the orders waiting), or to finish the order under way on the slot at
		/// once (mode 1). The rules are the client's: the costs and times of its ConstructionCosts
		/// table (times divided by the time scale), the food against what the farms leave (food_delta),
		/// less 2 per cent for each level of the builders house, the maximum level of SharedConstantsBuildingCountMax, a place in the queue for the moonstones
		/// of g_BUILDING_QUEUE_n_COST by the orders already there (at most g_TOWN_CONSTRUCTION_QUEUE_MAX
		/// waiting), and finishing at once for CommonUtils.CalculateInstaBuildCost of the time left.
		/// Chosen where the client says nothing: an order is paid when it is given; taking a level down
		/// costs nothing and takes as long as building that level did; food counts once a level stands.
		/// </summary>
		byte[] Build(Player player, ushort x, ushort y, byte slot, byte type, byte level, byte mode)
		{
			Town town = world.TownAt(x, y);
			uint now = world.Ticks();
			ushort error = 0;
			uint readyAt = 0;
			if (town == null)
			{
				error = NoTown;
			}
			else if (town.owner != player)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_PLAYER_NOT_OWNER;
			}
			else if (slot >= (int)EnumGlobalIds.g_TOWN_SLOT_MAX)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_SLOT_OUT_OF_RANGE;
			}
			else
			{
				town.Settle(now);
				error = mode == 1 ? FinishNow(player, town, slot, now) : Order(player, town, slot, type, level, mode, now, out readyAt);
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_TOWN_BUILDING_MODIFY_RESP, error).U16(x).U16(y).U8(slot).Pad(1)
				.U32(readyAt).U8(type).U8(level).U8(mode).Pad(1).ToArray();
		}

		ushort Order(Player player, Town town, byte slot, byte type, byte level, byte mode, uint now, out uint readyAt)
		{
			readyAt = 0;
			int planned = town.PlannedLevel(slot);
			Building standing = town.At(slot);
			int waiting = town.constructions.Count;
			if (mode != 0 && mode != 2)
			{
				return (ushort)EnumErrorIds.g_ERROR_TOWN_BUILD_MODE_UNKNOWN;
			}
			if (type == (byte)EnumBuildingIds.g_TOWN_BUILDING_FREE || type >= (byte)EnumBuildingIds.g_TOWN_BUILDING_TYPE_MAX)
			{
				return (ushort)EnumErrorIds.g_ERROR_TOWN_BUILD_TYPE_UNKNOWN;
			}
			if ((standing != null && standing.type != type) || town.constructions.Exists(order => order.slot == slot && order.type != type))
			{
				return (ushort)EnumErrorIds.g_ERROR_TOWN_BUILD_SLOT_MISMATCH;
			}
			if (level != planned + 1 && level != planned - 1)
			{
				return (ushort)EnumErrorIds.g_ERROR_TOWN_BUILD_LEVEL_MISMATCH;
			}
			bool up = level > planned;
			if (up && level > MaxLevel(type))
			{
				return (ushort)EnumErrorIds.g_ERROR_TOWN_BUILD_MAX_LEVEL;
			}
			if (mode == 0 && waiting > 0)
			{
				return (ushort)EnumErrorIds.g_ERROR_TOWN_BUILD_IN_PROGRESS;
			}
			if (mode == 2 && waiting > (int)EnumGlobalIds.g_TOWN_CONSTRUCTION_QUEUE_MAX)
			{
				return (ushort)EnumErrorIds.g_ERROR_TOWN_CONSTRUCTION_QUEUE_FULL;
			}
			uint place = mode == 2 ? QueueCost(waiting) : 0;
			if (place > player.virtualMoney)
			{
				return (ushort)EnumErrorIds.g_ERROR_NO_VIRTUAL_MONEY;
			}
			ConstructionCosts.BuildingCost cost = BuildingCost(type, up ? level : planned);
			if (up)
			{
				town.SettleResources(now);
				if (cost.cost_gold > player.gold)
				{
					return (ushort)EnumErrorIds.g_ERROR_PLAYER_NOT_ENOUGH_GOLD;
				}
				if (cost.cost_iron > town.iron || cost.cost_lumber > town.lumber || cost.cost_stone > town.stone)
				{
					return (ushort)EnumErrorIds.g_ERROR_TOWN_NO_RESOURCES;
				}
				if (cost.cost_food > 0 && cost.cost_food > town.FoodLeft())
				{
					return (ushort)EnumErrorIds.g_ERROR_TOWN_NO_FOOD;
				}
				player.gold -= cost.cost_gold;
				town.iron -= cost.cost_iron;
				town.lumber -= cost.cost_lumber;
				town.stone -= cost.cost_stone;
			}
			player.virtualMoney -= place;
			Construction order = new Construction { slot = slot, type = type, targetLevel = level, up = up };
			// Each level of the builders house takes 2 per cent off the time, as the client shows it.
			uint time = (uint)Math.Round(cost.time_to_ready * (100 - 2 * town.Level(EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE)) / 100.0);
			order.duration = Math.Max(1, time / world.timeScale);
			order.readyAt = (waiting > 0 ? town.constructions[waiting - 1].readyAt : now) + order.duration;
			town.constructions.Add(order);
			readyAt = order.readyAt;
			return 0;
		}

		/// <summary>Finishes the order under way on the slot now; the orders after it move up.</summary>
		ushort FinishNow(Player player, Town town, byte slot, uint now)
		{
			if (town.constructions.Count == 0 || town.constructions[0].slot != slot)
			{
				return (ushort)EnumErrorIds.g_ERROR_TOWN_BUILD_INSTANT_NOT_POSSIBLE;
			}
			uint price = CommonUtils.CalculateInstaBuildCost((int)(town.constructions[0].readyAt - now));
			if (price > player.virtualMoney)
			{
				return (ushort)EnumErrorIds.g_ERROR_NO_VIRTUAL_MONEY;
			}
			player.virtualMoney -= price;
			uint at = now;
			foreach (Construction order in town.constructions)
			{
				order.readyAt = order == town.constructions[0] ? now : at + order.duration;
				at = order.readyAt;
			}
			town.Settle(now);
			return 0;
		}

		/// <summary>The moonstones for a place in the queue behind the orders already there, by the client's table
		/// (TownGameServer.MoonStoneCostToQueue): none for an empty queue.</summary>
		static uint QueueCost(int orders)
		{
			switch (orders)
			{
				case 1:
					return (uint)EnumGlobalIds.g_BUILDING_QUEUE_1_COST;
				case 2:
					return (uint)EnumGlobalIds.g_BUILDING_QUEUE_2_COST;
				case 3:
					return (uint)EnumGlobalIds.g_BUILDING_QUEUE_3_COST;
				case 4:
					return (uint)EnumGlobalIds.g_BUILDING_QUEUE_4_COST;
				default:
					return 0;
			}
		}

		/// <summary>The cost of building a type to a level, as the client's ConstructionCosts reckons it from the shared table.</summary>
		static ConstructionCosts.BuildingCost BuildingCost(int type, int level)
		{
			ushort[,] table = new SharedConstantsBuildingCosts().BuildingCosts;
			ConstructionCosts.BuildingCost cost = new ConstructionCosts.BuildingCost();
			cost.type = table[type, 0];
			cost.cost_pow = table[type, 1] / 100.0f;
			cost.time_pow = table[type, 2] / 100.0f;
			cost.maint_multpl = table[type, 3] / 100.0f;
			cost.time_to_ready = table[type, 4];
			cost.cost_gold = table[type, 5];
			cost.init_cost_food = table[type, 6] / 100.0f;
			cost.cost_iron = table[type, 7];
			cost.cost_lumber = table[type, 8];
			cost.cost_stone = table[type, 9];
			cost.MultiplyByLevels((ushort)level, 0);
			return cost;
		}

		static int MaxLevel(int type)
		{
			ushort[,] table = new SharedConstantsBuildingCountMax().BuildingCountMax;
			for (int i = 0; i < table.GetLength(0); i++)
			{
				if (table[i, 0] == type)
				{
					return table[i, 2];
				}
			}
			return (int)EnumGlobalIds.g_TOWN_BUILDING_LEVEL_MAX;
		}

		/// <summary>TownSettingSetMessage: the evade limit (setting 0) or the reinforcement policy (1) of the player's own town.</summary>
		byte[] TownSetting(Player player, ushort x, ushort y, byte setting, byte value)
		{
			Town town = world.TownAt(x, y);
			ushort error = 0;
			if (town == null)
			{
				error = NoTown;
			}
			else if (town.owner != player)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_PLAYER_NOT_OWNER;
			}
			else if (setting == 0)
			{
				town.defenceLimit = value;
			}
			else if (setting == 1)
			{
				town.reinforcements = value;
			}
			else
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_INVALID_SETTING;
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_TOWN_SETTING_SET_RESP, error).U8(setting).U8(value).ToArray();
		}

		/// <summary>
		/// PlayerRegMessage: the login session id and cookie must be the login server's; the account's
		/// player is made on its first register, named as asked (19 if that name is taken) or, as the
		/// client expects a new player to be named until it renames itself, "NewPlayer" and a number.
		/// The reply gives a new game cookie and its minutes, the player and the capital.
		/// </summary>
		byte[] Register(JsonElement root, string cookie, ref Player registered)
		{
			Dictionary<string, object> reply = Result("regr", 0);
			LoginSession session;
			string sessionId = Text(root, "id");
			Player player = null;
			if (sessionId == null || !world.sessions.TryGetValue(sessionId, out session)
				|| session.cookie != cookie || session.cookieExpires < DateTime.UtcNow)
			{
				reply["sta"] = NotAuthorized;
			}
			else if (session.account.playerId != 0)
			{
				player = world.players[session.account.playerId];
			}
			else
			{
				string name = Text(root, "name");
				if (string.IsNullOrEmpty(name))
				{
					name = FreeName();
				}
				if (world.PlayerByName(name) != null)
				{
					reply["sta"] = (int)EnumErrorIds.g_ERROR_DB_PLAYER_NAME_NOT_FREE;
				}
				else
				{
					player = world.NewPlayer(session.account, name);
				}
			}
			if (player != null)
			{
				reply["c"] = world.NewGameCookie(player);
				reply["cvt"] = World.GameCookieMinutes;
				reply["uid"] = player.id;
				reply["x"] = player.capital.x;
				reply["y"] = player.capital.y;
				if (registered == null)
				{
					world.online++;
				}
				registered = player;
			}
			return JsonReply("reg", reply, player);
		}

		/// <summary>"NewPlayer" and the first number from the count of players on that no player has.</summary>
		string FreeName()
		{
			int number = world.players.Count + 1;
			while (world.PlayerByName("NewPlayer" + number) != null)
			{
				number++;
			}
			return "NewPlayer" + number;
		}

		byte[] Json(string req, JsonElement root, Player player)
		{
			Dictionary<string, object> reply = Result(req + "r", 0);
			if (req == "asg")
			{
				// CoalitionRanksJSONMessage reads "cid", the coalition asked about, whatever the status.
				reply["cid"] = Number(root, "cid");
			}
			if (player == null)
			{
				reply["sta"] = NotAuthorized;
				return JsonReply(req, reply, player);
			}
			switch (req)
			{
				case "refresh":
					reply["c"] = world.NewGameCookie(player);
					reply["cvt"] = World.GameCookieMinutes;
					break;
				case "logout":
					foreach (KeyValuePair<string, GameCookie> given in new List<KeyValuePair<string, GameCookie>>(world.gameCookies))
					{
						if (given.Value.player == player)
						{
							world.gameCookies.Remove(given.Key);
						}
					}
					break;
				case "pig":
					List<object> ids = new List<object>();
					List<object> names = new List<object>();
					foreach (long id in Numbers(root, "uids"))
					{
						Player named;
						if (id >= 0 && id <= uint.MaxValue && world.players.TryGetValue((uint)id, out named))
						{
							ids.Add(named.id);
							names.Add(named.name);
						}
					}
					reply["uids"] = ids;
					reply["list"] = names;
					break;
				case "pis":
					string name = Text(root, "name");
					Player holder = string.IsNullOrEmpty(name) ? null : world.PlayerByName(name);
					if (string.IsNullOrEmpty(name))
					{
						reply["sta"] = InvalidRequest;
					}
					else if (holder != null && holder != player)
					{
						reply["sta"] = (int)EnumErrorIds.g_ERROR_DB_PLAYER_NAME_NOT_FREE;
					}
					else
					{
						player.name = name;
					}
					break;
				case "pfg":
					Player asked;
					long uid = Number(root, "uid");
					if (uid < 0 || uid > uint.MaxValue || !world.players.TryGetValue((uint)uid, out asked))
					{
						reply["sta"] = NotFound;
					}
					else
					{
						reply["uid"] = asked.id;
						reply["name"] = asked.name;
						reply["des"] = asked.description;
						reply["mod"] = asked.mod;
					}
					break;
				case "pss":
					player.description = Text(root, "des") ?? player.description;
					player.mod = Text(root, "mod") ?? player.mod;
					break;
				case "tig":
					TownInfos(root, reply);
					break;
				case "tis":
					Town town = world.TownAt((int)Number(root, "x"), (int)Number(root, "y"));
					if (town == null)
					{
						reply["sta"] = NoTown;
					}
					else if (town.owner != player)
					{
						reply["sta"] = (int)EnumErrorIds.g_ERROR_TOWN_PLAYER_NOT_OWNER;
					}
					else
					{
						town.name = Text(root, "name") ?? town.name;
					}
					break;
				case "tog":
					TradeOffers(root, reply);
					break;
				case "ta":
					Trade(player, root, reply);
					break;
				case "rhg":
					ReportHeaders(player, root, reply);
					break;
				case "ang":
					CoalitionNames(root, reply);
					break;
				case "aig":
					CoalitionInfo(root, reply);
					break;
				case "asg":
					CoalitionRanks(root, reply);
					break;
				case "psg":
					PlayerRanks(root, reply);
					break;
				case "ans":
					CoalitionName(player, root, reply);
					break;
				case "ais":
					CoalitionDescription(player, root, reply);
					break;
				case "apj":
					Join(player, root, reply);
					break;
				case "hig":
					HeroInfos(root, reply);
					break;
				case "his":
					HeroName(player, root, reply);
					break;
				case "vpg":
					reply["key"] = "stand-in";
					reply["list"] = Packs;
					break;
				case "vpt":
					VerifyPurchase(player, root, reply);
					break;
				case "rig":
					ReportInfos(player, root, reply);
					break;
				case "riu":
					ReportUpdate(player, root, reply);
					break;
				case "ms":
					SendPrivateMessage(player, root, reply);
					break;
				case "cms":
					SendCoalitionMessage(player, root, reply);
					break;
				case "rahg":
					CoalitionMessages(root, reply);
					break;
				case "ard":
					RemoveCoalitionMessage(player, root, reply);
					break;
				default:
					reply["sta"] = UnknownRequest;
					break;
			}
			return JsonReply(req, reply, player);
		}

		/// <summary>The moonstone packs on sale: a short list, chosen, as nothing in the client names them.</summary>
		static readonly List<Dictionary<string, object>> Packs = new List<Dictionary<string, object>>
		{
			Pack("moonstones_50", 50, 499), Pack("moonstones_120", 120, 999), Pack("moonstones_300", 300, 1999)
		};

		/// <summary>
		/// PlayerPurchaseVerifyJSONMessage: a pack bought in the store adds its moonstones. The store is not
		/// rebuilt and nothing is paid in it, so every purchase is refused (NotAuthorized, chosen) unless a
		/// test's own call sets World.purchasesPaid.
		/// </summary>
		void VerifyPurchase(Player player, JsonElement root, Dictionary<string, object> reply)
		{
			string productId = Text(root, "pid") ?? string.Empty;
			Dictionary<string, object> pack = Packs.Find(each => (string)each["pid"] == productId);
			reply["pid"] = productId;
			if (Number(root, "uid") != player.id)
			{
				reply["sta"] = (int)EnumErrorIds.g_ERROR_PLAYER_PURCHASE_INVALID_USER_ID;
			}
			else if (pack == null)
			{
				reply["sta"] = (int)EnumErrorIds.g_ERROR_PLAYER_PURCHASE_INVALID_TYPE;
			}
			else if (!world.purchasesPaid)
			{
				reply["sta"] = NotAuthorized;
			}
			else
			{
				player.virtualMoney += (uint)(int)pack["amo"];
			}
		}

		static Dictionary<string, object> Pack(string productId, int amount, int priceInCents)
		{
			Dictionary<string, object> pack = new Dictionary<string, object>();
			pack["pid"] = productId;
			pack["amo"] = amount;
			pack["typ"] = (int)EnumPurchaseType.g_PURCHASE_TYPE_MOONSTONE;
			pack["cen"] = priceInCents;
			return pack;
		}

		/// <summary>TownInfoJSONMessage: the name and owner of each town asked for by its coordinates, in parallel arrays.</summary>
		void TownInfos(JsonElement root, Dictionary<string, object> reply)
		{
			List<long> xs = Numbers(root, "x");
			List<long> ys = Numbers(root, "y");
			List<object> foundX = new List<object>();
			List<object> foundY = new List<object>();
			List<object> owners = new List<object>();
			List<object> names = new List<object>();
			List<object> ownerNames = new List<object>();
			for (int i = 0; i < xs.Count && i < ys.Count; i++)
			{
				Town town = world.TownAt((int)xs[i], (int)ys[i]);
				if (town != null)
				{
					foundX.Add(town.x);
					foundY.Add(town.y);
					owners.Add(town.owner.id);
					names.Add(town.name);
					ownerNames.Add(town.owner.name);
				}
			}
			reply["x"] = foundX;
			reply["y"] = foundY;
			reply["uids"] = owners;
			reply["name"] = names;
			reply["oname"] = ownerNames;
		}

		byte[] JsonReply(string req, Dictionary<string, object> reply, Player player)
		{
			server.Log("game: " + Who(player) + req + " -> " + reply["res"] + ", sta " + reply["sta"]);
			return JsonSerializer.SerializeToUtf8Bytes(reply);
		}

		static string Who(Player player)
		{
			return player == null ? "(no player) " : "player " + player.id + ": ";
		}

		static Dictionary<string, object> Result(string res, int sta)
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["res"] = res;
			reply["sta"] = sta;
			return reply;
		}

		static string Text(JsonElement root, string key)
		{
			JsonElement value;
			return root.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
		}

		static long Number(JsonElement root, string key)
		{
			JsonElement value;
			long number;
			return root.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.Number && value.TryGetInt64(out number) ? number : -1;
		}

		static List<long> Numbers(JsonElement root, string key)
		{
			List<long> numbers = new List<long>();
			JsonElement value;
			if (root.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement item in value.EnumerateArray())
				{
					long number;
					numbers.Add(item.ValueKind == JsonValueKind.Number && item.TryGetInt64(out number) ? number : -1);
				}
			}
			return numbers;
		}
	}
}
