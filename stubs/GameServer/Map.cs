// Stand-in for the game's game server (not rebuilt): the world map. The towns and camps of a block of
// tiles, answered from the state as the client's WorldTilesGetMessage reads them, and scouting a town.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using GameEngineLib;

namespace StandIn
{
	public partial class GameService
	{
		const int MapWidth = (int)EnumGlobalIds.g_WORLD_MAP_MAX_X;
		const int MapHeight = (int)EnumGlobalIds.g_WORLD_MAP_MAX_Y;

		/// <summary>
		/// WorldTilesGetMessage: every town of the block that starts at x, y, whatever the client's time
		/// stamp, as a record of 16 bytes. The dynamic map holds only what stands on a tile: a player's
		/// town (type 1, its owner as reference) or an NPC's camp (100 a bandit village, 101 a witch hut,
		/// as the client names an even and an odd NPC id). Chosen: a town's size is the count of its
		/// buildings, as nothing else gives one.
		/// </summary>
		byte[] WorldTiles(byte[] body)
		{
			ushort x = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4));
			ushort y = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(6));
			byte countX = body[8];
			byte countY = body[9];
			ushort error = 0;
			List<Town> found = new List<Town>();
			if (countX == 0 || countY == 0)
			{
				error = (ushort)EnumErrorIds.g_ERROR_WORLD_TILES_COUNT_XY_ZERO;
			}
			else if (x >= MapWidth || y >= MapHeight)
			{
				error = (ushort)EnumErrorIds.g_ERROR_WORLD_TILES_XY_OUT_OF_RANGE;
			}
			else
			{
				for (int tileX = x; tileX < Math.Min(x + countX, MapWidth); tileX++)
				{
					for (int tileY = y; tileY < Math.Min(y + countY, MapHeight); tileY++)
					{
						Town town = world.TownAt(tileX, tileY);
						if (town != null)
						{
							found.Add(town);
						}
					}
				}
			}
			ReplyWriter reply = new ReplyWriter((ushort)EnumMessageIds.MSG_WORLD_DYNAMIC_MAP_GET_RESP, error)
				.U16(found.Count).U16(x).U16(y).U32(world.Ticks());
			foreach (Town town in found)
			{
				bool npc = town.owner.id >= (uint)EnumGlobalIds.g_NPC_UID_START && town.owner.id <= (uint)EnumGlobalIds.g_NPC_UID_LAST;
				reply.U32(town.owner.id).U16(town.x).U16(town.y).U8(npc ? 100 + (int)(town.owner.id % 2) : 1).U8(0)
					.U8(town.state).U8(town.buildings.Count).U16(town.owner.coalitionId).Pad(2);
			}
			return reply.ToArray();
		}

		/// <summary>
		/// TownScoutMessage: the scout spell on a town, for its mana (SharedConstantsSpellAttributes). Its
		/// report goes to the scout's inbox at once, with what the town holds as the client's scout report
		/// reads it: everything in mode 4 (an NPC's camp, scouted from the map); in mode 3 (the bird over a
		/// player's town) what the marks it took over the town's slots show, chosen after the buildings the
		/// client marks: the warehouse the resources and the stash, the garrison every soldier, a class's
		/// barracks that class's, the walls their level. What is not seen is sent as unknown (all ones).
		/// </summary>
		byte[] Scout(Player player, byte[] body)
		{
			ushort x = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(4));
			ushort y = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(6));
			ushort mode = BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(8));
			byte[] marks = body.AsSpan(12, Math.Min(BinaryPrimitives.ReadUInt16BigEndian(body.AsSpan(10)), body.Length - 12)).ToArray();
			Town town = world.TownAt(x, y);
			uint cost = new SharedConstantsSpellAttributes().SpellAttributes[(int)EnumSpellGroups.Scouting, 1];
			ushort error = 0;
			if (town == null)
			{
				error = NoTown;
			}
			else if (mode != (ushort)EnumScoutModesIds.g_SCOUT_MODE_BY_CLIENT && mode != (ushort)EnumScoutModesIds.g_SCOUT_MODE_ALL)
			{
				error = InvalidRequest;
			}
			else if (cost > world.Mana(player))
			{
				error = (ushort)EnumErrorIds.g_ERROR_PLAYER_NOT_ENOUGH_MANA;
			}
			else
			{
				uint now = world.Ticks();
				player.mana = world.Mana(player) - cost;
				player.manaAt = now;
				town.Settle(now);
				Func<Func<Building, bool>, bool> seen = marked => mode == (ushort)EnumScoutModesIds.g_SCOUT_MODE_ALL
					|| town.buildings.Exists(building => marked(building) && building.slot < marks.Length && marks[building.slot] != 0);
				bool resources = seen(building => building.type == (byte)EnumBuildingIds.g_TOWN_BUILDING_WAREHOUSE);
				bool garrison = seen(building => building.type == (byte)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS);
				const uint Unknown = uint.MaxValue;
				Report report = world.NewReport(player, EnumReportTypes.g_REPORT_TOWN_SCOUT, player, town.owner);
				report.details["tname"] = town.name;
				report.details["x"] = town.x;
				report.details["y"] = town.y;
				report.details["iro"] = resources ? town.Amount(town.iron, EnumBuildingIds.g_TOWN_BUILDING_IRON, now) : Unknown;
				report.details["lum"] = resources ? town.Amount(town.lumber, EnumBuildingIds.g_TOWN_BUILDING_LUMBER, now) : Unknown;
				report.details["sto"] = resources ? town.Amount(town.stone, EnumBuildingIds.g_TOWN_BUILDING_STONE, now) : Unknown;
				report.details["sth"] = resources ? town.StashCapacity() : Unknown;
				report.details["wal"] = seen(building => building.type == (byte)EnumBuildingIds.g_TOWN_BUILDING_WALLS)
					? town.Level(EnumBuildingIds.g_TOWN_BUILDING_WALLS) : byte.MaxValue;
				List<object> soldiers = new List<object>();
				for (int classId = 0; classId < town.soldiers.Length; classId++)
				{
					bool counted = garrison || seen(building => building.type == classId + (byte)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_FREE);
					soldiers.Add(counted ? town.soldiers[classId] : Unknown);
				}
				report.details["sol"] = soldiers;
				Push(player, report);
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_SPELL_TOWN_SCOUT_RESP, error).ToArray();
		}
	}
}
