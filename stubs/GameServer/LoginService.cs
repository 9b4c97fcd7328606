// Stand-in for the game's login server (not rebuilt): answers the six requests the client's
// ServerConnector sends it (newuser, login, dlogin, dnewacc, refresh, rnp), one JSON object each, with
// the fields its loginServerResponseParse reads. Accounts are real: they are stored, their passwords
// checked, and the cookies it issues are checked by the game server's register and by refresh.
using System.Collections.Generic;
using System.Text.Json;

namespace StandIn
{
	public class LoginService
	{
		/// <summary>The values of the client's ServerConnector.LoginServerCode that a login server answers.</summary>
		enum Code
		{
			OK = 0,
			COOKIE_NOT_ACCEPTED = 12,
			USERNAME_NOT_FREE = 20,
			USERNAME_PASSWORD_MISMATCH = 21,
			DEVICE_ID_NOT_FREE = 22,
			USERNAME_NOT_FOUND = 25,
			/// <summary>Answered to a request the client does not send.</summary>
			EXCEPTION = 255,
		}

		readonly GameServer server;
		readonly World world;

		public LoginService(GameServer server, World world)
		{
			this.server = server;
			this.world = world;
		}

		public Dictionary<string, object> Handle(JsonElement request)
		{
			string msg = Text(request, "msg");
			Dictionary<string, object> reply;
			switch (msg)
			{
				case "newuser":
					reply = NewUser(Text(request, "un"), Text(request, "pw"));
					break;
				case "login":
					reply = Login(Text(request, "un"), Text(request, "pw"));
					break;
				case "dlogin":
					reply = DeviceLogin(Text(request, "login_id"), Text(request, "android_did"));
					break;
				case "dnewacc":
					reply = DeviceAccount(Text(request, "login_id"), Text(request, "un"), Text(request, "pw"), request);
					break;
				case "refresh":
					reply = Refresh(Text(request, "id"), Text(request, "c"));
					break;
				case "rnp":
					// The stand-in sends no mail: it says it would, and answers as if the mail went out.
					string email = Text(request, "e") ?? string.Empty;
					reply = Status(world.accounts.ContainsKey(email) ? Code.OK : Code.USERNAME_NOT_FOUND);
					if ((int)reply["sta"] == (int)Code.OK)
					{
						server.Log("login: would mail " + email + " a link to a new password");
					}
					break;
				default:
					reply = Status(Code.EXCEPTION);
					break;
			}
			server.Log("login: " + msg + " " + (Text(request, "un") ?? Text(request, "e") ?? Text(request, "login_id") ?? string.Empty) + " -> " + reply["sta"]);
			return reply;
		}

		/// <summary>
		/// A free name gets its account and is logged in at once. A login server that verifies e-mail
		/// would answer EMAIL_NOT_VERIFIED (23) here and mail a link; this stand-in sends no mail.
		/// </summary>
		Dictionary<string, object> NewUser(string name, string password)
		{
			return Named(new Account(), name, password);
		}

		/// <summary>Gives the account the e-mail and password, if no other account has that name, and logs it in.</summary>
		Dictionary<string, object> Named(Account account, string name, string password)
		{
			if (string.IsNullOrEmpty(name) || world.accounts.ContainsKey(name))
			{
				return Status(Code.USERNAME_NOT_FREE);
			}
			account.name = name;
			account.password = password ?? string.Empty;
			world.accounts[name] = account;
			return LoggedIn(account);
		}

		Dictionary<string, object> Login(string name, string password)
		{
			Account account;
			if (name == null || !world.accounts.TryGetValue(name, out account))
			{
				return Status(Code.USERNAME_NOT_FOUND);
			}
			if (account.password != password)
			{
				return Status(Code.USERNAME_PASSWORD_MISMATCH);
			}
			return LoggedIn(account);
		}

		/// <summary>
		/// The device account's account logs in. An empty login id asks only for the server list: OK with
		/// no cookie, which the client takes as "log in first". A device account seen for the first time
		/// gets an account of its own with no e-mail, which the client plays as mobile only until its
		/// settings link one. Chosen: a device account belongs to the device id it was first seen with,
		/// and another device id naming it is refused.
		/// </summary>
		Dictionary<string, object> DeviceLogin(string loginId, string deviceId)
		{
			if (string.IsNullOrEmpty(loginId))
			{
				Dictionary<string, object> reply = Status(Code.OK);
				reply["c"] = string.Empty;
				reply["g"] = Servers();
				return reply;
			}
			string firstDevice;
			if (world.deviceIds.TryGetValue(loginId, out firstDevice) && firstDevice != deviceId)
			{
				return Status(Code.DEVICE_ID_NOT_FREE);
			}
			Account account;
			if (!world.devices.TryGetValue(loginId, out account))
			{
				account = new Account();
				account.name = string.Empty;
				account.password = string.Empty;
				world.devices[loginId] = account;
				world.deviceIds[loginId] = deviceId;
			}
			return LoggedIn(account);
		}

		/// <summary>
		/// Links a device account to a new e-mail account ("old" 0) or to an existing one ("old" 1, with
		/// its password). The device's own account, which has no e-mail yet, takes the new one's.
		/// </summary>
		Dictionary<string, object> DeviceAccount(string loginId, string name, string password, JsonElement request)
		{
			JsonElement old;
			bool existing = request.TryGetProperty("old", out old) && old.ValueKind == JsonValueKind.Number && old.GetInt32() == 1;
			Account linked = null;
			if (!string.IsNullOrEmpty(loginId) && world.devices.TryGetValue(loginId, out linked)
				&& linked.name != string.Empty && !string.Equals(linked.name, name, System.StringComparison.OrdinalIgnoreCase))
			{
				return Status(Code.DEVICE_ID_NOT_FREE);
			}
			Dictionary<string, object> reply = existing ? Login(name, password)
				: linked != null && linked.name == string.Empty ? Named(linked, name, password) : NewUser(name, password);
			if ((int)reply["sta"] == (int)Code.OK && !string.IsNullOrEmpty(loginId))
			{
				world.devices[loginId] = world.accounts[name];
			}
			return reply;
		}

		Dictionary<string, object> Refresh(string sessionId, string refreshCookie)
		{
			LoginSession session;
			if (sessionId == null || !world.sessions.TryGetValue(sessionId, out session)
				|| session.refreshCookie != refreshCookie || session.refreshExpires < System.DateTime.UtcNow)
			{
				return Status(Code.COOKIE_NOT_ACCEPTED);
			}
			world.RenewCookie(session);
			return Session(session);
		}

		Dictionary<string, object> LoggedIn(Account account)
		{
			return Session(world.OpenSession(account));
		}

		Dictionary<string, object> Session(LoginSession session)
		{
			Dictionary<string, object> reply = Status(Code.OK);
			reply["c"] = session.cookie;
			reply["rc"] = session.refreshCookie;
			reply["id"] = session.id;
			reply["un"] = session.account.name;
			// Counted as verified: the stand-in asks for no verification.
			reply["v"] = true;
			reply["g"] = Servers();
			return reply;
		}

		/// <summary>The one game server, with an empty code (a release build's server) and its counts.</summary>
		List<object> Servers()
		{
			Dictionary<string, object> game = new Dictionary<string, object>();
			game["n"] = "Stand-in";
			game["ip"] = "127.0.0.1";
			game["p"] = server.GamePort;
			game["uo"] = world.online;
			game["ur"] = world.players.Count;
			game["c"] = string.Empty;
			game["sid"] = "1";
			return new List<object> { game };
		}

		static Dictionary<string, object> Status(Code code)
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["sta"] = (int)code;
			return reply;
		}

		static string Text(JsonElement request, string key)
		{
			JsonElement value;
			if (request.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.String)
			{
				return value.GetString();
			}
			return null;
		}
	}
}
