using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Host;
using GameServer = StandIn.GameServer;
using Town = StandIn.Town;
using UnityEngine;
using Xunit;

// The engine stand-in is one player per process: the tests that drive it take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The login job as a user does it, through the host's scene building and commands, against the server
// stand-in on free loopback ports.
public class LoginJobTests : IDisposable
{
	readonly GameServer server = new GameServer();
	readonly StringWriter output = new StringWriter();
	readonly string prefs = Path.Combine(Path.GetTempPath(), "PlayerPrefs-" + Guid.NewGuid() + ".json");
	Player player;

	public LoginJobTests()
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

	void Start()
	{
		if (player != null)
		{
			Engine.Quit();
		}
		player = new Player("127.0.0.1", server.LoginPort, output);
	}

	string Run(params string[] lines)
	{
		output.GetStringBuilder().Clear();
		foreach (string line in lines)
		{
			player.Execute(line);
		}
		return output.ToString().Trim();
	}

	void RunUntil(Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 20, "timed out");
			Thread.Sleep(10);
			player.Frame();
		}
	}

	static T Script<T>(string path) where T : Component
	{
		return Player.Find(path).GetComponent<T>();
	}

	void Register(string email)
	{
		Run("click Login/newUserButton", "type Login/email " + email, "type Login/pwd1 secret123", "type Login/pwd2 secret123");
		player.Frame();
		Run("click Login/loginButton");
	}

	[Fact]
	public void RegisteringANewAccountMakesItsPlayerAndShowsTheIntro()
	{
		Start();
		Register("alice@example.org");
		RunUntil(() => Application.loadedLevel == 2);

		StandIn.Player made = server.World.players[Script<PlayerData>("GameEngine(Clone)").playerId];
		Assert.Equal("alice@example.org", made.account.name);
		Assert.Equal(made.capital.x, Script<PlayerData>("GameEngine(Clone)").capitalX);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LoggingInWithAWrongPasswordSaysSoAndStaysOnTheLoginScreen()
	{
		Start();
		Register("bob@example.org");
		RunUntil(() => Application.loadedLevel == 2);
		Start();

		Run("type Login/userNameInput bob@example.org", "type Login/passwordInput wrong-password");
		player.Frame();
		Assert.Equal("statusLabel: %%LOGIN_WRONG_PASSWORD", Run("click Login/loginButton", "show Login/statusLabel"));
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void LoggingInReachesTheTownViewWithTheServersTown()
	{
		Start();
		Register("carol@example.org");
		RunUntil(() => Application.loadedLevel == 2);
		Start();

		Run("type Login/userNameInput carol@example.org", "type Login/passwordInput secret123");
		player.Frame();
		Run("click Login/loginButton");
		RunUntil(() => Application.loadedLevel == 3 && Script<TownGameServer>("Landscape").townData.owner_player != 0);

		Town capital = server.World.players[server.World.accounts["carol@example.org"].playerId].capital;
		TownDetails shown = Script<TownGameServer>("Landscape").townData;
		Assert.Equal(new[] { capital.x, capital.y }, new[] { shown.townX, shown.townY });
		Assert.Equal((uint)capital.iron, shown.iron);
		Assert.Equal("buildBlockId=0 buildingType=1 buildingLevel=1 buildingStatus=0 timeRemaining=0",
			Run("field Landscape TownGameServer.townData.buildingSlots.0"));
		Assert.Equal(ViewStates.viewStates.homeTownView, Script<GUIStateManager>("GameEngine(Clone)").state);
		Assert.Empty(Engine.Exceptions);
	}
}
