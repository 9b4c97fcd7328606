// Stand-in for the game's login server and game server (not rebuilt): the state they keep, in memory
// only, and the rules it follows. Accounts and their login sessions, game cookies, players, towns and
// buildings; a new player's capital, and a town's resources computed from the game's shared tables
// (src/GameEngineLib) as time passes.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using GameEngineLib;

namespace StandIn
{
	public class Account
	{
		/// <summary>The e-mail address; empty for a device's account that none is linked to yet.</summary>
		public string name;
		public string password;
		/// <summary>0 until the account first registers on the game server.</summary>
		public uint playerId;
	}

	public class LoginSession
	{
		public string id;
		public Account account;
		public string cookie;
		public DateTime cookieExpires;
		public string refreshCookie;
		public DateTime refreshExpires;
	}

	public class Player
	{
		public uint id;
		public Account account;
		public string name;
		/// <summary>As the client sets them: base64 of the text, and the caster mod's JSON text.</summary>
		public string description = string.Empty;
		public string mod = string.Empty;
		public ushort coalitionId = (ushort)EnumGlobalIds.g_ALLIANCE_NONE;
		public uint gold;
		/// <summary>Moonstones, the client's virtual money.</summary>
		public uint virtualMoney;
		public double mana;
		public uint manaAt;
		public Town capital;
		public readonly List<Town> towns = new List<Town>();
		/// <summary>The current mission of each path, zero-based: 0 is a path's first mission.</summary>
		public readonly byte[] missions = new byte[(int)EnumMissions.g_MISSION_PATH_MAX];
		/// <summary>The shared missions, one a shared path from g_MISSION_PATH_SHARED_1, in order, as the client takes them by place.</summary>
		public readonly List<SharedMission> sharedMissions = new List<SharedMission>();
		public readonly List<Hero> heroes = new List<Hero>();
		/// <summary>The id of the player's last army sent out.</summary>
		public int lastArmyId = -1;
		/// <summary>The spell the player casts (EnumSpellIds), on what, and until when.</summary>
		public byte spell = (byte)EnumSpellIds.g_SPELL_NONE;
		public uint spellTarget;
		public uint spellReadyAt;
		/// <summary>What the player has carried off in raids (gold, iron, lumber and stone), and the enemy soldiers its troops have felled, as the rankings count them.</summary>
		public uint loot;
		public uint kills;
		/// <summary>The player's inbox, oldest first.</summary>
		public readonly List<Report> reports = new List<Report>();
		/// <summary>Frames the game server sends unasked on the player's connection, each with the report it tells of.</summary>
		public readonly List<(Report report, byte[] frame)> pushes = new List<(Report, byte[])>();
	}

	/// <summary>One report of an inbox: the client's report header, and the keys of its details beyond the header's.</summary>
	public class Report
	{
		public string id;
		/// <summary>EnumReportTypes.</summary>
		public byte type;
		public uint time;
		public Player from;
		public Player to;
		public bool read;
		public bool archived;
		/// <summary>Until when what the report announces runs (an incoming army's arrival); 0 for none.</summary>
		public uint expires;
		public readonly Dictionary<string, object> details = new Dictionary<string, object>();
	}

	/// <summary>A shared mission at a spot of the map, as the client's mission status reads it.</summary>
	public class SharedMission
	{
		public byte path;
		public ushort x;
		public ushort y;
		/// <summary>EnumSharedMissons.</summary>
		public byte type;
		public byte level;
		/// <summary>The hero levels that complete it.</summary>
		public ushort difficulty;
		/// <summary>Hours it runs once accepted.</summary>
		public byte duration;
		/// <summary>EnumMissonsRewards, and how much.</summary>
		public byte rewardType;
		public ushort rewardAmount;
		/// <summary>Until when it runs; uint.MaxValue until it is accepted.</summary>
		public uint expiresAt = uint.MaxValue;
		public byte progress;
	}

	public class Coalition
	{
		public ushort id;
		public string name;
		/// <summary>As the client sets it: base64 of the text.</summary>
		public string description = string.Empty;
		/// <summary>The leader and the two deputies by player id; 0 for an empty place.</summary>
		public uint leader;
		public uint deputy1;
		public uint deputy2;
		public readonly List<Player> members = new List<Player>();
		/// <summary>The war state with other coalitions, by their ids.</summary>
		public readonly Dictionary<ushort, WarState> wars = new Dictionary<ushort, WarState>();

		/// <summary>The leader and the deputies may lead it (edit, invite, remove).</summary>
		public bool Leads(Player player)
		{
			return player.id != 0 && (player.id == leader || player.id == deputy1 || player.id == deputy2);
		}
	}

	public class WarState
	{
		/// <summary>EnumAllianceWarStates.</summary>
		public byte state;
		/// <summary>The tick the state changes next, as the client counts down to it.</summary>
		public uint changedAt;
	}

	public class Hero
	{
		public byte id;
		public byte classId;
		public byte level;
		public byte state = (byte)EnumHeroStateIds.g_HERO_STATE_NORMAL;
		public byte hitPoints;
		public byte hitPointsMax;
		public string name = string.Empty;
		public Town home;
		public ushort armyId = (ushort)EnumGlobalIds.g_PLAYER_ARMY_NONE;
		public ushort experience;
	}

	/// <summary>
	/// An army on the map, on its way from start to destination: heroes and soldiers, or trade caravans
	/// with their load (and soldiers coming home with their loot), or standing in another's town.
	/// </summary>
	public class Army
	{
		public ushort id;
		public Player owner;
		public Town home;
		/// <summary>What it was sent to do (ArmyMoveNewMessage's mode), and whether it is on its way home.</summary>
		public byte mode;
		public bool returning;
		/// <summary>Soldiers by class (EnumCharacterClassIds), and its heroes.</summary>
		public readonly uint[] soldiers = new uint[(int)EnumCharacterClassIds.g_TYPE_COUNT];
		public readonly List<Hero> heroes = new List<Hero>();
		public uint gold;
		public ushort startX;
		public ushort startY;
		public ushort destinationX;
		public ushort destinationY;
		/// <summary>Tiles an hour.</summary>
		public ushort speed;
		public uint departedAt;
		public uint arrivesAt;
		/// <summary>EnumArmyStateIds.</summary>
		public byte state;
		/// <summary>The caravans it takes.</summary>
		public byte units;
		public uint iron;
		public uint lumber;
		public uint stone;
		/// <summary>The market offer a trade caravan carries to its buyer; null for resources sent.</summary>
		public TradeOffer offer;

		/// <summary>Where it is at tick now, on the straight line from start to destination, to the tile.</summary>
		public ushort X(uint now)
		{
			return (ushort)Math.Round(startX + (destinationX - startX) * Travelled(now));
		}

		public ushort Y(uint now)
		{
			return (ushort)Math.Round(startY + (destinationY - startY) * Travelled(now));
		}

		double Travelled(uint now)
		{
			return arrivesAt <= departedAt ? 1 : Math.Clamp((now - (double)departedAt) / (arrivesAt - departedAt), 0, 1);
		}
	}

	/// <summary>Soldiers of one class in training, ready one after another every perSoldier seconds from startAt.</summary>
	public class Recruitment
	{
		public byte classId;
		public uint count;
		public uint perSoldier;
		public uint startAt;

		public uint ReadyAt(uint soldiers)
		{
			return startAt + perSoldier * soldiers;
		}
	}

	public class Building
	{
		public byte slot;
		public byte type;
		public byte level;
	}

	/// <summary>An order for one slot's building, one level up or down, ready at readyAt.</summary>
	public class Construction
	{
		public byte slot;
		public byte type;
		public byte targetLevel;
		public bool up;
		public uint duration;
		public uint readyAt;
	}

	/// <summary>One record of the client's TownBuildingsGetMessage.</summary>
	public struct BuildingRecord
	{
		public byte slot;
		public byte type;
		public byte level;
		public byte status;
		public uint timeToReady;
	}

	public class Town
	{
		public ushort x;
		public ushort y;
		public Player owner;
		public string name;
		public ushort tileType = (ushort)EnumMapTileTypestIds.g_TILE_TYPE_PLAINS;
		public byte state = (byte)EnumTownStateIds.g_TOWN_STATE_NORMAL;
		public uint timeOfChange;
		public byte defenceLimit = (byte)EnumTownSettingDefendLimitIds.g_TSETTING_DEFEND_ALWAYS;
		public byte reinforcements = (byte)EnumTownSettingReinforcementIds.g_TSETTING_REINFORCEMENTS_ALLOW_ALL;
		public readonly List<Building> buildings = new List<Building>();
		/// <summary>Soldiers by class (EnumCharacterClassIds), idle and injured, and those in training.</summary>
		public readonly uint[] soldiers = new uint[(int)EnumCharacterClassIds.g_TYPE_COUNT];
		public readonly uint[] injured = new uint[(int)EnumCharacterClassIds.g_TYPE_COUNT];
		public readonly List<Recruitment> recruitments = new List<Recruitment>();
		/// <summary>The building orders in turn: the first is under way, the others wait for it.</summary>
		public readonly List<Construction> constructions = new List<Construction>();
		/// <summary>The slots whose building was taken down to nothing, listed as free to the client.</summary>
		readonly HashSet<byte> emptied = new HashSet<byte>();
		/// <summary>Iron, lumber and stone as they stood at tick resourcesAt.</summary>
		public double iron;
		public double lumber;
		public double stone;
		public uint resourcesAt;
		/// <summary>The campaign levels claimed in the town, and their points.</summary>
		public byte campaignLevels;
		public uint campaignPoints;

		public int Level(EnumBuildingIds type)
		{
			int level = 0;
			foreach (Building building in buildings)
			{
				if (building.type == (byte)type && building.level > level)
				{
					level = building.level;
				}
			}
			return level;
		}

		/// <summary>
		/// What a resource makes an hour: every town's base, plus each producing building's share,
		/// which starts at g_RESOURCE_INCREASE_LEVEL_1 on level 1 and on each level adds that to
		/// g_RESOURCE_INCREASE_MULTIPLIER per cent of the level before (the figures the client shows).
		/// </summary>
		public int Production(EnumBuildingIds producer)
		{
			int total = (int)EnumGlobalIds.g_RESOURCE_PRODUCTON_BASE;
			foreach (Building building in buildings)
			{
				if (building.type == (byte)producer)
				{
					double share = 0;
					for (int level = 1; level <= building.level; level++)
					{
						share = Math.Round((int)EnumGlobalIds.g_RESOURCE_INCREASE_LEVEL_1
							+ (int)EnumGlobalIds.g_RESOURCE_INCREASE_MULTIPLIER / 100.0 * share, MidpointRounding.AwayFromZero);
					}
					total += (int)share;
				}
			}
			return total;
		}

		/// <summary>
		/// What a raid leaves of each of iron, lumber and stone: g_RESOURCE_STASH_BASE_CAPACITY for a stash of
		/// level 1, grown by g_RESOURCE_STASH_MULTIPLIER per cent on each further level, as the client shows it.
		/// </summary>
		public uint StashCapacity()
		{
			double capacity = 0;
			for (int level = 1; level <= Level(EnumBuildingIds.g_TOWN_BUILDING_STASH); level++)
			{
				capacity = level == 1 ? (int)EnumGlobalIds.g_RESOURCE_STASH_BASE_CAPACITY
					: Math.Round(capacity * (int)EnumGlobalIds.g_RESOURCE_STASH_MULTIPLIER / 100.0, MidpointRounding.AwayFromZero);
			}
			return (uint)capacity;
		}

		/// <summary>The room for each of iron, lumber and stone: the base, grown by the warehouse's levels.</summary>
		public uint StorageMax()
		{
			double capacity = (int)EnumGlobalIds.g_RESOURCE_WAREHOUSE_BASE_CAPACITY;
			for (int level = 1; level <= Level(EnumBuildingIds.g_TOWN_BUILDING_WAREHOUSE); level++)
			{
				capacity = Math.Round(capacity * (int)EnumGlobalIds.g_RESOURCE_WAREHOUSE_MULTIPLIER / 100.0, MidpointRounding.AwayFromZero);
			}
			return (uint)capacity;
		}

		/// <summary>
		/// The food the buildings take: each building's food column of SharedConstantsBuildingCosts
		/// (x100) for level 1, grown by its food growth column on each further level.
		/// </summary>
		public uint BuildingsFood()
		{
			ushort[,] costs = new SharedConstantsBuildingCosts().BuildingCosts;
			uint total = 0;
			foreach (Building building in buildings)
			{
				double food = costs[building.type, 6] / 100.0 * Math.Pow(costs[building.type, 3] / 100.0, building.level - 1);
				total += (uint)Math.Round(food, MidpointRounding.AwayFromZero);
			}
			return total;
		}

		/// <summary>The food left for more buildings and troops: what the farms give less what the buildings and troops take.</summary>
		public int FoodLeft()
		{
			return Production(EnumBuildingIds.g_TOWN_BUILDING_FOOD) - (int)BuildingsFood() - (int)TroopsFood();
		}

		/// <summary>
		/// The troops' food: a soldier's upkeep (SharedConstantsUnitAttributes column 10) for each soldier,
		/// idle, injured or in training, and a hero's (column 8) for each hero at home here (chosen: the
		/// client shows both as upkeep and says nothing of when it starts).
		/// </summary>
		public uint TroopsFood()
		{
			short[,] units = new SharedConstantsUnitAttributes().UnitAttributes;
			uint food = 0;
			for (int i = 0; i < soldiers.Length; i++)
			{
				food += (uint)units[i, 10] * (soldiers[i] + injured[i]);
			}
			foreach (Recruitment recruitment in recruitments)
			{
				food += (uint)units[recruitment.classId, 10] * recruitment.count;
			}
			foreach (Hero hero in owner.heroes)
			{
				food += hero.home == this ? (uint)units[hero.classId, 8] : 0;
			}
			return food;
		}

		public uint Amount(double stored, EnumBuildingIds producer, uint now)
		{
			double amount = stored + Production(producer) * (now - resourcesAt) / 3600.0;
			return (uint)Math.Min(Math.Floor(amount), StorageMax());
		}

		/// <summary>Counts the resources up to tick at, so that a change of production or a payment starts from there.</summary>
		public void SettleResources(uint at)
		{
			iron = Amount(iron, EnumBuildingIds.g_TOWN_BUILDING_IRON, at);
			lumber = Amount(lumber, EnumBuildingIds.g_TOWN_BUILDING_LUMBER, at);
			stone = Amount(stone, EnumBuildingIds.g_TOWN_BUILDING_STONE, at);
			resourcesAt = at;
		}

		public Building At(int slot)
		{
			return buildings.Find(building => building.slot == slot);
		}

		/// <summary>The level the slot's building will stand at when the orders for it are done.</summary>
		public int PlannedLevel(int slot)
		{
			Building building = At(slot);
			int level = building == null ? 0 : building.level;
			foreach (Construction order in constructions)
			{
				if (order.slot == slot)
				{
					level = order.targetLevel;
				}
			}
			return level;
		}

		/// <summary>Completes the orders whose time has come, each at its own tick; a building taken down to level 0 is gone.</summary>
		public void Settle(uint now)
		{
			foreach (Recruitment recruitment in recruitments.ToArray())
			{
				uint done = Math.Min(recruitment.count, (now - recruitment.startAt) / recruitment.perSoldier);
				soldiers[recruitment.classId] += done;
				recruitment.count -= done;
				recruitment.startAt += done * recruitment.perSoldier;
				if (recruitment.count == 0)
				{
					recruitments.Remove(recruitment);
				}
			}
			while (constructions.Count > 0 && constructions[0].readyAt <= now)
			{
				Construction done = constructions[0];
				SettleResources(done.readyAt);
				constructions.RemoveAt(0);
				Building building = At(done.slot);
				if (building == null)
				{
					building = new Building { slot = done.slot, type = done.type };
					buildings.Add(building);
				}
				building.level = done.targetLevel;
				if (building.level == 0)
				{
					buildings.Remove(building);
					emptied.Add(done.slot);
				}
			}
		}

		/// <summary>
		/// The buildings as the client reads them: each slot at its level, with the order under way on it
		/// (status 1 up, 2 down, and its ready tick; a new building at level 0), or, where orders wait
		/// for it, the ready tick of its last one, as the client expects a waiting slot to count down;
		/// then each waiting order at its target level (status 3 up, 4 down), and each slot emptied since, free
		/// (the client updates only the slots listed).
		/// </summary>
		public List<BuildingRecord> BuildingRecords()
		{
			List<BuildingRecord> records = new List<BuildingRecord>();
			Construction current = constructions.Count > 0 ? constructions[0] : null;
			List<byte> slots = buildings.ConvertAll(building => building.slot);
			slots.AddRange(constructions.ConvertAll(order => order.slot).FindAll(slot => At(slot) == null));
			foreach (byte slot in new HashSet<byte>(slots))
			{
				Building building = At(slot);
				Construction last = constructions.FindLast(order => order.slot == slot);
				bool busy = current != null && current.slot == slot;
				records.Add(new BuildingRecord { slot = slot, type = building != null ? building.type : last.type,
					level = building != null ? building.level : (byte)0, status = (byte)(busy ? (current.up ? EnumBuildingStateIds.g_TOWN_BUILDING_STATE_UPGRADING : EnumBuildingStateIds.g_TOWN_BUILDING_STATE_DOWNGRADING) : EnumBuildingStateIds.g_TOWN_BUILDING_STATE_IDLE),
					timeToReady = busy ? current.readyAt : last != null ? last.readyAt : 0 });
			}
			for (int i = 1; i < constructions.Count; i++)
			{
				Construction order = constructions[i];
				records.Add(new BuildingRecord { slot = order.slot, type = order.type, level = order.targetLevel,
					status = (byte)(order.up ? EnumBuildingStateIds.g_TOWN_BUILDING_STATE_QUEUE_UPGRADE : EnumBuildingStateIds.g_TOWN_BUILDING_STATE_QUEUE_DOWNGRADE), timeToReady = order.readyAt });
			}
			foreach (byte slot in emptied)
			{
				if (!slots.Contains(slot))
				{
					records.Add(new BuildingRecord { slot = slot, type = (byte)EnumBuildingIds.g_TOWN_BUILDING_FREE });
				}
			}
			return records;
		}
	}

	public class GameCookie
	{
		public Player player;
		public DateTime expires;
	}

	public class World
	{
		/// <summary>Minutes a login cookie may wait for the game server's register, and a game cookie lasts.</summary>
		public const int LoginCookieMinutes = 60;
		public const int GameCookieMinutes = 60;
		public const int RefreshCookieDays = 30;

		/// <summary>Gold and mana a new player starts with, and mana's growth an hour (chosen: no table gives them).</summary>
		public const uint StartGold = 1000;
		/// <summary>Moonstones a new player starts with, so that spending them can be tried (chosen: purchases answer unpaid here).</summary>
		public const uint StartMoonstones = 50;
		/// <summary>Whether a purchase's verification finds it paid: never, unless a test's own call sets it.</summary>
		public bool purchasesPaid;
		/// <summary>How many towns a new player gets (the first is the capital); the stand-in's --towns option.</summary>
		public int newPlayerTowns = 1;
		/// <summary>Building times are divided by it; the stand-in's --time-scale option.</summary>
		public uint timeScale = 1;
		public const int ManaDelta = (int)EnumGlobalIds.g_MANA_BASE_CAPACITY / 10;

		readonly DateTime started = DateTime.UtcNow;
		public readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
		/// <summary>The accounts of device accounts (the login ids of dlogin and dnewacc), and the device id each was first seen with.</summary>
		public readonly Dictionary<string, Account> devices = new Dictionary<string, Account>();
		public readonly Dictionary<string, string> deviceIds = new Dictionary<string, string>();
		public readonly Dictionary<string, LoginSession> sessions = new Dictionary<string, LoginSession>();
		public readonly Dictionary<string, GameCookie> gameCookies = new Dictionary<string, GameCookie>();
		public readonly Dictionary<uint, Player> players = new Dictionary<uint, Player>();
		public readonly Dictionary<int, Town> towns = new Dictionary<int, Town>();
		/// <summary>The NPCs that hold the camps on the map, by id from g_NPC_UID_START: the client names an even id's town a bandit village, an odd one's a witch hut.</summary>
		public readonly Dictionary<uint, Player> npcs = new Dictionary<uint, Player>();
		public readonly Dictionary<ushort, Coalition> coalitions = new Dictionary<ushort, Coalition>();
		public readonly List<Army> armies = new List<Army>();
		public readonly List<TradeOffer> offers = new List<TradeOffer>();
		/// <summary>Game server connections that registered a player.</summary>
		public int online;

		/// <summary>The game's time: seconds since the stand-in started (the client shows it as the world's age).</summary>
		public uint Ticks()
		{
			return (uint)(DateTime.UtcNow - started).TotalSeconds;
		}

		/// <summary>Cookies and session ids: 32 hex digits, which the client may put in JSON unescaped.</summary>
		public static string NewToken()
		{
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		}

		public LoginSession OpenSession(Account account)
		{
			LoginSession session = new LoginSession();
			session.id = NewToken();
			session.account = account;
			session.refreshCookie = NewToken();
			session.refreshExpires = DateTime.UtcNow.AddDays(RefreshCookieDays);
			RenewCookie(session);
			sessions[session.id] = session;
			return session;
		}

		public void RenewCookie(LoginSession session)
		{
			session.cookie = NewToken();
			session.cookieExpires = DateTime.UtcNow.AddMinutes(LoginCookieMinutes);
		}

		public string NewGameCookie(Player player)
		{
			GameCookie cookie = new GameCookie();
			cookie.player = player;
			cookie.expires = DateTime.UtcNow.AddMinutes(GameCookieMinutes);
			string token = NewToken();
			gameCookies[token] = cookie;
			return token;
		}

		/// <summary>The player a game cookie was issued to, or null for an unknown or expired one.</summary>
		public Player PlayerByCookie(string token)
		{
			GameCookie cookie;
			if (token == null || !gameCookies.TryGetValue(token, out cookie))
			{
				return null;
			}
			if (cookie.expires < DateTime.UtcNow)
			{
				gameCookies.Remove(token);
				return null;
			}
			return cookie.player;
		}

		public Player PlayerByName(string name)
		{
			foreach (Player player in players.Values)
			{
				if (string.Equals(player.name, name, StringComparison.OrdinalIgnoreCase))
				{
					return player;
				}
			}
			return null;
		}

		public Town TownAt(int x, int y)
		{
			Town town;
			towns.TryGetValue(x * (int)EnumGlobalIds.g_WORLD_MAP_MAX_Y + y, out town);
			return town;
		}

		/// <summary>
		/// Makes the account's player with its capital. Player ids follow the NPC range. The capital
		/// takes the next free tile of a grid around the map's middle, two tiles apart. What the
		/// client's tables give a new town, as chosen here: the wizard tower, level 1, in its fixed
		/// slot (g_SLOT_WIZARD_TOWER), and no other building: the builders house in slot 2 is the
		/// first the player builds, as the town view lets only slots 0 and 2 be used until it stands.
		/// Iron, lumber and stone start full at the base storage (no warehouse), and grow by the base
		/// production; the player starts with StartGold gold, StartMoonstones moonstones, and full
		/// mana (g_MANA_BASE_CAPACITY for a level 1 tower). Further towns (newPlayerTowns) are made the
		/// same way, next on the grid, named after the player and their number, each a campaign town with its forge.
		/// </summary>
		public Player NewPlayer(Account account, string name)
		{
			Player player = new Player();
			player.id = (uint)EnumGlobalIds.g_NPC_UID_LAST + 1 + (uint)players.Count;
			player.account = account;
			player.name = name;
			player.gold = StartGold;
			player.virtualMoney = StartMoonstones;
			player.mod = DefaultLook();
			for (int i = 0; i < newPlayerTowns; i++)
			{
				player.towns.Add(NewTown(player, i == 0 ? name : name + " " + (i + 1)));
				if (i > 0)
				{
					player.towns[i].buildings.Add(new Building { slot = GameService.ForgeSlot, type = (byte)EnumBuildingIds.g_TOWN_BUILDING_CAMPAIGN_FORGE, level = GameService.ForgeLevel });
				}
			}
			player.capital = player.towns[0];
			PlaceCamps(player.capital);
			for (int i = 0; i < SharedMissionsOfPlayer; i++)
			{
				player.sharedMissions.Add(NewSharedMission(player, (byte)((int)EnumMissions.g_MISSION_PATH_SHARED_1 + i), i));
			}
			player.mana = ManaMax(player);
			player.manaAt = Ticks();
			players[player.id] = player;
			account.playerId = player.id;
			return player;
		}

		Town NewTown(Player player, string name)
		{
			Town town = new Town();
			int middleX = (int)EnumGlobalIds.g_WORLD_MAP_MAX_X / 2;
			int middleY = (int)EnumGlobalIds.g_WORLD_MAP_MAX_Y / 2;
			for (int slot = 0; ; slot++)
			{
				town.x = (ushort)(middleX - 100 + 2 * (slot % 100));
				town.y = (ushort)(middleY - 100 + 2 * (slot / 100));
				if (TownAt(town.x, town.y) == null)
				{
					break;
				}
			}
			town.owner = player;
			town.name = name;
			Building tower = new Building();
			tower.slot = (byte)EnumFixedBuildingSlots.g_SLOT_WIZARD_TOWER;
			tower.type = (byte)EnumBuildingIds.g_TOWN_BUILDING_TOWER;
			tower.level = 1;
			town.buildings.Add(tower);
			town.resourcesAt = Ticks();
			town.iron = town.lumber = town.stone = town.StorageMax();
			towns[town.x * (int)EnumGlobalIds.g_WORLD_MAP_MAX_Y + town.y] = town;
			return town;
		}

		/// <summary>
		/// Chosen, as nothing in the client places them: next to each new capital a bandit village and a
		/// witch hut, on the free tiles above it and above right (the capitals' grid leaves odd rows free),
		/// each held by ten soldiers of the first class and no building.
		/// </summary>
		void PlaceCamps(Town capital)
		{
			for (int i = 0; i < 2; i++)
			{
				Player npc = new Player { id = (uint)EnumGlobalIds.g_NPC_UID_START + (uint)npcs.Count, name = string.Empty };
				Town camp = new Town { x = (ushort)(capital.x + i), y = (ushort)(capital.y + 1), owner = npc, name = string.Empty, resourcesAt = Ticks() };
				camp.soldiers[(int)EnumCharacterClassIds.g_TYPE_CANON_OPERATOR] = 10;
				npc.towns.Add(camp);
				npc.capital = camp;
				npcs[npc.id] = npc;
				towns[camp.x * (int)EnumGlobalIds.g_WORLD_MAP_MAX_Y + camp.y] = camp;
			}
		}

		/// <summary>How many shared missions a player has at a time (chosen).</summary>
		public const int SharedMissionsOfPlayer = 2;

		/// <summary>
		/// A new shared mission of the path, the next of the client's mission types in turn; chosen, as
		/// nothing in the client sets them: on the free row below the capital, as many hero levels to
		/// complete as its level, eight hours once accepted, and its level times 100 gold, lumber, iron
		/// or stone by turns.
		/// </summary>
		public SharedMission NewSharedMission(Player player, byte path, int turn)
		{
			int type = 1 + turn % ((int)EnumSharedMissons.g_SHARED_MISSION_TYPE_MAX - 1);
			byte level = (byte)(1 + turn % 3);
			EnumMissonsRewards[] rewards = { EnumMissonsRewards.g_MISSION_REWARD_GOLD, EnumMissonsRewards.g_MISSION_REWARD_LUMBER,
				EnumMissonsRewards.g_MISSION_REWARD_IRON, EnumMissonsRewards.g_MISSION_REWARD_STONE };
			return new SharedMission { path = path, x = (ushort)(player.capital.x + path - (int)EnumMissions.g_MISSION_PATH_SHARED_1),
				y = (ushort)(player.capital.y - 1), type = (byte)type, level = level, difficulty = level, duration = 8,
				rewardType = (byte)rewards[turn % rewards.Length], rewardAmount = (ushort)(100 * level) };
		}

		/// <summary>
		/// A new player's warcaster, in the character data the client's CharacterModDialogScript reads and
		/// saves (single-quoted JSON, a value for every feature): chosen, as nothing gives a new look,
		/// every feature at 0, which is the male figure with each first choice.
		/// </summary>
		static string DefaultLook()
		{
			List<string> features = new List<string>();
			for (int feature = 0; feature < (int)CharacterModDialogScript.ModdableFeatures.ModLast; feature++)
			{
				features.Add("'" + feature + "':0");
			}
			return "{" + string.Join(",", features) + "}";
		}

		/// <summary>Files a new report in a player's inbox, made now (at 1 at the earliest: the client asks for the reports after its last one's time, 0 at first).</summary>
		public Report NewReport(Player inbox, EnumReportTypes type, Player from, Player to)
		{
			Report report = new Report { id = NewToken(), type = (byte)type, time = Math.Max(1, Ticks()), from = from, to = to };
			inbox.reports.Add(report);
			return report;
		}

		/// <summary>A player's population: the food its towns' buildings take, as the client counts a town's.</summary>
		public static uint Population(Player player)
		{
			uint population = 0;
			foreach (Town town in player.towns)
			{
				population += town.BuildingsFood();
			}
			return population;
		}

		/// <summary>Mana's room: g_MANA_BASE_CAPACITY for a level 1 wizard tower in the capital, and g_MANA_MULTIPLIER_PER_TOWER_LEVEL per cent of that for each further level.</summary>
		public uint ManaMax(Player player)
		{
			int level = player.capital.Level(EnumBuildingIds.g_TOWN_BUILDING_TOWER);
			double max = (int)EnumGlobalIds.g_MANA_BASE_CAPACITY * Math.Pow((int)EnumGlobalIds.g_MANA_MULTIPLIER_PER_TOWER_LEVEL / 100.0, Math.Max(level - 1, 0));
			return (uint)Math.Round(max, MidpointRounding.AwayFromZero);
		}

		public uint Mana(Player player)
		{
			return (uint)Math.Min(Math.Floor(player.mana + ManaDelta * (Ticks() - player.manaAt) / 3600.0), ManaMax(player));
		}
	}
}
