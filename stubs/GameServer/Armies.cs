// Stand-in for the game's game server (not rebuilt): armies on the map. A town's armies and one army,
// answered from the state as the client's ArmyTownListGetMessage and ArmyInfoGetMessage read them;
// trade caravans sent with resources to a town, which deliver them on arrival and come home.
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

		/// <summary>One army as the client's army record reads it (124 bytes).</summary>
		static void ArmyRecord(ReplyWriter reply, Army army, uint now)
		{
			reply.U32(army.arrivesAt).Pad(8 * 4).Pad(8 * 4)
				.U16(army.X(now)).U16(army.Y(now)).U16(army.startX).U16(army.startY).U16(army.destinationX).U16(army.destinationY)
				.U16(army.speed).U16(army.id);
			for (int i = 0; i < 5; i++)
			{
				reply.U8(GameEngine.HERO_CARRIER_EMPTY);
			}
			reply.U8(0).U8(army.units).U8(army.state)
				.U32(0).U32(0).U32(0).U32(army.iron).U32(army.lumber).U32(army.stone).U32(army.owner.id)
				.U16(army.home.x).U16(army.home.y);
		}

		/// <summary>ArmyTownListGetMessage: the armies whose home is the town.</summary>
		byte[] TownArmies(ushort x, ushort y, Town town)
		{
			List<Army> armies = world.armies.FindAll(army => army.home == town);
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_TOWN_ARMY_LIST_GET_RESP, town == null ? NoTown : (ushort)0)
				.U16(x).U16(y).U16(armies.Count);
			armies.ForEach(army => ArmyRecord(reply, army, world.Ticks()));
			return reply.ToArray();
		}

		/// <summary>ArmyInfoGetMessage: one army by its owner and id, whoever asks (the receiver of a caravan asks for it); always the whole record.</summary>
		byte[] ArmyInfo(uint ownerId, ushort armyId)
		{
			Army army = world.armies.Find(each => each.owner.id == ownerId && each.id == armyId);
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_ARMY_INFO_GET_RESP, army == null ? (ushort)EnumErrorIds.g_ERROR_ARMY_INVALID_ARMY_ID : (ushort)0)
				.U16(armyId).U32(ownerId);
			if (army == null)
			{
				return reply.Pad(124).ToArray();
			}
			ArmyRecord(reply, army, world.Ticks());
			return reply.ToArray();
		}

		/// <summary>
		/// TradeCaravanSendMessage: resources sent from the player's town to a town, in as many caravans as
		/// their sum needs (g_TRADE_CARAVAN_CARRY_MAX each) of those the town's market place has free (one a
		/// level, as the client counts them), at g_TRADE_CARAVAN_SPEED. The receiver hears of it at once (an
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
			long caravans = (total + (int)EnumGlobalIds.g_TRADE_CARAVAN_CARRY_MAX - 1) / (int)EnumGlobalIds.g_TRADE_CARAVAN_CARRY_MAX;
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
			else if (caravans > town.Level(EnumBuildingIds.g_TOWN_BUILDING_MARKET_PLACE) - world.armies.Where(army => army.home == town).Sum(army => army.units))
			{
				error = (ushort)EnumErrorIds.g_ERROR_TOWN_TRADE_NOT_ENOUGH_CARAVANS;
			}
			else
			{
				town.iron -= iron;
				town.lumber -= lumber;
				town.stone -= stone;
				Army caravan = new Army { owner = player, home = town, startX = x, startY = y, destinationX = toX, destinationY = toY,
					speed = (ushort)EnumGlobalIds.g_TRADE_CARAVAN_SPEED, state = (byte)EnumArmyStateIds.g_ARMY_STATE_TRADE_DELIVERY,
					units = (byte)caravans, iron = iron, lumber = lumber, stone = stone, departedAt = now };
				caravan.id = (ushort)Enumerable.Range(0, ArmyIdMax).First(id => !world.armies.Exists(army => army.owner == player && army.id == id));
				caravan.arrivesAt = now + TravelTime(caravan);
				world.armies.Add(caravan);
				Report incoming = world.NewReport(target.owner, EnumReportTypes.g_REPORT_INCOMING_TRADE_CARAVAN, player, target.owner);
				incoming.expires = caravan.arrivesAt;
				incoming.details["aid"] = caravan.id;
				incoming.details["x"] = toX;
				incoming.details["y"] = toY;
				incoming.details["sx"] = x;
				incoming.details["sy"] = y;
				incoming.details["tname"] = town.name;
				incoming.details["stim"] = caravan.arrivesAt;
				Push(target.owner, incoming);
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_TRADE_CARAVAN_SEND_RESP, error).ToArray();
		}

		/// <summary>The client's travel time (CommonUtils.TravelTime) from start to destination, divided by the time scale.</summary>
		uint TravelTime(Army army)
		{
			float seconds = CommonUtils.TravelTime(army.speed, new Vector2(army.startX, army.startY), new Vector2(army.destinationX, army.destinationY));
			return Math.Max(1, (uint)Math.Round(seconds) / world.timeScale);
		}

		/// <summary>
		/// Carries out what the armies' arrivals bring until now: a caravan at its destination hands over its
		/// load (up to the town's storage), a trade report goes to both players, and it turns home the way it
		/// came; at home it is gone.
		/// </summary>
		void SettleArmies(uint now)
		{
			foreach (Army army in world.armies.Where(army => army.arrivesAt <= now).ToList())
			{
				if (army.state != (byte)EnumArmyStateIds.g_ARMY_STATE_TRADE_DELIVERY)
				{
					world.armies.Remove(army);
					continue;
				}
				Town target = world.TownAt(army.destinationX, army.destinationY);
				if (target != null)
				{
					target.SettleResources(army.arrivesAt);
					target.iron = Math.Min(target.iron + army.iron, target.StorageMax());
					target.lumber = Math.Min(target.lumber + army.lumber, target.StorageMax());
					target.stone = Math.Min(target.stone + army.stone, target.StorageMax());
					foreach (Player inbox in new[] { army.owner, target.owner }.Distinct())
					{
						Report trade = world.NewReport(inbox, EnumReportTypes.g_REPORT_TRADE, army.owner, target.owner);
						trade.details["tname"] = target.name;
						trade.details["x"] = target.x;
						trade.details["y"] = target.y;
						trade.details["ti"] = (int)EnumTradeItems.g_TRADE_ITEM_SEND_RESOURCES;
						trade.details["ri"] = army.iron;
						trade.details["rl"] = army.lumber;
						trade.details["rs"] = army.stone;
						Push(inbox, trade);
					}
				}
				army.state = (byte)EnumArmyStateIds.g_ARMY_STATE_TRADE_RETURN;
				army.iron = army.lumber = army.stone = 0;
				(army.startX, army.startY, army.destinationX, army.destinationY) = (army.destinationX, army.destinationY, army.startX, army.startY);
				army.departedAt = army.arrivesAt;
				army.arrivesAt = army.departedAt + TravelTime(army);
			}
		}
	}
}
