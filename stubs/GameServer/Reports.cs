// Stand-in for the game's game server (not rebuilt): the players' inboxes. The report headers and
// details, answered from the state as the client's ReportHeadersGetJSONMessage and
// ReportInfoGetJSONMessage read them, and a new report's header pushed to its owner unasked.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GameEngineLib;

namespace StandIn
{
	public partial class GameService
	{
		/// <summary>The most headers one reply holds, as many as the client asks for at a time.</summary>
		const int HeadersMax = 50;

		/// <summary>The keys of a battle report that its header carries too.</summary>
		static readonly string[] HeaderDetails = { "duids", "dname", "auids", "aname", "win" };

		static Dictionary<string, object> Header(Report report)
		{
			Dictionary<string, object> header = new Dictionary<string, object>
			{
				{ "_id", report.id }, { "fro", report.from.id }, { "fname", report.from.name }, { "to", report.to.id },
				{ "rname", report.to.name }, { "tim", report.time }, { "r", report.read ? 1 : 0 }, { "typ", report.type },
				{ "ex", report.archived ? uint.MaxValue : report.expires }
			};
			foreach (string key in HeaderDetails.Where(report.details.ContainsKey))
			{
				header[key] = report.details[key];
			}
			return header;
		}

		static List<string> ReportIds(JsonElement root)
		{
			JsonElement rids;
			return root.TryGetProperty("rids", out rids) && rids.ValueKind == JsonValueKind.Array
				? rids.EnumerateArray().Where(id => id.ValueKind == JsonValueKind.String).Select(id => id.GetString()).ToList() : new List<string>();
		}

		/// <summary>ReportInfoUpdateJSONMessage: the action (EnumReportActions: read, archive, delete, unarchive) on each of the player's reports asked for.</summary>
		void ReportUpdate(Player player, JsonElement root, Dictionary<string, object> reply)
		{
			List<string> ids = ReportIds(root);
			EnumReportActions action = (EnumReportActions)Number(root, "act");
			if (action < EnumReportActions.g_REPORT_ACTION_MARK_AS_READ || action > EnumReportActions.g_REPORT_ACTION_UNARCHIVE)
			{
				reply["sta"] = InvalidRequest;
				return;
			}
			List<Report> found = player.reports.Where(report => ids.Contains(report.id)).ToList();
			foreach (Report report in found)
			{
				report.read |= action == EnumReportActions.g_REPORT_ACTION_MARK_AS_READ;
				report.archived = action == EnumReportActions.g_REPORT_ACTION_SET_AS_ARCHIVED
					|| (report.archived && action != EnumReportActions.g_REPORT_ACTION_UNARCHIVE);
				if (action == EnumReportActions.g_REPORT_ACTION_DELETE)
				{
					player.reports.Remove(report);
				}
			}
			reply["uid"] = player.id;
			reply["rids"] = found.ConvertAll(report => (object)report.id);
		}

		/// <summary>ReportHeadersGetJSONMessage: the player's reports made at or after tim, oldest first, from index ind.</summary>
		void ReportHeaders(Player player, JsonElement root, Dictionary<string, object> reply)
		{
			long since = Number(root, "tim");
			List<Report> found = player.reports.Where(report => report.time >= since).ToList();
			int start = (int)System.Math.Max(Number(root, "ind"), 0);
			reply["uid"] = player.id;
			reply["t_c"] = found.Count;
			reply["ind"] = start;
			reply["tim"] = world.Ticks();
			reply["list"] = found.Skip(start).Take(HeadersMax).Select(report => (object)Header(report)).ToList();
		}

		/// <summary>ReportInfoGetJSONMessage: each of the player's reports asked for by id, its header's keys and its details.</summary>
		void ReportInfos(Player player, JsonElement root, Dictionary<string, object> reply)
		{
			List<string> ids = ReportIds(root);
			reply["uid"] = player.id;
			reply["list"] = player.reports.Where(report => ids.Contains(report.id)).Select(report =>
			{
				Dictionary<string, object> entry = Header(report);
				foreach (KeyValuePair<string, object> detail in report.details)
				{
					entry[detail.Key] = detail.Value;
				}
				return (object)entry;
			}).ToList();
		}

		/// <summary>A copy of a message for one inbox, its text as the client sent it (base64); the writer's own copy is read.</summary>
		Report Message(Player inbox, EnumReportTypes type, Player from, Player to, string text)
		{
			Report report = world.NewReport(inbox, type, from, to);
			report.read = inbox == from;
			report.details["mes"] = text;
			if (inbox != from)
			{
				Push(inbox, report);
			}
			return report;
		}

		/// <summary>ReportMessageSendJSONMessage: a private message to a player, by id (or by name), into both inboxes; the writer gets its copy's id.</summary>
		void SendPrivateMessage(Player player, JsonElement root, Dictionary<string, object> reply)
		{
			string text = Text(root, "mes");
			long to = Number(root, "to");
			Player receiver = to > 0 && to <= uint.MaxValue && world.players.TryGetValue((uint)to, out Player byId) ? byId
				: string.IsNullOrEmpty(Text(root, "rname")) ? null : world.PlayerByName(Text(root, "rname"));
			if (string.IsNullOrEmpty(text))
			{
				reply["sta"] = InvalidRequest;
			}
			else if (receiver == null || receiver == player)
			{
				reply["sta"] = NotFound;
			}
			else
			{
				Message(receiver, EnumReportTypes.g_REPORT_MESSAGE, player, receiver, text);
				reply["_id"] = Message(player, EnumReportTypes.g_REPORT_MESSAGE, player, receiver, text).id;
			}
		}

		/// <summary>ReportCoalitionMessageSendJSONMessage: a message to the writer's coalition, into each member's inbox; the writer gets its copy's id.</summary>
		void SendCoalitionMessage(Player player, JsonElement root, Dictionary<string, object> reply)
		{
			string text = Text(root, "mes");
			Coalition coalition = CoalitionById(Number(root, "cid"));
			if (coalition == null)
			{
				reply["sta"] = NoCoalition;
			}
			else if (player.coalitionId != coalition.id)
			{
				reply["sta"] = (int)EnumErrorIds.g_ERROR_ALLIANCE_NOT_IN_ALLIANCE;
			}
			else if (string.IsNullOrEmpty(text))
			{
				reply["sta"] = InvalidRequest;
			}
			else
			{
				foreach (Player member in coalition.members.Where(member => member != player))
				{
					Message(member, EnumReportTypes.g_REPORT_MESSAGE_ALLIANCE, player, member, text).details["cid"] = coalition.id;
				}
				Report own = Message(player, EnumReportTypes.g_REPORT_MESSAGE_ALLIANCE, player, player, text);
				own.details["cid"] = coalition.id;
				reply["_id"] = own.id;
			}
		}

		/// <summary>The invitations a coalition has sent, still in their invitees' inboxes.</summary>
		IEnumerable<Report> Invitations(long coalitionId)
		{
			return world.players.Values.SelectMany(player => player.reports).Where(report => report.type == (byte)EnumReportTypes.g_REPORT_ALLIANCE_INVITE
				&& report.details.TryGetValue("cid", out object cid) && System.Convert.ToInt64(cid) == coalitionId);
		}

		/// <summary>ReportCoalitionHeadersGetJSONMessage: the coalition's invitations made at or after tim, from index ind.</summary>
		void CoalitionMessages(JsonElement root, Dictionary<string, object> reply)
		{
			long since = Number(root, "tim");
			reply["list"] = Invitations(Number(root, "cid")).Where(report => report.time >= since).OrderBy(report => report.time)
				.Skip((int)System.Math.Max(Number(root, "ind"), 0)).Take(HeadersMax).Select(report => (object)new Dictionary<string, object>
				{
					{ "_id", report.id }, { "typ", report.type }, { "tim", report.time }, { "to", report.to.id }, { "rname", report.to.name }
				}).ToList();
		}

		/// <summary>CoalitionMessageRemoveJSONMessage: one of the coalition's invitations taken back, by a member.</summary>
		void RemoveCoalitionMessage(Player player, JsonElement root, Dictionary<string, object> reply)
		{
			long coalitionId = Number(root, "cid");
			Report invitation = Invitations(coalitionId).FirstOrDefault(report => report.id == Text(root, "id"));
			if (player.coalitionId != coalitionId || invitation == null)
			{
				reply["sta"] = NotFound;
				return;
			}
			invitation.to.reports.Remove(invitation);
			invitation.to.pushes.RemoveAll(push => push.report == invitation);
		}

		/// <summary>Sends a new report's header to its owner unasked, as a pushed reply to the headers request.</summary>
		void Push(Player owner, Report report)
		{
			Dictionary<string, object> push = Result("rhgr", 0);
			push["p"] = 1;
			push["uid"] = owner.id;
			push["t_c"] = 1;
			push["ind"] = 0;
			push["tim"] = report.time;
			push["list"] = new List<object> { Header(report) };
			owner.pushes.Add((report, JsonSerializer.SerializeToUtf8Bytes(push)));
		}
	}
}
