using GameEngineLib;
using StandIn;
using UnityEngine;
using Xunit;
using Town = StandIn.Town;

// The army and hero jobs in town as a user does them, from the host against the server stand-in. The
// buildings they start from, and a wounded hero, are given to the player through the stand-in's state.
public class ArmyJobTests : JobTest
{
	const int Garrison = 4, Tavern = 5, Barracks = 6;
	const byte Spearman = (byte)EnumHeroClassIds.g_HERO_CLASS_SPEARMAN;
	/// <summary>
	/// Read three at a time as slot, building type and level. For example, the second triple puts a
	/// level-3 barracks in slot 4, and the fourth puts a level-1 spearman barracks in slot 6, the
	/// slot OpenSpearmen and OpenHero open.
	/// </summary>
	static readonly int[] Buildings =
	{
		2, (int)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE, 1, Garrison, (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS, 3,
		Tavern, (int)EnumBuildingIds.g_TOWN_BUILDING_TAVERN, 1, Barracks, (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_SPEARMAN, 1,
		7, (int)EnumBuildingIds.g_TOWN_BUILDING_FOOD, 5
	};

	static HeroEngine Heroes()
	{
		return Script<HeroEngine>("GameEngine(Clone)");
	}

	void OpenSpearmen()
	{
		OpenBuilding(Barracks);
		Run("click actionGrid/UIGrid/02/button");
	}

	void OpenHero(Town town)
	{
		// Waits until the client lists as many heroes as the server's player has and the first is
		// a spearman, so the barracks' first action opens a loaded hero rather than an empty list.
		RunUntil(() => Heroes().HeroList().Count == town.owner.heroes.Count && ((HeroDetails)Heroes().HeroList()[0]).heroData.classId == Spearman);
		OpenBuilding(Barracks);
		Run("click actionGrid/UIGrid/01/button");
	}

	/// <summary>The town with the buildings, and what seed gives it, before the player logs in.</summary>
	Town Seeded(string email, System.Action<Town> seed)
	{
		server.World.timeScale = 60;
		Registered(email);
		Town town = Capital(email);
		for (int i = 0; i < Buildings.Length; i += 3)
		{
			town.buildings.Add(new Building { slot = (byte)Buildings[i], type = (byte)Buildings[i + 1], level = (byte)Buildings[i + 2] });
		}
		// The seed runs after the buildings are added and before LogIn, so whatever it changes is
		// already on the server when the client loads the town.
		seed(town);
		LogIn(email);
		return town;
	}

	Town WithHero(string email, byte state, byte hitPoints)
	{
		return Seeded(email, town => town.owner.heroes.Add(new Hero { classId = Spearman, level = 2, state = state, hitPoints = hitPoints,
			hitPointsMax = 10, home = town, name = "Wendel" }));
	}

	[Fact]
	public void RecruitedSoldiersJoinTheHeadcountWhenTrained()
	{
		Town town = InTownWith("abe@example.org", Buildings);
		double lumber = town.lumber;

		OpenSpearmen();
		// Two increases bring the count to 3, which the wait and the asserts expect; Hire then
		// sends the recruitment.
		Run("send classBarrackDialog(Clone) IncreaseBtn", "send classBarrackDialog(Clone) IncreaseBtn", "send classBarrackDialog(Clone) HireBtn");
		RunUntil(() => Heroes().GetCurrentIdleSoldiersByClass(Spearman) == 3);

		// The assert takes column 13 of the spearman attributes off the starting lumber three
		// times, once per soldier trained.
		Assert.Equal(lumber - 3 * new SharedConstantsUnitAttributes().UnitAttributes[Spearman, 13], town.lumber);
		Assert.Equal(3u, town.soldiers[Spearman]);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SoldiersTheTownCannotPayForAreRefused()
	{
		Town town = InTownWith("bea@example.org", Buildings);
		OpenSpearmen();
		Run("send classBarrackDialog(Clone) IncreaseBtn", "send classBarrackDialog(Clone) IncreaseBtn");
		// Lumber for one soldier only; once UpdateTownResources tells the client, the count shown
		// drops from 3 to 1, which the wait checks.
		town.lumber = new SharedConstantsUnitAttributes().UnitAttributes[Spearman, 13];
		Script<TownGameServer>("Landscape").UpdateTownResources();
		RunUntil(() => Run("show classBarrackDialog(Clone)/unitCountLabel") == "unitCountLabel: 1");
		// The stores are emptied after the dialog has settled, so Hire sends a count of 1 that the
		// server has to refuse.
		town.iron = town.lumber = town.stone = 0;

		Run("send classBarrackDialog(Clone) HireBtn");
		player.Wait(1);

		Assert.Empty(town.recruitments);
		Assert.Equal(0u, town.soldiers[Spearman]);
	}

	[Fact]
	public void TheGarrisonSummarisesTheTroops()
	{
		Seeded("cal@example.org", town => town.soldiers[Spearman] = 5);
		RunUntil(() => Run("show UnitSummaryOSD/labelUnitSummary") == "labelUnitSummary:  5");

		Run("send UnitSummaryOSD LaunchUnitSummaryDialog");
		RunUntil(() => Run("show armySummaryDialog(Clone)/summaryTable/002/activeLabel") == "activeLabel: 5");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AHeroIsRecruitedInTheTavern()
	{
		Town town = InTownWith("dot@example.org", Buildings);

		OpenBuilding(Tavern);
		Run("click actionGrid/UIGrid/1/button", "click heroDetails/recruitBtn");
		RunUntil(() => Heroes().HeroList().Count == 1 && town.owner.heroes[0].name == ((HeroDetails)Heroes().HeroList()[0]).heroName);

		// The expected gold is the start gold less column 7 of the spearman attributes, for the
		// one hero recruited.
		Assert.Equal(World.StartGold - (uint)new SharedConstantsUnitAttributes().UnitAttributes[Spearman, 7], town.owner.gold);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AHeroThePlayerCannotPayForIsRefused()
	{
		// With 95 gold the recruit button is disabled, so Run returns an error string instead of
		// clicking, and the gold stays at 95.
		Town town = Seeded("dru@example.org", seeded => seeded.owner.gold = 95);

		OpenBuilding(Tavern);
		Assert.Equal("error: recruitBtn is disabled", Run("click actionGrid/UIGrid/1/button", "click heroDetails/recruitBtn"));
		player.Wait(1);
		Assert.Empty(town.owner.heroes);
		Assert.Equal(95u, town.owner.gold);
	}

	[Fact]
	public void AHerosDetailsShowItsStrengthAndHealth()
	{
		Town town = WithHero("eli@example.org", (byte)EnumHeroStateIds.g_HERO_STATE_NORMAL, 10);

		OpenHero(town);

		Assert.Equal("heroName: Wendel", Run("show classBarrackDialog(Clone)/heroDetails/heroName"));
		Assert.Equal("healthValue: 10 / 10", Run("show classBarrackDialog(Clone)/heroDetails/healthValue"));
		Assert.Equal("attackValue: " + CommonUtils.GetHeroPower(10, new SharedConstantsUnitAttributes().UnitAttributes[Spearman, 1]),
			Run("show classBarrackDialog(Clone)/heroDetails/attackValue"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AHeroIsRenamedButNotToAShortName()
	{
		Town town = WithHero("fin@example.org", (byte)EnumHeroStateIds.g_HERO_STATE_NORMAL, 10);
		OpenHero(town);

		// With an empty name the change button stays disabled, which the last click reports as an
		// error string.
		Assert.Equal("error: changeHeroNameButton is disabled",
			Run("click heroDetails/renameButton", "type renameDialog(Clone)/heroNameInput ", "click renameDialog(Clone)/changeHeroNameButton"));
		Run("type renameDialog(Clone)/heroNameInput Aldric");
		player.Frame();
		Run("click renameDialog(Clone)/changeHeroNameButton");
		RunUntil(() => town.owner.heroes[0].name == "Aldric" && Run("show classBarrackDialog(Clone)/heroDetails/heroName") == "heroName: Aldric");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AReleasedHeroLeaves()
	{
		Town town = WithHero("gus@example.org", (byte)EnumHeroStateIds.g_HERO_STATE_NORMAL, 10);
		OpenHero(town);

		// For a hero already owned, recruitBtn leads to a confirmation dialog; its OK removes the
		// hero on both the server and the client's list.
		Run("click heroDetails/recruitBtn", "click confimationDialog(Clone)/okButton");
		RunUntil(() => town.owner.heroes.Count == 0 && Heroes().HeroList().Count == 0);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AWoundedHeroIsWokenWithManaThenAtOnceWithMoonstones()
	{
		Town town = WithHero("hex@example.org", (byte)EnumHeroStateIds.g_HERO_STATE_INJURED, 3);
		OpenHero(town);

		Run("click heroDetails/wakeButtonScript");
		RunUntil(() => ((HeroDetails)Heroes().HeroList()[0]).status == (byte)EnumHeroStateIds.g_HERO_STATE_AWAKING);
		// After the first click the hero is awaking, and the expected mana is the player's maximum
		// less twice column 1 of the hero-awake spell.
		Assert.Equal(server.World.ManaMax(town.owner) - 2 * new SharedConstantsSpellAttributes().SpellAttributes[(int)EnumSpellIds.g_SPELL_HERO_AWAKE, 1],
			server.World.Mana(town.owner));

		// A second click while awaking finishes at once: hit points reach the maximum of 10 and
		// moonstones fall below the starting amount.
		Run("click heroDetails/wakeButtonScript");
		RunUntil(() => ((HeroDetails)Heroes().HeroList()[0]).status == (byte)EnumHeroStateIds.g_HERO_STATE_NORMAL);
		Assert.Equal(10, town.owner.heroes[0].hitPoints);
		Assert.True(town.owner.virtualMoney < World.StartMoonstones);
		Assert.Empty(Engine.Exceptions);
	}
}
