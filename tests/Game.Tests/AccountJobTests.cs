using UnityEngine;
using Xunit;

// The account and session jobs as a user does them, from the host against the server stand-in.
public class AccountJobTests : JobTest
{
	[Fact]
	public void ANewDeviceLogsInWithAnAccountOfItsOwnAndReachesTheTown()
	{
		Start("dave@device.example", "DEVICE-1");
		RunUntil(InTown);

		StandIn.Account account = server.World.devices["dave@device.example"];
		Assert.Equal(account.playerId, Script<PlayerData>("GameEngine(Clone)").playerId);
		Assert.True(Script<GameEngine>("GameEngine(Clone)").IsMobileOnly());
		Assert.Equal("", Script<GameEngine>("GameEngine(Clone)").emailAddr);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ADeviceAccountNamedFromAnotherDeviceIsRefused()
	{
		// The address is already bound to DEVICE-1, so a start from DEVICE-2 claims a device
		// account that belongs to another device.
		server.World.devices["dave@device.example"] = new StandIn.Account { name = "", password = "" };
		server.World.deviceIds["dave@device.example"] = "DEVICE-1";

		Start("dave@device.example", "DEVICE-2");
		// A fixed wait, since there is no change to wait for; level 0 afterwards means the game
		// never left the level it started in.
		player.Wait(0.5f);

		Assert.Equal("statusLabel: %%LOGIN_PLAYER_NAME_TAKEN", Run("show Login/statusLabel"));
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void RememberMeLogsInByItselfAtTheNextStart()
	{
		Registered("erin@example.org");
		LogIn("erin@example.org", true);

		// This Start passes no credentials, so reaching the town can only come from what the first
		// login stored.
		Start();
		RunUntil(InTown);

		Assert.Equal(server.World.accounts["erin@example.org"].playerId, Script<PlayerData>("GameEngine(Clone)").playerId);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ALostPasswordIsMailedToAKnownAddress()
	{
		Registered("frank@example.org");

		// No mail leaves the process; the request only shows up in the printed text.
		string printed = Console("type Login/userNameInput frank@example.org", "send Login/contextMenu PasswordClicked",
			"send PasswordLostQueryDialog OkPressed");

		Assert.Contains("would mail frank@example.org", printed);
		Assert.Equal("confirmLabel: %%STR_EMAIL_SENT", Run("show PasswordLostQueryDialog/confirmLabel"));
	}

	[Fact]
	public void ALostPasswordForAnUnknownAddressIsRefused()
	{
		Start();

		Run("type Login/userNameInput nobody@example.org", "send Login/contextMenu PasswordClicked", "send PasswordLostQueryDialog OkPressed");

		Assert.Equal("confirmLabel: %%LOGIN_INVALID_EMAIL", Run("show PasswordLostQueryDialog/confirmLabel"));
	}

	[Fact]
	public void TheLoginScreensLinksOpenTheirAddresses()
	{
		Start();

		string printed = Console("send Login/contextMenu TosClicked", "send Login/contextMenu SupportClicked");

		// The \r characters are removed so that the expected text holds under either newline
		// convention.
		Assert.Equal("[OpenURL] %%LINK_TOS\n[OpenURL] mailto:gamesupport@studio.example\n", printed.Replace("\r", ""));
	}

	[Fact]
	public void AnOlderClientThanTheServerTakesIsToldToUpdate()
	{
		server.MinClientVersion = new[] { 1, 0, 1 };
		Start();
		Register("gina@example.org");
		// With this minimum the login must stop in the UpdateRequired state instead of loading the
		// town.
		RunUntil(() => Run("field Login NewLoginScript.state") == "UpdateRequired");

		Assert.Equal("[OpenURL] %%LINK_GOOGLE_PLAY\n", Console("click Login/refreshButton").Replace("\r", ""));
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void TheDeviceAccountIsLinkedToANewEmailAccountFromTheSettings()
	{
		Start("hal@device.example", "DEVICE-H");
		RunUntil(InTown);

		Run("click OpenSettingsDialogButton", "click subFilterTable/2", "send account CreateNew", "type account/emailInput hal@example.org",
			"type account/pwdInput secret123", "type account/pwd2Input secret123", "send account CreateAccount");

		Assert.Equal("currentEmailLabel: hal@example.org", Run("show account/currentEmailLabel"));
		// The new address account must carry the same player as the device account, so the player
		// the client holds does not change.
		Assert.Equal(server.World.accounts["hal@example.org"].playerId, Script<PlayerData>("GameEngine(Clone)").playerId);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LoggingOutFromTheSettingsEndsTheSessionAndShowsTheLoginScreen()
	{
		Registered("ivy@example.org");
		LogIn("ivy@example.org");

		Run("click OpenSettingsDialogButton", "click logOutButton");
		RunUntil(() => Application.loadedLevel == 0);

		// No session cookie is left on the server, and the LogIn that follows shows the account
		// can still enter.
		Assert.Empty(server.World.gameCookies);
		LogIn("ivy@example.org");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheBackKeyOffersToLogOut()
	{
		Registered("jack@example.org");
		LogIn("jack@example.org");

		// A new player's town opens with the missions' introduction, which the back key closes first.
		Run("key Escape", "key Escape", "send logOutDialog(Clone) LogoutPressed");
		RunUntil(() => Application.loadedLevel == 0);

		LogIn("jack@example.org");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheLogoutButtonGoesBackToTheLoginScreen()
	{
		Registered("kim@example.org");
		LogIn("kim@example.org");

		Run("click LogoutOSD");
		RunUntil(() => Application.loadedLevel == 0);

		LogIn("kim@example.org");
		Assert.Empty(Engine.Exceptions);
	}
}
