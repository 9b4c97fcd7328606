/*
 * Covers settings and profile actions through the client, such as player and town renaming, the
 * description, language, time format, sound, cache clearing, the building-info toggle, the
 * warcaster's look and walking, and the debug panel. Me looks up the server's player record by the
 * client's playerId, so checks can compare what the client shows with what the server stored.
 * InTownAs registers, logs in and opens the settings dialog. Most tests need that before they
 * touch a settings control.
 */
using UnityEngine;
using Xunit;

// The profile and settings jobs as a user does them, from the host against the server stand-in.
public class ProfileJobTests : JobTest
{
	StandIn.Player Me()
	{
		// Resolves the server-side player through the id the client received at login.
		return server.World.players[Script<PlayerData>("GameEngine(Clone)").playerId];
	}

	void InTownAs(string email)
	{
		Registered(email);
		LogIn(email);
		Run("click OpenSettingsDialogButton");
	}

	void RunUntilAnswered()
	{
		// Used where the expected outcome is that nothing changes, so there is no condition to
		// poll. It waits half a second instead.
		player.Wait(0.5f);
	}

	[Fact]
	public void RenamingThePlayerInTheSettingsShowsTheNewName()
	{
		InTownAs("mia@example.org");

		Run("type playerNameInput Mia", "submit playerNameInput");
		RunUntil(() => Script<PlayerData>("GameEngine(Clone)").playerName == "Mia");

		Assert.Equal("Mia", Me().name);
		// After a successful rename the info label shows the name-change notice key.
		Assert.Equal("playerNameChangeInfo: %%NAME_CHANGE_INFO", Run("show playerNameChangeInfo"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ANameAnotherPlayerHasIsRefused()
	{
		InTownAs("noah@example.org");
		// The name is taken by a second player made directly in the World after the user's login.
		server.World.NewPlayer(new StandIn.Account { name = "other@example.org" }, "Taken");

		Run("type playerNameInput Taken", "submit playerNameInput");
		RunUntilAnswered();

		Assert.Equal("playerNameChangeInfo: %%LOGIN_PLAYER_NAME_TAKEN", Run("show playerNameChangeInfo"));
		Assert.NotEqual("Taken", Me().name);
	}

	[Fact]
	public void AnEmptyNameIsNotSent()
	{
		InTownAs("olga@example.org");
		string name = Me().name;

		// An empty name is submitted. Both the client's and the server's name must stay as they
		// were.
		Run("type playerNameInput", "submit playerNameInput");
		RunUntilAnswered();

		Assert.Equal(name, Script<PlayerData>("GameEngine(Clone)").playerName);
		Assert.Equal(name, Me().name);
	}

	[Fact]
	public void ClosingTheGuiTourWithTheGeneratedNameAsksForANewOne()
	{
		Registered("pia@example.org");
		LogIn("pia@example.org");

		// Closing the GUI tour while the player still has its generated name opens the rename
		// dialog, which is filled in and confirmed.
		Run("click GUIIntroDialogOSD/guiButton", "send guiIntroDialog(Clone) CloseIntro", "type renamePlayerDialog(Clone)/nameInput Pia",
			"send renamePlayerDialog(Clone) ChangePlayerName");
		RunUntil(() => Script<PlayerData>("GameEngine(Clone)").playerName == "Pia");
		player.Frame();

		// The dump holds only the panel itself, so no dialog is left open in the centre panel.
		Assert.Equal("centerPanel [UIPanel]", Run("tree centerPanel"));
		Assert.Equal("Pia", Me().name);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RenamingMyTownShowsTheNewNameInItsTitle()
	{
		InTownAs("quinn@example.org");

		Run("type townNameInput Riverton", "submit townNameInput");
		RunUntil(() => Run("show TownTitleOSD/labelTownName") == "labelTownName: Riverton");

		Assert.Equal("Riverton", Me().capital.name);
	}

	[Fact]
	public void MyDescriptionIsKeptAndShownAgain()
	{
		InTownAs("rosa@example.org");

		Run("type descriptionValue Hello from the hills", "submit descriptionValue");
		RunUntilAnswered();
		Start();
		LogIn("rosa@example.org");
		Run("click OpenSettingsDialogButton");
		// The description is read back after a restart and a new login, so it must come from the
		// server.
		RunUntil(() => Run("show descriptionValue") == "descriptionValue/label: Hello from the hills");

		Assert.NotEmpty(Me().description);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheChosenLanguageIsReadAtTheNextStart()
	{
		InTownAs("sam@example.org");

		Run("pick languagePopup Suomi");
		// The in-process language is switched back before Start, so FI after the restart can only
		// come from the saved choice.
		Language.SwitchLanguage("EN");
		Start();

		Assert.Equal("FI", LanguageWrapper.GetCurrentLanguage());
		// English is set again so later tests read English text.
		Language.SwitchLanguage("EN");
	}

	[Fact]
	public void TimeFormatSoundAndCacheSettingsTakeEffect()
	{
		InTownAs("tess@example.org");

		Run("check tf2Check true", "check sfxBox false");
		// Checking tf2 selects the day-first 24-hour format and unchecks tf1.
		Assert.Equal("d.M HH:mm", LanguageWrapper.currentTimeFormat);
		Assert.Equal("False", Run("field tf1Check UICheckbox.isChecked"));
		Assert.Equal("0", Run("field GameEngine(Clone) AudioManager.audioSource.volume"));

		Run("send settingsContent ClearMessageCache");
		// Clearing the message cache also brings back the default sfx setting and the default time
		// format, as these asserts show.
		Assert.Equal(1, PlayerPrefs.GetInt("sfx", 1));
		Assert.Equal("M/dd h:mm tt", LanguageWrapper.currentTimeFormat);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheBuildingInfoButtonShowsAndHidesTheLevelLabels()
	{
		Registered("vic@example.org");
		LogIn("vic@example.org");

		Run("click BuildingBoxInfoChanger");
		Assert.Equal("True", Run("field _3dGuiPanel/buildingInfoBox(Clone)/levelParent Transform.gameObject.activeSelf"));
		Assert.Equal("levelLabel: 1", Run("show _3dGuiPanel/buildingInfoBox(Clone)/levelLabel"));

		Run("click BuildingBoxInfoChanger");
		Assert.Equal("False", Run("field _3dGuiPanel/buildingInfoBox(Clone)/levelParent Transform.gameObject.activeSelf"));
		// Hiding the labels saves 0 under buildingInfoStatus.
		Assert.Equal(0, PlayerPrefs.GetInt("buildingInfoStatus"));
	}

	void OpenWizardTower()
	{
		// Block0 is the building that opens the warcaster details grid used by the two tests
		// below.
		Run("send Block0 OnObjectClicked");
		RunUntil(() => Run("tree actionGrid").Contains("HeroDetailsElement"));
	}

	[Fact]
	public void MyWarcastersLookIsSavedAndShownAgain()
	{
		Registered("wes@example.org");
		LogIn("wes@example.org");
		OpenWizardTower();

		Run("click actionGrid/UIGrid/1/ButtonInitScript");
		RunUntil(() => Run("show modificationDialog(Clone)/charNameLabel") == "charNameLabel: " + Me().name);
		Run("send modificationDialog(Clone) FemalePressed", "send modificationDialog(Clone) CloseDialog");
		RunUntilAnswered();
		// Choosing the female look stores "'21':1" in the player's mod string on the server.
		Assert.Contains("'21':1", Me().mod);

		Run("click actionGrid/UIGrid/1/ButtonInitScript");
		// Reopening the dialog reads the saved look back, so male is no longer selected.
		RunUntil(() => Run("field modificationDialog(Clone) CharacterModDialogScript.maleSelected") == "False");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MyWarcasterWalksWhereTheStickPoints()
	{
		Registered("xia@example.org");
		LogIn("xia@example.org");
		OpenWizardTower();

		Run("click actionGrid/UIGrid/2/ButtonInitScript");
		RunUntil(() => GameEngine.warcasterUnderControl);
		Run("key UpArrow 0.5");

		Assert.NotNull(Script<GameEngine>("GameEngine(Clone)").joystickInstance);
		// Holding the up arrow for half a second moves the warcaster more than one unit along z.
		Assert.True(Script<CasterController>("warcater_walkablePrefab(Clone)").transform.position.z > 1f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheDebugPanelShowsTheLatencyAndTheErrors()
	{
		InTownAs("uma@example.org");

		Run("send settingsPrefab(Clone) DebugPressed");

		Assert.EndsWith("ms", Run("show debugContent/lantecyValue"));
		System.Collections.Generic.List<string> errors = Script<GameEngine>("GameEngine(Clone)").errorMessages;
		// The error label shows the no-errors key when the client's error list is empty, and
		// otherwise the first error.
		Assert.Contains(errors.Count == 0 ? "%%TITLE_ERROR_MSG_NO_ERRORS" : errors[0], Run("show debugContent/errorMsgValue"));
		Assert.Empty(Engine.Exceptions);
	}
}
