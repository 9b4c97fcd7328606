// Stand-in for the game's game server (not rebuilt): coalitions and the rankings, answered from the
// state as the client's message classes read them. A player's or a coalition's population is the food
// its towns' buildings take, as the client counts a town's.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GameEngineLib;

namespace StandIn
{
	public partial class GameService
	{
		const ushort NoCoalition = (ushort)EnumErrorIds.g_ERROR_ALLIANCE_INVALID_ALLIANCE_ID;

		Coalition CoalitionById(long id)
		{
			Coalition coalition;
			return id >= 0 && id <= ushort.MaxValue && world.coalitions.TryGetValue((ushort)id, out coalition) ? coalition : null;
		}

		/// <summary>The binary coalition requests: data (leader and deputies), members and war states.</summary>
		byte[] CoalitionRequest(EnumMessageIds id, ushort coalitionId)
		{
			Coalition coalition = CoalitionById(coalitionId);
			ushort error = coalition == null ? NoCoalition : (ushort)0;
			switch (id)
			{
				case EnumMessageIds.MSG_ALLIANCE_DATA_GET:
					return new ReplyWriter((ushort)EnumMessageIds.MSG_ALLIANCE_DATA_GET_RESP, error).U16(coalitionId)
						.U32(coalition?.leader ?? 0).U32(coalition?.deputy1 ?? 0).U32(coalition?.deputy2 ?? 0).ToArray();
				case EnumMessageIds.MSG_ALLIANCE_MEMBER_LIST_GET:
					List<Player> members = coalition?.members ?? new List<Player>();
					ReplyWriter list = new ReplyWriter((ushort)EnumMessageIds.MSG_ALLIANCE_MEMBER_LIST_GET_RESP, error).U16(coalitionId).Pad(3).U8(members.Count);
					members.ForEach(member => list.U32(member.id));
					// Days since each member's last login: the stand-in keeps no logins, so none.
					members.ForEach(member => list.U8(0));
					return list.ToArray();
				default:
					Dictionary<ushort, WarState> wars = coalition?.wars ?? new Dictionary<ushort, WarState>();
					ReplyWriter states = new ReplyWriter((ushort)EnumMessageIds.MSG_ALLIANCE_WAR_STATES_GET_RESP, error).U16(coalitionId).U16(wars.Count).Pad(2);
					foreach (KeyValuePair<ushort, WarState> war in wars)
					{
						states.U16(war.Key).U8(war.Value.state).Pad(1).U32(war.Value.changedAt);
					}
					return states.ToArray();
			}
		}

		/// <summary>CoalitionNamesGetJSONMessage: the names of the coalitions asked for, in parallel arrays.</summary>
		void CoalitionNames(JsonElement root, Dictionary<string, object> reply)
		{
			List<Coalition> found = Numbers(root, "cids").Select(CoalitionById).Where(coalition => coalition != null).ToList();
			reply["cids"] = found.ConvertAll(coalition => (object)coalition.id);
			reply["list"] = found.ConvertAll(coalition => (object)coalition.name);
		}

		/// <summary>CoalitionInfosGetJSONMessage: a coalition's name and description.</summary>
		void CoalitionInfo(JsonElement root, Dictionary<string, object> reply)
		{
			Coalition coalition = CoalitionById(Number(root, "cid"));
			if (coalition == null)
			{
				reply["sta"] = NoCoalition;
				return;
			}
			reply["cid"] = coalition.id;
			reply["name"] = coalition.name;
			reply["des"] = coalition.description;
		}

		static uint Population(Coalition coalition)
		{
			return (uint)coalition.members.Sum(member => World.Population(member));
		}

		/// <summary>
		/// PlayerRanksJSONMessage: the players by population from index str, at most lim of them, and
		/// the asked player's own population and place (from 1).
		/// </summary>
		void PlayerRanks(JsonElement root, Dictionary<string, object> reply)
		{
			List<Player> ranked = world.players.Values.OrderByDescending(World.Population).ThenBy(player => player.id).ToList();
			Player asked = ranked.Find(player => player.id == Number(root, "uid"));
			if (asked == null)
			{
				reply["sta"] = NotFound;
				return;
			}
			int start = (int)Math.Max(Number(root, "str"), 0);
			reply["uid"] = asked.id;
			reply["pop"] = World.Population(asked);
			reply["rpo"] = ranked.IndexOf(asked) + 1;
			reply["str"] = start;
			reply["t_c"] = ranked.Count;
			reply["list"] = ranked.Skip(start).Take((int)Math.Max(Number(root, "lim"), 0)).Select(player => (object)new Dictionary<string, object>
			{
				{ "uid", player.id }, { "name", player.name }, { "pop", World.Population(player) }, { "loo", 0 }
			}).ToList();
		}

		/// <summary>
		/// CoalitionRanksJSONMessage: the coalitions by population from index str, at most lim of them,
		/// and the asked coalition's own population and place (from 1).
		/// </summary>
		void CoalitionRanks(JsonElement root, Dictionary<string, object> reply)
		{
			List<Coalition> ranked = world.coalitions.Values.OrderByDescending(Population).ThenBy(coalition => coalition.id).ToList();
			Coalition asked = CoalitionById(Number(root, "cid"));
			int start = (int)Math.Max(Number(root, "str"), 0);
			if (asked != null)
			{
				reply["pop"] = Population(asked);
				reply["rpo"] = ranked.IndexOf(asked) + 1;
			}
			reply["str"] = start;
			reply["sor"] = Math.Max(Number(root, "sor"), 0);
			reply["t_c"] = ranked.Count;
			reply["list"] = ranked.Skip(start).Take((int)Math.Max(Number(root, "lim"), 0)).Select(coalition => (object)new Dictionary<string, object>
			{
				{ "cid", coalition.id }, { "name", coalition.name }, { "pop", Population(coalition) }
			}).ToList();
		}
	}
}
