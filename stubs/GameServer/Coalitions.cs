// Stand-in for the game's game server (not rebuilt): coalitions and the rankings, answered from the
// state as the client's message classes read them: founding, naming, inviting, joining, leaving and
// leading a coalition. A player's or a coalition's population is the food its towns' buildings take, as
// the client counts a town's.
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

		/// <summary>
		/// What a ranking sorts by (EnumRanksSort): population, the loot carried off, the enemy soldiers
		/// felled; campaign points are a coalition's, and no campaign runs on the stand-in, so none.
		/// </summary>
		static long Score(Player player, long sort)
		{
			return sort == (long)EnumRanksSort.g_RANKS_SORT_LOOT ? player.loot : sort == (long)EnumRanksSort.g_RANKS_SORT_KILLS ? player.kills
				: sort == (long)EnumRanksSort.g_RANKS_SORT_CAMPAIGN ? player.towns.Sum(town => town.campaignPoints) : World.Population(player);
		}

		static long Score(Coalition coalition, long sort)
		{
			return coalition.members.Sum(member => Score(member, sort));
		}

		/// <summary>
		/// PlayerRanksJSONMessage: the players by the sort asked for from index str, at most lim of them,
		/// and the asked player's own population and place in that order (from 1).
		/// </summary>
		void PlayerRanks(JsonElement root, Dictionary<string, object> reply)
		{
			long sort = Math.Max(Number(root, "sor"), 0);
			List<Player> ranked = world.players.Values.OrderByDescending(player => Score(player, sort)).ThenBy(player => player.id).ToList();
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
				{ "uid", player.id }, { "name", player.name }, { "pop", World.Population(player) }, { "loo", player.loot }
			}).ToList();
		}

		/// <summary>
		/// CoalitionRanksJSONMessage: the coalitions by the sort asked for from index str, at most lim of
		/// them, and the asked coalition's own figures and places in each order (from 1).
		/// </summary>
		void CoalitionRanks(JsonElement root, Dictionary<string, object> reply)
		{
			long sort = Math.Max(Number(root, "sor"), 0);
			Coalition asked = CoalitionById(Number(root, "cid"));
			int start = (int)Math.Max(Number(root, "str"), 0);
			Func<long, List<Coalition>> ranked = by => world.coalitions.Values.OrderByDescending(coalition => Score(coalition, by)).ThenBy(coalition => coalition.id).ToList();
			if (asked != null)
			{
				string[][] keys = { new[] { "pop", "rpo" }, new[] { "loo", "rl" }, new[] { "kil", "rk" }, new[] { "cam", "rc" } };
				for (int by = 0; by < keys.Length; by++)
				{
					reply[keys[by][0]] = Score(asked, by);
					reply[keys[by][1]] = ranked(by).IndexOf(asked) + 1;
				}
			}
			reply["str"] = start;
			reply["sor"] = sort;
			reply["t_c"] = world.coalitions.Count;
			reply["list"] = ranked(sort).Skip(start).Take((int)Math.Max(Number(root, "lim"), 0)).Select(coalition => (object)new Dictionary<string, object>
			{
				{ "cid", coalition.id }, { "name", coalition.name }, { "pop", Score(coalition, (long)EnumRanksSort.g_RANKS_SORT_POPULATION) },
				{ "loo", Score(coalition, (long)EnumRanksSort.g_RANKS_SORT_LOOT) }, { "kil", Score(coalition, (long)EnumRanksSort.g_RANKS_SORT_KILLS) }, { "cam", Score(coalition, (long)EnumRanksSort.g_RANKS_SORT_CAMPAIGN) }
			}).ToList();
		}

		const ushort NoAlliance = (ushort)EnumGlobalIds.g_ALLIANCE_NONE;

		/// <summary>
		/// CoalitionNewMessage: a coalition founded by a player in none, led by it, with the lowest free id
		/// from 1; the client names it right after (ans), so until then it is named after its id (chosen).
		/// </summary>
		byte[] NewCoalition(Player player)
		{
			ushort error = 0;
			ushort id = (ushort)Enumerable.Range(1, NoAlliance - 1).FirstOrDefault(free => !world.coalitions.ContainsKey((ushort)free));
			if (player.coalitionId != NoAlliance)
			{
				error = (ushort)EnumErrorIds.g_ERROR_ALLIANCE_ALREADY_IN_ALLIANCE;
			}
			else if (id == 0)
			{
				error = (ushort)EnumErrorIds.g_ERROR_ALLIANCE_MAX_COUNT;
			}
			else
			{
				Coalition coalition = new Coalition { id = id, name = "Coalition " + id, leader = player.id };
				coalition.members.Add(player);
				world.coalitions[id] = coalition;
				player.coalitionId = id;
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_ALLIANCE_NEW_RESP, error).U16(error == 0 ? id : NoAlliance).ToArray();
		}

		/// <summary>The coalition a request names, if the player leads it; otherwise the error for the reply.</summary>
		Coalition Led(Player player, long coalitionId, out ushort error)
		{
			Coalition coalition = CoalitionById(coalitionId);
			error = coalition == null ? NoCoalition : !coalition.Leads(player) ? (ushort)EnumErrorIds.g_ERROR_ALLIANCE_NOT_LEADER : (ushort)0;
			return error == 0 ? coalition : null;
		}

		/// <summary>CoalitionNameSetJSONMessage: a new name, by its leaders; a name another coalition has is taken (19, as the client shows it).</summary>
		void CoalitionName(Player player, JsonElement root, Dictionary<string, object> reply)
		{
			Coalition coalition = Led(player, Number(root, "cid"), out ushort error);
			string name = Text(root, "name");
			if (coalition != null && string.IsNullOrEmpty(name))
			{
				error = InvalidRequest;
			}
			else if (coalition != null && world.coalitions.Values.Any(other => other != coalition && string.Equals(other.name, name, StringComparison.OrdinalIgnoreCase)))
			{
				error = (ushort)EnumErrorIds.g_ERROR_DB_PLAYER_NAME_NOT_FREE;
			}
			else if (coalition != null)
			{
				coalition.name = name;
			}
			reply["sta"] = error;
		}

		/// <summary>CoalitionInfosSetJSONMessage: a new description (base64, as the client sends it), by its leaders.</summary>
		void CoalitionDescription(Player player, JsonElement root, Dictionary<string, object> reply)
		{
			Coalition coalition = Led(player, Number(root, "cid"), out ushort error);
			if (coalition != null)
			{
				coalition.description = Text(root, "des") ?? string.Empty;
			}
			reply["sta"] = error;
		}

		/// <summary>
		/// CoalitionPlayerInviteMessage: a player in no coalition invited by one of its leaders; the
		/// invitation (its coalition's id and name) lands in the player's inbox.
		/// </summary>
		byte[] Invite(Player player, ushort coalitionId, uint userId)
		{
			Coalition coalition = Led(player, coalitionId, out ushort error);
			Player invited = world.players.TryGetValue(userId, out Player found) ? found : null;
			if (coalition != null && invited == null)
			{
				error = NotFound;
			}
			else if (coalition != null && invited.coalitionId != NoAlliance)
			{
				error = (ushort)EnumErrorIds.g_ERROR_ALLIANCE_ALREADY_IN_ALLIANCE;
			}
			else if (coalition != null)
			{
				Report invitation = world.NewReport(invited, EnumReportTypes.g_REPORT_ALLIANCE_INVITE, player, invited);
				invitation.details["cid"] = coalition.id;
				invitation.details["cname"] = coalition.name;
				Push(invited, invitation);
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_ALLIANCE_PLAYER_INVITE_RESP, error).U16(coalitionId).U32(userId).ToArray();
		}

		/// <summary>CoalitionPlayerJoinJSONMessage: an invited player joins, while the coalition has room (g_ALLIANCE_PLAYER_MAX); the invitation is used up.</summary>
		void Join(Player player, JsonElement root, Dictionary<string, object> reply)
		{
			Coalition coalition = CoalitionById(Number(root, "cid"));
			Report invitation = coalition == null ? null : Invitations(coalition.id).FirstOrDefault(report => report.to == player);
			if (coalition == null || invitation == null)
			{
				reply["sta"] = NoCoalition;
			}
			else if (player.coalitionId != NoAlliance)
			{
				reply["sta"] = (int)EnumErrorIds.g_ERROR_ALLIANCE_ALREADY_IN_ALLIANCE;
			}
			else if (coalition.members.Count >= (int)EnumGlobalIds.g_ALLIANCE_PLAYER_MAX)
			{
				reply["sta"] = (int)EnumErrorIds.g_ERROR_COALITION_FULL;
			}
			else
			{
				player.reports.Remove(invitation);
				coalition.members.Add(player);
				player.coalitionId = coalition.id;
			}
		}

		/// <summary>
		/// CoalitionMemberRemoveMessage: a member leaves (itself) or is removed by a leader. A leader who
		/// leaves hands the lead to a deputy, and cannot leave others without one; a coalition left empty
		/// is gone.
		/// </summary>
		byte[] RemoveMember(Player player, ushort coalitionId, uint userId)
		{
			Coalition coalition = CoalitionById(coalitionId);
			Player member = coalition?.members.Find(each => each.id == userId);
			ushort error = 0;
			if (coalition == null)
			{
				error = NoCoalition;
			}
			else if (member == null)
			{
				error = (ushort)EnumErrorIds.g_ERROR_ALLIANCE_NOT_IN_ALLIANCE;
			}
			else if (member != player && !coalition.Leads(player))
			{
				error = (ushort)EnumErrorIds.g_ERROR_ALLIANCE_NOT_LEADER;
			}
			else if (member.id == coalition.leader && coalition.members.Count > 1 && coalition.deputy1 == 0 && coalition.deputy2 == 0)
			{
				error = (ushort)EnumErrorIds.g_ERROR_ALLIANCE_NO_DEPUTY;
			}
			else
			{
				if (member.id == coalition.leader)
				{
					coalition.leader = coalition.deputy1 != 0 ? coalition.deputy1 : coalition.deputy2;
				}
				coalition.deputy1 = coalition.deputy1 == member.id || coalition.deputy1 == coalition.leader ? 0 : coalition.deputy1;
				coalition.deputy2 = coalition.deputy2 == member.id || coalition.deputy2 == coalition.leader ? 0 : coalition.deputy2;
				coalition.members.Remove(member);
				member.coalitionId = NoAlliance;
				if (coalition.members.Count == 0)
				{
					world.coalitions.Remove(coalition.id);
				}
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_ALLIANCE_MEMBER_REMOVE_RESP, error).U16(coalitionId).U32(userId).ToArray();
		}

		/// <summary>
		/// CoalitionLeaderSetMessage: the leader names a member to a place (0 leader, 1 and 2 the deputies;
		/// 0 as the user empties a deputy's place). A new leader leaves any deputy's place; the old one
		/// stays a member. The leader cannot be its own deputy.
		/// </summary>
		byte[] SetLeader(Player player, ushort coalitionId, byte index, uint userId)
		{
			Coalition coalition = CoalitionById(coalitionId);
			ushort error = 0;
			if (coalition == null)
			{
				error = NoCoalition;
			}
			else if (player.id != coalition.leader)
			{
				error = (ushort)EnumErrorIds.g_ERROR_ALLIANCE_NOT_LEADER;
			}
			else if (index > 2 || (index == 0 && userId == 0) || (index > 0 && userId == coalition.leader))
			{
				error = (ushort)EnumErrorIds.g_ERROR_ALLIANCE_INVALID_LEADER_INDEX;
			}
			else if (userId != 0 && !coalition.members.Exists(member => member.id == userId))
			{
				error = (ushort)EnumErrorIds.g_ERROR_ALLIANCE_NOT_IN_ALLIANCE;
			}
			else
			{
				coalition.deputy1 = coalition.deputy1 == userId ? 0 : coalition.deputy1;
				coalition.deputy2 = coalition.deputy2 == userId ? 0 : coalition.deputy2;
				if (index == 0)
				{
					coalition.leader = userId;
				}
				else if (index == 1)
				{
					coalition.deputy1 = userId;
				}
				else
				{
					coalition.deputy2 = userId;
				}
			}
			return new ReplyWriter((ushort)EnumMessageIds.MSG_ALLIANCE_LEADER_SET_RESP, error).U16(coalitionId).U8(index).Pad(3).U32(userId).ToArray();
		}
	}
}
