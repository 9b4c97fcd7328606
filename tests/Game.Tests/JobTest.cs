using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Host;
using GameServer = StandIn.GameServer;
using UnityEngine;
using Xunit;

// The engine stand-in is one player per process: the tests that drive it take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the job tests share: the server stand-in on free loopback ports, the host's player with its own
// PlayerPrefs file, the user's commands, and logging in as a user does.
public abstract class JobTest : IDisposable
{
	protected readonly GameServer server = new GameServer();
	protected readonly StringWriter output = new StringWriter();
	readonly string prefs = Path.Combine(Path.GetTempPath(), "PlayerPrefs-" + Guid.NewGuid() + ".json");
	protected Player player;

	protected JobTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
		server.Start(0, 0);
	}

	public void Dispose()
	{
		Engine.Quit();
		Engine.Reset();
		server.Stop();
		File.Delete(prefs);
	}

	/// <summary>Starts the game anew, as the host does; a device account and id make it an Android device.</summary>
	protected void Start(string deviceAccount = null, string deviceId = null)
	{
		if (player != null)
		{
			Engine.Quit();
		}
		player = new Player("127.0.0.1", server.LoginPort, output, deviceAccount, deviceId);
	}

	protected string Run(params string[] lines)
	{
		output.GetStringBuilder().Clear();
		foreach (string line in lines)
		{
			player.Execute(line);
		}
		return output.ToString().Trim();
	}

	protected void RunUntil(Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 20, "timed out");
			Thread.Sleep(10);
			player.Frame();
		}
	}

	protected static T Script<T>(string path) where T : Component
	{
		return Player.Find(path).GetComponent<T>();
	}

	/// <summary>What the game printed to the console while the commands ran, as Application.OpenURL prints.</summary>
	protected string Console(params string[] lines)
	{
		TextWriter before = System.Console.Out;
		StringWriter printed = new StringWriter();
		System.Console.SetOut(printed);
		try
		{
			Run(lines);
		}
		finally
		{
			System.Console.SetOut(before);
		}
		return printed.ToString();
	}

	protected void Register(string email)
	{
		Run("click Login/newUserButton", "type Login/email " + email, "type Login/pwd1 secret123", "type Login/pwd2 secret123");
		player.Frame();
		Run("click Login/loginButton");
	}

	/// <summary>Logs the account in from the login panel and waits for its town and its missions, which open a new player's introduction.</summary>
	protected void LogIn(string email, bool rememberMe = false)
	{
		Run("type Login/userNameInput " + email, "type Login/passwordInput secret123", "check Login/rememberMeCheck " + rememberMe);
		player.Frame();
		Run("click Login/loginButton");
		RunUntil(() => InTown() && MissionsShown());
	}

	static bool MissionsShown()
	{
		MissionEngine missions = Script<GameEngine>("GameEngine(Clone)").MissionEngine();
		return missions.SharedMissions().Count > 0 && (GameObject.Find("introDialog(Clone)") != null
			|| !missions.Missions().Cast<MissionBase>().Any(mission => mission.mission_fullid == "001"));
	}

	/// <summary>Registers the account and starts anew at the login screen.</summary>
	protected void Registered(string email)
	{
		Start();
		Register(email);
		RunUntil(() => Application.loadedLevel == 2);
		Start();
	}

	/// <summary>Registers the account, gives its capital the buildings (slot, type, level) in the stand-in's state, logs in to it, and gives it back.</summary>
	protected StandIn.Town InTownWith(string email, params int[] buildings)
	{
		server.World.timeScale = 60;
		Registered(email);
		StandIn.Town town = Capital(email);
		for (int i = 0; i < buildings.Length; i += 3)
		{
			town.buildings.Add(new StandIn.Building { slot = (byte)buildings[i], type = (byte)buildings[i + 1], level = (byte)buildings[i + 2] });
		}
		LogIn(email);
		return town;
	}

	/// <summary>A coalition in the stand-in's state, led by the first of its members.</summary>
	protected StandIn.Coalition Founded(string name, params StandIn.Player[] members)
	{
		StandIn.Coalition coalition = new StandIn.Coalition { id = (ushort)(server.World.coalitions.Count + 1), name = name, leader = members[0].id };
		foreach (StandIn.Player member in members)
		{
			coalition.members.Add(member);
			member.coalitionId = coalition.id;
		}
		server.World.coalitions[coalition.id] = coalition;
		return coalition;
	}

	protected StandIn.Town Capital(string email)
	{
		return server.World.players[server.World.accounts[email].playerId].capital;
	}

	/// <summary>Clicks a building's site, as the town's click detection sends it, and waits for its dialog.</summary>
	protected void OpenBuilding(int slot)
	{
		Run("send Block" + slot + " OnObjectClicked");
		RunUntil(() => Run("tree centerPanel").Contains("Dialog"));
	}

	protected static bool InTown()
	{
		return Application.loadedLevel == 3 && Script<TownGameServer>("Landscape").townData.owner_player != 0;
	}
}
