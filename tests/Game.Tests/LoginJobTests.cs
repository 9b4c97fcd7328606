/*
 * Checks registration and login through the client's login screen against the server's World
 * state: the player that gets made, the refusal of a wrong password, and the town view that is
 * loaded with the server's capital data.
 */
using UnityEngine;
using Xunit;
using Town = StandIn.Town;

// The login job as a user does it, through the host's scene building and commands, against the server
// stand-in on free loopback ports.
public class LoginJobTests : JobTest
{
	[Fact]
	public void RegisteringANewAccountMakesItsPlayerAndShowsTheIntro()
	{
		Start();
		Register("alice@example.org");
		RunUntil(() => Application.loadedLevel == 2);

		// The client's playerId is used to look the player up in the server, which ties the
		// client's view to the server record.
		StandIn.Player made = server.World.players[Script<PlayerData>("GameEngine(Clone)").playerId];
		Assert.Equal("alice@example.org", made.account.name);
		Assert.Equal(made.capital.x, Script<PlayerData>("GameEngine(Clone)").capitalX);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LoggingInWithAWrongPasswordSaysSoAndStaysOnTheLoginScreen()
	{
		Registered("bob@example.org");

		Run("type Login/userNameInput bob@example.org", "type Login/passwordInput wrong-password");
		// A frame passes after typing so the inputs hold their text before the login click reads
		// them.
		player.Frame();
		Assert.Equal("statusLabel: %%LOGIN_WRONG_PASSWORD", Run("click Login/loginButton", "show Login/statusLabel"));
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void LoggingInReachesTheTownViewWithTheServersTown()
	{
		Registered("carol@example.org");

		LogIn("carol@example.org");

		Town capital = server.World.players[server.World.accounts["carol@example.org"].playerId].capital;
		TownDetails shown = Script<TownGameServer>("Landscape").townData;
		Assert.Equal(new[] { capital.x, capital.y }, new[] { shown.townX, shown.townY });
		Assert.Equal((uint)capital.iron, shown.iron);
		// Slot 0 of the shown town is compared field by field with the text dump of the client's
		// building slot.
		Assert.Equal("buildBlockId=0 buildingType=1 buildingLevel=1 buildingStatus=0 timeRemaining=0",
			Run("field Landscape TownGameServer.townData.buildingSlots.0"));
		Assert.Equal(ViewStates.viewStates.homeTownView, Script<GUIStateManager>("GameEngine(Clone)").state);
		Assert.Empty(Engine.Exceptions);
	}
}
