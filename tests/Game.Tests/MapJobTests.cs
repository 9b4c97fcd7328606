using GameEngineLib;
using StandIn;
using UnityEngine;
using Xunit;
using Player = StandIn.Player;
using Town = StandIn.Town;

// The world map jobs as a user does them, from the host against the server stand-in. The other player,
// and where its town stands, are made through the stand-in's state.
public class MapJobTests : JobTest
{
	/// <summary>
	/// The user's capital, set by OnTheMap or directly by a test. TileName(mine) and the coordinate
	/// checks read it, so it must be set before they run.
	/// </summary>
	Town mine;

	/// <summary>Registers and logs in the user, with another player made in the stand-in's state, and opens the map.</summary>
	Player OnTheMap(string email)
	{
		// The other player is made with the display name Zed, which later assertions expect in
		// labels. Its account name is built from the email, so each test gets its own account.
		Player other = server.World.NewPlayer(new Account { name = "other-" + email }, "Zed");
		mine = InTownWith(email);
		Run("click GoToMapOSD");
		// Waits for scene index 4 and for the user's own tile to exist, so the caller can look up
		// tiles without racing the map load.
		RunUntil(() => Application.loadedLevel == 4 && GameObject.Find(TileName(mine)) != null);
		return other;
	}

	static string TileName(Town town)
	{
		// For example, a town at (12, 30) gives "town_12_30". GameObject.Find looks tiles up by
		// this name, so the town's x and y must already hold its current tile.
		return "town_" + town.x + "_" + town.y;
	}

	/// <summary>Moves a town to another tile of the stand-in's map.</summary>
	void Move(Town town, int x, int y)
	{
		// The towns table is keyed by x * g_WORLD_MAP_MAX_Y + y. The old key is removed while x
		// and y still hold the old tile, because afterwards it could no longer be computed. For
		// example, (10, 5) is keyed 10 * g_WORLD_MAP_MAX_Y + 5.
		server.World.towns.Remove(town.x * (int)EnumGlobalIds.g_WORLD_MAP_MAX_Y + town.y);
		town.x = (ushort)x;
		town.y = (ushort)y;
		server.World.towns[x * (int)EnumGlobalIds.g_WORLD_MAP_MAX_Y + y] = town;
	}

	[Fact]
	public void TheMapShowsTheTownsAroundMineAndADragFetchesTheNextOnes()
	{
		Town far = OnTheMap("amy@example.org").capital;
		// Puts the other player's capital 45 tiles east of the user's town on the same row, so its
		// tile is not among those loaded at first, as the Null check below confirms.
		Move(far, mine.x + 45, mine.y);
		// The first camp, at g_NPC_UID_START, is expected near enough to be loaded with the first
		// view.
		Town near = server.World.npcs[(uint)EnumGlobalIds.g_NPC_UID_START].capital;

		// The user's own tile is labelled with the owner's player name, looked up as account, then
		// playerId, then player.
		Assert.Equal(server.World.players[server.World.accounts["amy@example.org"].playerId].name,
			Script<CityBehaviour>(TileName(mine)).cityXYLabel.text);
		Assert.NotNull(GameObject.Find(TileName(near)));
		Assert.Null(GameObject.Find(TileName(far)));

		// Each drag goes from screen x 1000 to 24 along y 384, scrolling the view horizontally.
		// Three drags bring the far town's tile into range, and RunUntil waits for the fetched
		// tiles to appear.
		Run("drag 1000 384 24 384", "drag 1000 384 24 384", "drag 1000 384 24 384");
		RunUntil(() => GameObject.Find(TileName(far)) != null);
		Assert.Equal("Zed", Script<CityBehaviour>(TileName(far)).cityXYLabel.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheMapOpenedAgainShowsItsTowns()
	{
		Town other = OnTheMap("hal@example.org").capital;
		// Going back to the town and opening the map again checks that the tiles are rebuilt, not
		// just kept from the first visit.
		Run("click GoToTownOSD");
		RunUntil(InTown);
		Run("click GoToMapOSD");
		RunUntil(() => Application.loadedLevel == 4 && GameObject.Find(TileName(other)) != null);

		// Waits one step before clicking so the reopened tile can take the click.
		Run("wait 1", "send " + TileName(other) + " OnObjectClicked");
		RunUntil(() => Run("show mapTownDialog(Clone)/townNameLabel") == "townNameLabel: Zed");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TypedCoordinatesAndAFavouriteMoveTheMapButNotOffIt()
	{
		Town far = OnTheMap("bob@example.org").capital;
		Move(far, 900, 900);

		Run("type Coordinate_input_x 900", "type Coordinate_input_y 900", "click CenterCameraToCoordinate/button");
		RunUntil(() => GameObject.Find(TileName(far)) != null);
		// The camera centres on the middle of a tile, so typed x 900 gives 900.5.
		Assert.Equal(900.5f, Host.Player.Find("cameraGroundCenter").transform.position.x);

		// Only x changes to 1500, so the target is tile (1500, 900). After a one-step wait no tile
		// of that name exists.
		Run("type Coordinate_input_x 1500", "click CenterCameraToCoordinate/button");
		player.Wait(1);
		Assert.Null(GameObject.Find("town_1500_900"));

		// The favourites row for the user's town moves the camera back to the middle of its tile
		// and writes the coordinate back into the input field.
		Run("click FavoritesDialog/myTable/listRowPrefab(Clone)");
		Assert.Equal(mine.x + 0.5f, Host.Player.Find("cameraGroundCenter").transform.position.x);
		Assert.Equal(mine.x.ToString(), Script<UIInput>("Coordinate_input_x").text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ATownsInfoShowsItsOwnerAndWhatMayBeDoneThere()
	{
		Town other = OnTheMap("cat@example.org").capital;
		Town camp = server.World.npcs[(uint)EnumGlobalIds.g_NPC_UID_START].capital;
		RunUntil(() => GameObject.Find(TileName(other)) != null);

		Run("send " + TileName(other) + " OnObjectClicked");
		RunUntil(() => Run("show mapTownDialog(Clone)/townPopulationLabel") == "townPopulationLabel: " + other.BuildingsFood());
		RunUntil(() => Run("show mapTownDialog(Clone)/townNameLabel") == "townNameLabel: Zed");
		Assert.True(Host.Player.Find("mapTownDialog(Clone)/sendResourcesButton").activeSelf);

		// A camp is shown under the bandit-village name and offers no resource sending.
		Run("send " + TileName(camp) + " OnObjectClicked");
		Assert.Equal("townNameLabel: %%NAME_BANDIT_VILLAGE", Run("show mapTownDialog(Clone)/townNameLabel"));
		Assert.False(Host.Player.Find("mapTownDialog(Clone)/sendResourcesButton").activeSelf);

		// For the user's own town, the message button turns into a show-village button and
		// scouting is hidden.
		Run("send " + TileName(mine) + " OnObjectClicked");
		Assert.Equal("buttonLabel: %%MENUITEM_SHOW_VILLAGE", Run("show mapTownDialog(Clone)/messageButton/buttonLabel"));
		Assert.False(Host.Player.Find("mapTownDialog(Clone)/scoutButton").activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnotherPlayersTownAfterMineOffersAMessageAndResources()
	{
		Town other = OnTheMap("dot@example.org").capital;
		RunUntil(() => GameObject.Find(TileName(other)) != null);

		// Clicking the user's own town first and then another player's checks that the reused
		// dialog brings back the buttons it hid for the own town.
		Run("send " + TileName(mine) + " OnObjectClicked", "send " + TileName(other) + " OnObjectClicked");
		Assert.True(Host.Player.Find("mapTownDialog(Clone)/sendResourcesButton").activeSelf);
		Run("click mapTownDialog(Clone)/messageButton");
		RunUntil(() => GameObject.Find("messagingPrefab(Clone)") != null);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The other player's town with a warehouse and a garrison, which the scout bird marks, and soldiers.</summary>
	Town Defended(Player other)
	{
		// Slots 3 and 4 are where the scout test below touches Block3 and Block4 targets. The
		// warehouse is what StashCapacity accounts for in the expected lumber, and the 7 footmen
		// are what the units grid must show.
		other.capital.buildings.Add(new Building { slot = 3, type = (byte)EnumBuildingIds.g_TOWN_BUILDING_WAREHOUSE, level = 1 });
		other.capital.buildings.Add(new Building { slot = 4, type = (byte)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS, level = 1 });
		other.capital.soldiers[(int)EnumCharacterClassIds.g_TYPE_FOOTMAN] = 7;
		return other.capital;
	}

	[Fact]
	public void TheScoutBirdMarksAPlayersTownAndItsReportShowsWhatItHolds()
	{
		Town other = Defended(OnTheMap("dan@example.org"));
		// Mana before scouting, so the exact spell cost can be checked afterwards.
		uint mana = server.World.Mana(mine.owner);
		Time.timeScale = 4;

		Run("send " + TileName(other) + " OnObjectClicked", "click mapTownDialog(Clone)/scoutButton");
		RunUntil(() => Application.loadedLevel == 3 && Run("field ScoutBird ScoutBirdMoveScript.moveBird") == "True");
		// The bird's collider is touched on both marked slots' targets, in the order the buildings
		// were added.
		Run("touch ScoutBird/pointCollider Block3/scoutTargetPrefab(Clone)", "touch ScoutBird/pointCollider Block4/scoutTargetPrefab(Clone)");
		RunUntil(() => GameObject.Find("scoutReportPrefab(Clone)") != null && Run("show scoutDetailsElement/lumberLabel") != "lumberLabel:");

		// The expected cost is the Scouting row's entry at column 1 of the spell attribute table.
		Assert.Equal(mana - new SharedConstantsSpellAttributes().SpellAttributes[(int)EnumSpellGroups.Scouting, 1], server.World.Mana(mine.owner));
		// The report shows lumber at the current tick minus what the warehouse stash hides.
		Assert.Equal("lumberLabel: " + (other.Amount(other.lumber, EnumBuildingIds.g_TOWN_BUILDING_LUMBER, server.World.Ticks()) - other.StashCapacity()),
			Run("show scoutDetailsElement/lumberLabel"));
		Assert.Contains("unitCountLabel: 7", Run("show scoutDetailsElement/unitsGrid"));

		Run("send scoutReportPrefab(Clone) CloseDialog");
		RunUntil(() => Application.loadedLevel == 4);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ACampIsScoutedFromTheMapIntoTheInboxButNotWithoutMana()
	{
		OnTheMap("eva@example.org");
		Town camp = server.World.npcs[(uint)EnumGlobalIds.g_NPC_UID_START].capital;

		Run("send " + TileName(camp) + " OnObjectClicked", "click mapTownDialog(Clone)/scoutButton");
		RunUntil(() => Script<GameEngine>("GameEngine(Clone)").InboxMessages().Exists(header => header.reportType == (byte)EnumReportTypes.g_REPORT_TOWN_SCOUT));
		// The camp's scout report stores soldier counts under "sol" as a list of boxed values.
		// They are converted to uint to compare against camp.soldiers.
		Assert.Equal(camp.soldiers, ((System.Collections.Generic.List<object>)mine.owner.reports[0].details["sol"]).ConvertAll(count => (uint)count));

		mine.owner.mana = 0;
		mine.owner.manaAt = server.World.Ticks();
		Run("click GoToMapOSD");
		// Asks the client to refetch player data, so its mana shows the zero set above before the
		// scout button is tried.
		Script<GameEngine>("GameEngine(Clone)").GetPlayerData();
		RunUntil(() => Script<PlayerData>("GameEngine(Clone)").mana == 0);
		Run("send " + TileName(camp) + " OnObjectClicked");
		Assert.Equal("error: scoutButton is disabled", Run("click mapTownDialog(Clone)/scoutButton"));
	}

	[Fact]
	public void TheOwnersCardsShowThePlayerAndItsCoalitionWhoseTownsCanBeHighlighted()
	{
		// This test sets up the other player itself, so that the Knights coalition is founded
		// before the user logs in.
		Player other = server.World.NewPlayer(new Account { name = "other-fay" }, "Zed");
		Founded("Knights", other);
		mine = InTownWith("fay@example.org");
		Run("click GoToMapOSD");
		RunUntil(() => Application.loadedLevel == 4 && GameObject.Find(TileName(other.capital)) != null);

		Run("send " + TileName(other.capital) + " OnObjectClicked");
		RunUntil(() => Run("show mapTownDialog(Clone)/ownerCoalitionLabel") == "ownerCoalitionLabel: Knights");
		Run("send mapTownDialog(Clone) PlayerNameClicked");
		RunUntil(() => Run("show playerCardPrefab(Clone)/coalitionValue") == "coalitionValue: Knights");
		Assert.Equal("nameValue: Zed", Run("show playerCardPrefab(Clone)/nameValue"));
		Assert.Equal("rankValue: 1", Run("show playerCardPrefab(Clone)/rankValue"));

		Run("send mapTownDialog(Clone) CoalitionNameClicked");
		RunUntil(() => Run("show coalitionCardPrefab(Clone)/leaderValue") == "leaderValue: Zed");
		Assert.Equal("membValue: 1", Run("show coalitionCardPrefab(Clone)/membValue"));

		CityBehaviour town = Script<CityBehaviour>(TileName(other.capital));
		Assert.False(town.coalitionHighlightCityIndicator.activeSelf);
		// The highlight indicator is off until the coalition card's toggle is sent, then it turns
		// on at once, with no wait.
		Run("send coalitionCardPrefab(Clone) ToggleHighlight");
		Assert.True(town.coalitionHighlightCityIndicator.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ResourcesSentToATownArriveByCaravanButNotMoreThanTheTownHolds()
	{
		Town other = server.World.NewPlayer(new Account { name = "other-gil" }, "Zed").capital;
		// Triples of slot, building type and level: builders house in slot 2, warehouse level 2 in
		// slot 3, market place in slot 4. The test waits below for the market to yield one
		// caravan.
		mine = InTownWith("gil@example.org", 2, (int)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE, 1,
			3, (int)EnumBuildingIds.g_TOWN_BUILDING_WAREHOUSE, 2, 4, (int)EnumBuildingIds.g_TOWN_BUILDING_MARKET_PLACE, 1);
		server.World.timeScale = 1000;
		// Emptying the target's lumber makes the arrival measurable.
		other.lumber = 0;
		RunUntil(() => Script<GameEngine>("GameEngine(Clone)").TradeEngine().maxCaravans == 1);
		Run("click GoToMapOSD");
		RunUntil(() => Application.loadedLevel == 4 && GameObject.Find(TileName(other)) != null);
		Run("send " + TileName(other) + " OnObjectClicked", "click mapTownDialog(Clone)/sendResourcesButton");

		// 5000 lumber is more than the town can send, so the dialog shows the no-resources error
		// and the send button refuses.
		Run("type sendResourcesDialog(Clone)/lumberInput 5000");
		RunUntil(() => Run("show sendResourcesDialog(Clone)/errorLabel") == "errorLabel: %%ERR_NO_RESOURCES");
		Assert.Equal("error: sendResourcesButton is disabled", Run("click sendResourcesDialog(Clone)/sendResourcesButton"));

		Run("type sendResourcesDialog(Clone)/lumberInput 300");
		RunUntil(() => Script<UIButton>("sendResourcesDialog(Clone)/sendResourcesButton").isEnabled);
		// Clearing the field must disable the button again, and typing 300 must re-enable it, so
		// the state follows each edit.
		Run("type sendResourcesDialog(Clone)/lumberInput");
		RunUntil(() => !Script<UIButton>("sendResourcesDialog(Clone)/sendResourcesButton").isEnabled);
		Run("type sendResourcesDialog(Clone)/lumberInput 300");
		RunUntil(() => Script<UIButton>("sendResourcesDialog(Clone)/sendResourcesButton").isEnabled);
		Run("send sendResourcesDialog(Clone) SendResources");
		RunUntil(() => other.owner.reports.Exists(report => report.type == (byte)EnumReportTypes.g_REPORT_TRADE));
		// The check is >= rather than equal because the target town may produce lumber of its own
		// while the caravan travels.
		Assert.True(other.lumber >= 300);
		RunUntil(() => Script<GameEngine>("GameEngine(Clone)").InboxMessages().Exists(header => header.reportType == (byte)EnumReportTypes.g_REPORT_TRADE));
		Assert.Empty(Engine.Exceptions);
	}
}
