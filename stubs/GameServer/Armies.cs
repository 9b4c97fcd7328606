// Stand-in for the game's game server (not rebuilt): armies on the map. A town's armies and one army,
// answered from the state as the client's ArmyTownListGetMessage and ArmyInfoGetMessage read them;
// heroes and soldiers sent to move, reinforce, attack or raid, and trade caravans sent with resources to
// a town; what each brings on arrival, and the reports of it to both players.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using GameEngineLib;
using UnityEngine;

namespace StandIn
{
	public partial class GameService
	{
		const int ArmyIdMax = (int)EnumGlobalIds.g_PLAYER_ARMY_NONE;
		const ushort NoArmy = (ushort)EnumGlobalIds.g_PLAYER_ARMY_NONE;
		const int HeroSlots = GameEngine.HERO_CARRIER_MAX;

		/// <summary>
		/// The shortest leg, chosen: the client acts on an arrival two seconds after it and drops an army
		/// whose next leg would already be over, so a leg the time scale makes shorter still takes this.
		/// </summary>
		const uint LegSecondsMin = 5;

		/// <summary>
		/// One army as the client's army record reads it (124 bytes): its heroes by id for their owner,
		/// by class for anyone else (as the client reads them), and its powers as Power reckons them.
		/// </summary>
		static void ArmyRecord(ReplyWriter reply, Army army, uint now, Player viewer)
		{
			reply.U32(army.arrivesAt);
			Array.ForEach(army.soldiers, count => reply.U32(count));
			reply.Pad(army.soldiers.Length * 4)
				.U16(army.X(now)).U16(army.Y(now)).U16(army.startX).U16(army.startY).U16(army.destinationX).U16(army.destinationY)
				.U16(army.speed).U16(army.id);
			for (int i = 0; i < HeroSlots; i++)
			{
				Hero hero = i < army.heroes.Count ? army.heroes[i] : null;
				reply.U8(viewer == army.owner ? hero?.id ?? GameEngine.HERO_CARRIER_EMPTY : hero?.classId ?? 0);
			}
			reply.U8(0).U8(army.units).U8(army.state)
				.U32(Power(army.soldiers, army.heroes, 2)).U32(Power(army.soldiers, army.heroes, 1))
				.U32(army.gold).U32(army.iron).U32(army.lumber).U32(army.stone).U32(army.owner.id)
				.U16(army.home.x).U16(army.home.y);
		}

		/// <summary>ArmyTownListGetMessage: the armies whose home is the town, and those of others standing there.</summary>
		byte[] TownArmies(Player player, ushort x, ushort y, Town town)
		{
			List<Army> armies = world.armies.FindAll(army => army.home == town || army.state == (byte)EnumArmyStateIds.g_ARMY_STATE_IDLE
				&& army.destinationX == x && army.destinationY == y);
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_TOWN_ARMY_LIST_GET_RESP, town == null ? NoTown : (ushort)0)
				.U16(x).U16(y).U16(armies.Count);
			armies.ForEach(army => ArmyRecord(reply, army, world.Ticks(), player));
			return reply.ToArray();
		}

		/// <summary>ArmyInfoGetMessage: one army by its owner and id, whoever asks (the receiver of a caravan asks for it); always the whole record.</summary>
		byte[] ArmyInfo(Player player, uint ownerId, ushort armyId)
		{
			Army army = world.armies.Find(each => each.owner.id == ownerId && each.id == armyId);
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_ARMY_INFO_GET_RESP, army == null ? (ushort)EnumErrorIds.g_ERROR_ARMY_INVALID_ARMY_ID : (ushort)0)
				.U16(armyId).U32(ownerId);
			if (army == null)
			{
				return reply.Pad(124).ToArray();
			}
			ArmyRecord(reply, army, world.Ticks(), player);
			return reply.ToArray();
		}

		/// <summary>
		/// A side's strength in battle, chosen as the plainest sum the client's tables allow: each soldier's
		/// column (1 attack, 2 defence) of SharedConstantsUnitAttributes, and each hero's CommonUtils.GetHeroPower
		/// of its hit points and that column, as the client shows a hero's powers.
		/// </summary>
		static uint Power(uint[] soldiers, IEnumerable<Hero> heroes, int column)
		{
			long power = 0;
			for (int classId = 0; classId < soldiers.Length; classId++)
			{
				power += soldiers[classId] * Units[classId, column];
			}
			return (uint)(power + heroes.Sum(hero => CommonUtils.GetHeroPower(hero.hitPoints, Units[hero.classId, column])));
		}

		/// <summary>A new army of the player's, from its town to a tile, with the first id it has free after its last army's
		/// (the client tells armies apart by id, so a new one does not take the id of one just gone).</summary>
		Army NewArmy(Player player, Town town, ushort toX, ushort toY, uint now)
		{
			Army army = new Army { owner = player, home = town, startX = town.x, startY = town.y, destinationX = toX, destinationY = toY, departedAt = now };
			army.id = (ushort)Enumerable.Range(player.lastArmyId + 1, ArmyIdMax).Select(id => id % ArmyIdMax)
				.First(id => !world.armies.Exists(each => each.owner == player && each.id == id));
			player.lastArmyId = army.id;
			return army;
		}

		/// <summary>A report that an army is on its way (the keys the client's incoming attack, caravan and reinforcement reports read), pushed to its receiver.</summary>
		void AnnounceArmy(Army army, Player receiver, EnumReportTypes type)
		{
			Report report = world.NewReport(receiver, type, army.owner, receiver);
			report.expires = army.arrivesAt;
			report.details["aid"] = army.id;
			report.details["x"] = army.destinationX;
			report.details["y"] = army.destinationY;
			report.details["sx"] = army.startX;
			report.details["sy"] = army.startY;
			report.details["tname"] = army.home.name;
			report.details["stim"] = army.arrivesAt;
			Push(receiver, report);
		}

		/// <summary>
		/// ArmyMoveNewMessage: heroes (up to five a class, by id) and soldiers of the player's town sent to a
		/// tile: mode 1 moves them (into the garrison of one's own town, or to stand in another's as its
		/// reinforcement), 2 attacks and 3 raids a town, 50-53 take heroes on the shared mission of that path
		/// while it runs. They go at the speed of their slowest class (column 5). A town's owner hears of an
		/// attack, a raid or a reinforcement on its way at once.
		/// </summary>
		byte[] MoveArmy(Player player, byte[] body)
		{
			ushort x = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4));
			ushort y = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(6));
			ushort toX = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(8));
			ushort toY = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(10));
			byte mode = body[14];
			uint[] soldiers = new uint[(int)EnumCharacterClassIds.g_TYPE_COUNT];
			List<byte> heroIds = new List<byte>();
			for (int classId = 0; classId < soldiers.Length; classId++)
			{
				int at = 20 + 12 * classId;
				heroIds.AddRange(body.Skip(at).Take(HeroSlots).Where(id => id != GameEngine.HERO_CARRIER_EMPTY));
				soldiers[classId] = BinaryPrimitives.ReadUInt32BigEndian(body.AsSpan(at + 8));
			}
			Town town = world.TownAt(x, y);
			Town target = world.TownAt(toX, toY);
			List<Hero> heroes = heroIds.Select(id => player.heroes.Find(hero => hero.id == id)).ToList();
			uint now = world.Ticks();
			town?.Settle(now);
			bool onMission = mode >= (byte)EnumArmyStateIds.g_ARMY_STATE_MISSION_1 && mode <= (byte)EnumArmyStateIds.g_ARMY_STATE_MISSION_4;
			SharedMission mission = onMission ? MissionOf(player, mode) : null;
			ushort error = 0;
			if (town == null)
			{
				error = NoTown;
			}
			else if (town.owner != player)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_PLAYER_NOT_OWNER;
			}
			else if (!onMission && mode != (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING && mode != (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING_ATTACK
				&& mode != (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING_RAID)
			{
				error = (ushort)EnumErrorIds.g_ERROR_ARMY_MOVE_UNKNOWN_MODE;
			}
			else if (onMission && (mission == null || mission.expiresAt == uint.MaxValue || mission.expiresAt <= now || mission.progress >= 100
				|| mission.x != toX || mission.y != toY))
			{
				error = (ushort)EnumErrorIds.g_ERROR_ARMY_INVALID_MISSION;
			}
			else if (onMission && heroes.Count == 0)
			{
				error = (ushort)EnumErrorIds.g_ERROR_ARMY_MISSON_NO_HERO;
			}
			else if (!onMission && target == null)
			{
				error = (ushort)EnumErrorIds.g_ERROR_ARMY_CANNOT_MOVE_TO_EMPTY;
			}
			else if (!onMission && mode != (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING && target.owner == player)
			{
				error = (ushort)EnumErrorIds.g_ERROR_ARMY_CANNOT_ATTACK_OWN;
			}
			else if (heroes.Exists(hero => hero == null || hero.home != town || hero.armyId != NoArmy || hero.state != (byte)EnumHeroStateIds.g_HERO_STATE_NORMAL))
			{
				error = (ushort)EnumErrorIds.g_ERROR_ARMY_INVALID_HERO_ID;
			}
			else if (soldiers.Select((count, classId) => count > town.soldiers[classId]).Any(tooMany => tooMany))
			{
				error = (ushort)EnumErrorIds.g_ERROR_ARMY_MOVE_OUT_OF_SOLDIERS;
			}
			else if (heroes.Count == 0 && soldiers.All(count => count == 0))
			{
				error = (ushort)EnumErrorIds.g_ERROR_ARMY_MOVE_NO_UNITS;
			}
			Army army = error == 0 ? NewArmy(player, town, toX, toY, now) : null;
			if (army != null)
			{
				army.speed = (ushort)Enumerable.Range(0, soldiers.Length).Where(classId => soldiers[classId] > 0)
					.Concat(heroes.Select(hero => (int)hero.classId)).Min(classId => Units[classId, 5]);
				army.arrivesAt = now + TravelTime(army);
				error = onMission && army.arrivesAt > mission.expiresAt ? (ushort)EnumErrorIds.g_ERROR_ARMY_MISSION_ARRIVAL_TOO_LATE : (ushort)0;
			}
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_ARMY_MOVE_NEW_RESP, error);
			if (error != 0)
			{
				return reply.Pad(17).ToArray();
			}
			army.mode = mode;
			army.state = mode;
			for (int classId = 0; classId < soldiers.Length; classId++)
			{
				army.soldiers[classId] = soldiers[classId];
				town.soldiers[classId] -= soldiers[classId];
			}
			heroes.ForEach(hero => hero.armyId = army.id);
			army.heroes.AddRange(heroes);
			world.armies.Add(army);
			if (mode == (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING_ATTACK || mode == (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING_RAID)
			{
				AnnounceArmy(army, target.owner, mode == (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING_ATTACK
					? EnumReportTypes.g_REPORT_INCOMING_ATTACK : EnumReportTypes.g_REPORT_INCOMING_RAID);
			}
			else if (!onMission && target.owner != player)
			{
				AnnounceArmy(army, target.owner, EnumReportTypes.g_REPORT_INCOMING_REINFORCEMENTS);
			}
			return reply.U16(x).U16(y).U16(toX).U16(toY).U16(army.speed).U32(army.arrivesAt).U16(army.id).U8(mode).ToArray();
		}

		/// <summary>
		/// TradeCaravanSendMessage: resources sent from the player's town to a town, in as many caravans as
		/// their sum needs of those the town's market place has free, at g_TRADE_CARAVAN_SPEED. The receiver hears of it at once (an
		/// incoming trade caravan report, until its arrival).
		/// </summary>
		byte[] SendCaravan(Player player, byte[] body)
		{
			ushort x = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4));
			ushort y = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(6));
			ushort toX = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(8));
			ushort toY = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(10));
			uint iron = BinaryPrimitives.ReadUInt32BigEndian(body.AsSpan(12));
			uint lumber = BinaryPrimitives.ReadUInt32BigEndian(body.AsSpan(16));
			uint stone = BinaryPrimitives.ReadUInt32BigEndian(body.AsSpan(20));
			Town town = world.TownAt(x, y);
			Town target = world.TownAt(toX, toY);
			uint now = world.Ticks();
			long total = (long)iron + lumber + stone;
			long caravans = Caravans(total);
			ushort error = 0;
			town?.SettleResources(now);
			if (town == null || target == null)
			{
				error = NoTown;
			}
			else if (town.owner != player)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_PLAYER_NOT_OWNER;
			}
			else if (total == 0)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_TRADE_NOTHING_TO_TRADE;
			}
			else if (iron > town.iron || lumber > town.lumber || stone > town.stone)
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_NO_RESOURCES;
			}
			else if (caravans > FreeCaravans(town))
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_TRADE_NOT_ENOUGH_CARAVANS;
			}
			else
			{
				town.iron -= iron;
				town.lumber -= lumber;
				town.stone -= stone;
				Army caravan = NewArmy(player, town, toX, toY, now);
				caravan.speed = (ushort)EnumGlobalIds.g_TRADE_CARAVAN_SPEED;
				caravan.state = (byte)EnumArmyStateIds.g_ARMY_STATE_TRADE_DELIVERY;
				caravan.units = (byte)caravans;
				caravan.iron = iron;
				caravan.lumber = lumber;
				caravan.stone = stone;
				caravan.arrivesAt = now + TravelTime(caravan);
				world.armies.Add(caravan);
				AnnounceArmy(caravan, target.owner, EnumReportTypes.g_REPORT_INCOMING_TRADE_CARAVAN);
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_TRADE_CARAVAN_SEND_RESP, error).ToArray();
		}

		/// <summary>The client's travel time (CommonUtils.TravelTime) from start to destination, divided by the time scale, LegSecondsMin at least.</summary>
		uint TravelTime(Army army)
		{
			float seconds = CommonUtils.TravelTime(army.speed, new Vector2(army.startX, army.startY), new Vector2(army.destinationX, army.destinationY));
			return Math.Max(LegSecondsMin, (uint)Math.Round(seconds) / world.timeScale);
		}

		/// <summary>Sends the army back home the way it came, from its arrival.</summary>
		void TurnHome(Army army, byte state)
		{
			army.state = state;
			army.returning = true;
			(army.startX, army.startY, army.destinationX, army.destinationY) = (army.destinationX, army.destinationY, army.startX, army.startY);
			army.departedAt = army.arrivesAt;
			army.arrivesAt = army.departedAt + TravelTime(army);
		}

		/// <summary>An army's heroes and soldiers join a town of their owner's; its load goes into the town's stores.</summary>
		void Disband(Army army, Town town)
		{
			town.SettleResources(army.arrivesAt);
			town.iron = Math.Min(town.iron + army.iron, town.StorageMax());
			town.lumber = Math.Min(town.lumber + army.lumber, town.StorageMax());
			town.stone = Math.Min(town.stone + army.stone, town.StorageMax());
			army.owner.gold += army.gold;
			for (int classId = 0; classId < army.soldiers.Length; classId++)
			{
				town.soldiers[classId] += army.soldiers[classId];
			}
			foreach (Hero hero in army.heroes)
			{
				hero.armyId = NoArmy;
				hero.home = town;
			}
			world.armies.Remove(army);
		}

		/// <summary>
		/// Carries out what the armies' arrivals bring until now: a caravan hands over its load (up to the
		/// town's storage), with a trade report to both players, and turns home; an attack or a raid is
		/// fought (Battle) and the survivors turn home; troops moved to one's own town join its garrison,
		/// to another's they stay as its reinforcement, and their owner hears they arrived; whatever comes
		/// home joins its town's garrison and stores.
		/// </summary>
		void SettleArmies(uint now)
		{
			foreach (Army army in world.armies.Where(army => army.arrivesAt <= now && army.state != (byte)EnumArmyStateIds.g_ARMY_STATE_IDLE)
				.OrderBy(army => army.arrivesAt).ToList())
			{
				Town target = world.TownAt(army.destinationX, army.destinationY);
				if (army.mode >= (byte)EnumArmyStateIds.g_ARMY_STATE_MISSION_1 && !army.returning)
				{
					OnMission(army);
				}
				else if (army.returning || target == null)
				{
					Disband(army, army.home);
				}
				else if (army.state == (byte)EnumArmyStateIds.g_ARMY_STATE_TRADE_DELIVERY)
				{
					Deliver(army, target);
					army.iron = army.lumber = army.stone = 0;
					TurnHome(army, (byte)EnumArmyStateIds.g_ARMY_STATE_TRADE_RETURN);
				}
				else if (army.mode != (byte)EnumArmyStateIds.g_ARMY_STATE_MOVING)
				{
					Battle(army, target);
				}
				else if (target.owner == army.owner)
				{
					Disband(army, target);
				}
				else
				{
					army.state = (byte)EnumArmyStateIds.g_ARMY_STATE_IDLE;
					Report arrived = world.NewReport(army.owner, EnumReportTypes.g_REPORT_REINFORCEMENTS_ARRIVED, army.owner, target.owner);
					arrived.details["aid"] = army.id;
					arrived.details["x"] = target.x;
					arrived.details["y"] = target.y;
					arrived.details["sx"] = army.startX;
					arrived.details["sy"] = army.startY;
					arrived.details["tname"] = target.name;
					arrived.details["stim"] = army.arrivesAt;
					Push(army.owner, arrived);
				}
			}
		}

		/// <summary>A caravan's load into the town (up to its storage), and a trade report to both players: the offer bought, or the resources sent.</summary>
		void Deliver(Army caravan, Town target)
		{
			target.SettleResources(caravan.arrivesAt);
			target.iron = Math.Min(target.iron + caravan.iron, target.StorageMax());
			target.lumber = Math.Min(target.lumber + caravan.lumber, target.StorageMax());
			target.stone = Math.Min(target.stone + caravan.stone, target.StorageMax());
			foreach (Player inbox in new[] { caravan.owner, target.owner }.Distinct())
			{
				Report trade = world.NewReport(inbox, EnumReportTypes.g_REPORT_TRADE, caravan.owner, target.owner);
				trade.details["tname"] = target.name;
				trade.details["x"] = target.x;
				trade.details["y"] = target.y;
				trade.details["ti"] = caravan.offer?.type ?? (int)EnumTradeItems.g_TRADE_ITEM_SEND_RESOURCES;
				trade.details["tc"] = caravan.offer?.count ?? 0;
				trade.details["tp"] = caravan.offer?.price ?? 0;
				trade.details["ri"] = caravan.iron;
				trade.details["rl"] = caravan.lumber;
				trade.details["rs"] = caravan.stone;
				Push(inbox, trade);
			}
		}
	}
}
