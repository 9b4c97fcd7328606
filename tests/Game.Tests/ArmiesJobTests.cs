/*
 * Each test drives the game as a user would, through the host player's click, send, type and show
 * commands. It then waits with RunUntil until the scene or server.World reaches the expected
 * point, and asserts on armies, soldiers, reports and Engine.Exceptions. ReadyToSend writes the
 * towns, soldiers and hero straight into server.World, logs in and opens the map. Send then works
 * the town dialog and troop selector, so it needs the other town that ReadyToSend stored first.
 */
using System.Linq;
using GameEngineLib;
using StandIn;
using UnityEngine;
using Xunit;
using Player = StandIn.Player;
using Town = StandIn.Town;

// The jobs of armies on the move as a user does them, from the host against the server stand-in. The
// troops they start from, and the other player with its town, are made through the stand-in's state.
public class ArmiesJobTests : JobTest
{
	/// <summary>
	/// The spearman class id is used both to index each town's soldiers and as the argument of the
	/// troop selector commands.
	/// </summary>
	const int Spearman = (int)EnumHeroClassIds.g_HERO_CLASS_SPEARMAN;
	/// <summary>
	/// Set by ReadyToSend; Send and the assertions read these, so every test calls ReadyToSend
	/// first.
	/// </summary>
	Town mine;
	Town other;

	/// <summary>My town with a garrison, spearmen and a hero, the other player's town with a few spearmen, and the map open on it.</summary>
	void ReadyToSend(string email, uint spearmen = 20, uint defenders = 2, Town target = null)
	{
		// With no target given, a new player is made whose account name comes from the email, so
		// each test gets its own opponent. The defenders are set in either case.
		other = target ?? server.World.NewPlayer(new Account { name = "other-" + email }, "Zed").capital;
		other.soldiers[Spearman] = defenders;
		// Triples of slot, type and level: a builders' house at level 1 in slot 2, and barracks at
		// level 3 in slot 4.
		mine = InTownWith(email, 2, (int)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE, 1, 4, (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS, 3);
		mine.soldiers[Spearman] = spearmen;
		// The hero has id 0, which is the id that Send presses with "HeroPressed 0".
		mine.owner.heroes.Add(new Hero { id = 0, classId = Spearman, level = 1, hitPoints = 8, hitPointsMax = 8, home = mine, name = "Wendel" });
		// Raised from the 60 that InTownWith set, so the armies' trips end within RunUntil's
		// 20-second limit.
		server.World.timeScale = 1000;
		Script<HeroEngine>("GameEngine(Clone)").RefreshHeroesAndSoldiers();
		// Waits until the hero engine counts every spearman as idle, so the selector's SelectAll
		// picks all of them.
		RunUntil(() => Script<HeroEngine>("GameEngine(Clone)").GetCurrentIdleSoldiersByClass(Spearman) == spearmen);
		Run("click GoToMapOSD");
		// Level 4 is the map. The target's town object is named by its coordinates, so the wait
		// lasts until that object exists.
		RunUntil(() => Application.loadedLevel == 4 && GameObject.Find("town_" + other.x + "_" + other.y) != null);
	}

	/// <summary>Picks the hero and every spearman in the troop selector the button opens, and sends them.</summary>
	void Send(string button, bool hero = true)
	{
		// Sends OnObjectClicked the way the map's click detection does, then presses the chosen
		// button in the town dialog.
		Run("send town_" + other.x + "_" + other.y + " OnObjectClicked", "click mapTownDialog(Clone)/" + button);
		if (hero)
		{
			// The hero list fills in over later frames; pressing before an item appears would
			// select nothing.
			RunUntil(() => GameObject.Find("heroListItem(Clone)") != null);
			Run("send troopSelectorDialog(Clone) HeroPressed 0");
		}
		Run("send troopSelectorDialog(Clone) UnitPlatePressed " + Spearman, "send troopSlider SelectAll", "send troopSelectorDialog(Clone) SendTroops");
	}

	/// <summary>
	/// True once the game engine's inbox holds a header of the given report type.
	/// </summary>
	static bool InInbox(EnumReportTypes type)
	{
		return Script<GameEngine>("GameEngine(Clone)").InboxMessages().Exists(header => header.reportType == (byte)type);
	}

	[Fact]
	public void AnAttackFightsTheTownAndItsSurvivorsComeHome()
	{
		ReadyToSend("abe@example.org");

		Send("attackButton");
		RunUntil(() => server.World.armies.Count == 1);
		// Every spearman has left the town with the army.
		Assert.Equal(0u, mine.soldiers[Spearman]);
		Assert.Contains(other.owner.reports, report => report.type == (byte)EnumReportTypes.g_REPORT_INCOMING_ATTACK);
		RunUntil(() => InInbox(EnumReportTypes.g_REPORT_BATTLE_ATTACK) && server.World.armies.Count == 0);

		Assert.Equal(0u, other.soldiers[Spearman]);
		// Survivors came home: at least one, and fewer than the 20 that were sent.
		Assert.InRange(mine.soldiers[Spearman], 1u, 19u);
		Assert.Equal(1, other.owner.reports.Count(report => report.type == (byte)EnumReportTypes.g_REPORT_BATTLE_DEFEND));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ALostAttackLeavesTheHeroInAComaAndNobodyCannotBeSent()
	{
		ReadyToSend("bea@example.org", spearmen: 1, defenders: 50);

		Send("attackButton");
		RunUntil(() => InInbox(EnumReportTypes.g_REPORT_BATTLE_ATTACK) && server.World.armies.Count == 0);
		Assert.Equal((byte)EnumHeroStateIds.g_HERO_STATE_INJURED, mine.owner.heroes[0].state);
		Assert.Equal(0u, mine.soldiers[Spearman]);

		// A second attack with no hero and no soldiers left; after a one-second wait the world
		// still holds no army.
		Run("send town_" + other.x + "_" + other.y + " OnObjectClicked", "click mapTownDialog(Clone)/attackButton", "send troopSelectorDialog(Clone) SendTroops");
		player.Wait(1);
		Assert.Empty(server.World.armies);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ARaidCarriesLootHome()
	{
		ReadyToSend("cal@example.org");
		// Lumber is zeroed so that the lumber found after the raid comes from the loot.
		mine.lumber = 0;

		Send("robButton");
		RunUntil(() => InInbox(EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK) && server.World.armies.Count == 0);

		// The loot is the first entry of the raid report's "lol" detail list, read as a uint.
		uint loot = (uint)((System.Collections.Generic.List<object>)mine.owner.reports.Find(report => report.type == (byte)EnumReportTypes.g_REPORT_BATTLE_RAID_ATTACK).details["lol"])[0];
		Assert.True(loot > 0 && mine.lumber >= loot);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ReinforcementsStayInTheOtherTownAndTheMovingArmyIsCountedDown()
	{
		ReadyToSend("dot@example.org");

		Send("reinforceButton");
		// The countdown list shows the moving army under the target player's name.
		RunUntil(() => Run("show GlobalCountDownOSD").Contains("namelabel: Zed"));
		// The reinforcements stay in server.World as an idle army rather than going home.
		RunUntil(() => server.World.armies.Count == 1 && server.World.armies[0].state == (byte)EnumArmyStateIds.g_ARMY_STATE_IDLE);

		Assert.Contains(other.owner.reports, report => report.type == (byte)EnumReportTypes.g_REPORT_INCOMING_REINFORCEMENTS);
		Assert.Contains(mine.owner.reports, report => report.type == (byte)EnumReportTypes.g_REPORT_REINFORCEMENTS_ARRIVED);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheHiddenCountdownListComesBackInPlaceWhenAnArmyArrivesMeanwhile()
	{
		ReadyToSend("dan@example.org");
		// At timeScale 1 the first army is still on the road when the second one is sent, so the
		// list holds two entries.
		server.World.timeScale = 1;
		Send("reinforceButton");
		RunUntil(() => server.World.armies.Count == 1);
		server.World.timeScale = 1000;
		// The first send took every spearman; the soldiers are refilled, and the second send goes
		// without the hero, who is away.
		mine.soldiers[Spearman] = 20;
		Script<HeroEngine>("GameEngine(Clone)").RefreshHeroesAndSoldiers();
		RunUntil(() => Script<HeroEngine>("GameEngine(Clone)").GetCurrentIdleSoldiersByClass(Spearman) == 20);
		Send("reinforceButton", hero: false);
		GlobalCountDownOSD countdown = Script<GlobalCountDownOSD>("GlobalCountDownOSD");
		RunUntil(() => countdown.CurrentItemCount() == 2);

		// A high scroll speed lets the hide and show movements finish within a few frames.
		countdown.scrollSpeed = 1000;
		float shown = countdown.container.transform.localPosition.y;
		Run("send GlobalCountDownOSD ToggleHide");
		// The list counts as hidden once its container has moved above the shown height.
		RunUntil(() => countdown.container.transform.localPosition.y > shown);
		// One army arrives while the list is hidden.
		RunUntil(() => countdown.CurrentItemCount() == 1);
		Run("send GlobalCountDownOSD ToggleHide");
		// Shown again means the container is back within 0.01 of its first height.
		RunUntil(() => System.Math.Abs(countdown.container.transform.localPosition.y - shown) < 0.01f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheAttackedPlayerSeesTheAttackComing()
	{
		Registered("gus@example.org");
		ReadyToSend("fox@example.org", target: Capital("gus@example.org"));
		// Slows the world so the attack is still under way while the attacked user logs in.
		server.World.timeScale = 1;
		Send("attackButton", hero: false);
		RunUntil(() => server.World.armies.Count == 1);

		// Restarts the game as a new player session, then logs in as the attacked user.
		Start();
		LogIn("gus@example.org");
		RunUntil(() => Run("show GlobalCountDownOSD").Contains("namelabel: " + mine.owner.name));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HeroesSentOnASharedMissionTakeItForwardAndComeHome()
	{
		ReadyToSend("eli@example.org");
		SharedMission mission = mine.owner.sharedMissions[0];
		Run("click GoToTownOSD");
		RunUntil(() => Application.loadedLevel == 3 && GameObject.Find("introDialog(Clone)") != null);
		Run("send UIManager LaunchMissionDialog");
		RunUntil(() => GameObject.Find("missionPrefab(Clone)") != null);
		Run("send missionPrefab(Clone) SecondPagePressed");
		RunUntil(() => Run("tree sharedMissionElement/myTable").Contains("01_1"));

		Run("send sharedMissionElement MissionAccept");
		// Waits until the mission's expiresAt is no longer uint.MaxValue and the hero button is
		// enabled.
		RunUntil(() => mission.expiresAt != uint.MaxValue && GameObject.Find("heroListItem(Clone)") != null
			&& Script<UIButton>("sharedMissionElement/heroList/heroListItem(Clone)/heroButton").isEnabled);
		Run("send sharedMissionElement HeroPressed 0", "send sharedMissionElement SendTroops");
		RunUntil(() => server.World.armies.Count == 1);
		// First waits for the army to exist, then for it to be gone after completing the mission.
		RunUntil(() => server.World.armies.Count == 0);

		Assert.Equal(100, mission.progress);
		Assert.True(mine.owner.heroes[0].experience > 0);
		Assert.Equal((ushort)EnumGlobalIds.g_PLAYER_ARMY_NONE, mine.owner.heroes[0].armyId);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ABattleReportIsWatchedAsAReplay()
	{
		ReadyToSend("fay@example.org");
		Send("attackButton");
		RunUntil(() => InInbox(EnumReportTypes.g_REPORT_BATTLE_ATTACK) && server.World.armies.Count == 0);

		Run("send town_" + other.x + "_" + other.y + " OnObjectClicked", "click mapTownDialog(Clone)/messageButton");
		RunUntil(() => GameObject.Find("messagingPrefab(Clone)") != null);
		Run("click messagingPrefab(Clone)/battleReportsSelectedBtn");
		RunUntil(() => Script<UITable>("messagingPrefab(Clone)/messagesTable").transform.childCount == 1);
		Run("click messagingPrefab(Clone)/messagesTable/" + Script<UITable>("messagingPrefab(Clone)/messagesTable").transform.GetChild(0).name);
		RunUntil(() => Run("show messageContextPrefab(Clone)").Contains("%%BTN_VIEW_BATTLE"));
		Transform items = Host.Player.Find("messageContextPrefab(Clone)/table").transform;
		// Finds the context button by its label text; view is its index among the table's
		// children.
		int view = Enumerable.Range(0, items.childCount).First(i => items.GetChild(i).GetComponent<ButtonInitScript>().buttonLabel.text == "%%BTN_VIEW_BATTLE");
		// The matching itemPrefab(Clone) is addressed by its position, given as view + 1.
		Run("click messageContextPrefab(Clone)/table/itemPrefab(Clone)#" + (view + 1));
		// Level 3 with the battle view open and its right panel filled means the replay has
		// loaded.
		RunUntil(() => Application.loadedLevel == 3 && GameObject.Find("battleViewPrefab(Clone)") != null
			&& Run("show battleViewPrefab(Clone)/rightPanelTable") != "");
		Assert.Contains("buttonLabel: " + other.owner.name, Run("show battleViewPrefab(Clone)/rightPanelTable"));
		Assert.Contains("buttonLabel: " + mine.owner.name, Run("show battleViewPrefab(Clone)/leftPanelTable"));
		Run("send battleViewPrefab(Clone) ExitPressed");
		RunUntil(() => GameObject.Find("battleViewPrefab(Clone)") == null);
		Assert.Empty(Engine.Exceptions);
	}
}
