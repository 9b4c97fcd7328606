using GameEngineLib;
using StandIn;
using UnityEngine;
using Xunit;
using Town = StandIn.Town;

// The town jobs as a user does them, from the host against the server stand-in. A test that starts
// from buildings a player would have built gives them to the player's town through the stand-in's state.
public class TownJobTests : JobTest
{
	Town town;

	void InTown(string email, params int[] buildings)
	{
		// buildings is a flat list of slot, type and level triples passed through to InTownWith.
		town = InTownWith(email, buildings);
	}

	/// <summary>
	/// Farm and Garrison name slots 3 and 4. BuildersHouse is the fixed slot the game reserves for
	/// that building.
	/// </summary>
	const int BuildersHouse = (int)EnumFixedBuildingSlots.g_SLOT_BUILDERS_HOUSE, Farm = 3, Garrison = 4;
	static readonly int[] WithBuildersHouse = { BuildersHouse, (int)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE, 1 };
	/// <summary>
	/// The builders house at level 1, plus a level 1 food building in the farm slot.
	/// </summary>
	static readonly int[] WithFarm = { BuildersHouse, (int)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE, 1, Farm, (int)EnumBuildingIds.g_TOWN_BUILDING_FOOD, 1 };

	static LandscapeBuildings.StoredBuilding Slot(int slot)
	{
		// The entry at index slot of the client's slot list, cast to StoredBuilding, so tests see
		// what the client believes stands there.
		return (LandscapeBuildings.StoredBuilding)Script<TownGameServer>("Landscape").townData.BuildingSlots()[slot];
	}


	[Fact]
	public void MyTownShowsItsBuildingsResourcesAndQueue()
	{
		// Real-time speed keeps the two constructions from finishing before the queue is read.
		server.World.timeScale = 1;
		Registered("ann@example.org");
		town = server.World.players[server.World.accounts["ann@example.org"].playerId].capital;
		// Constructions are added after registering but before logging in, so the client receives
		// them with its first town data.
		town.constructions.Add(new Construction { slot = BuildersHouse, type = (byte)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE,
			targetLevel = 1, up = true, duration = 600, readyAt = server.World.Ticks() + 600 });
		// The farm needs 10 ticks and the builders house 600, so the farm leaves the queue first
		// while the builders house stays.
		town.constructions.Add(new Construction { slot = Farm, type = (byte)EnumBuildingIds.g_TOWN_BUILDING_FOOD,
			targetLevel = 1, up = true, duration = 10, readyAt = server.World.Ticks() + 10 });
		LogIn("ann@example.org");
		RunUntil(() =>
		{
			string queue = Run("show CountdownOSD");
			return queue.Contains("%%NAME_BUILDERS_HOUSE 1") && queue.Contains("%%NAME_FARMERHOUSE 1");
		});

		Assert.Equal("ironCollection/label: " + town.Amount(town.iron, EnumBuildingIds.g_TOWN_BUILDING_IRON, server.World.Ticks()),
			Run("show ResourcesOSD/ironCollection"));
		Assert.Equal("labelTownName: " + town.name, Run("show TownTitleOSD/labelTownName"));
		Assert.Equal("True", Run("field Block0 BuildingBehavior.hasBuilding"));
		Assert.Contains("WizardTowerDetails(Clone)", Run("tree Village"));

		// Hidden while the farm is done, the queue comes back where it was.
		CountdownOSD countdown = Script<CountdownOSD>("CountdownOSD");
		// A high scroll speed makes the hide and show slides finish within the waits.
		countdown.scrollSpeed = 1000;
		float shown = countdown.container.transform.localPosition.y;
		Run("send CountdownOSD ToggleHide");
		RunUntil(() => countdown.container.transform.localPosition.y > shown);
		// The farm finishing while the queue is hidden checks that the hidden queue still updates.
		RunUntil(() => !Run("show CountdownOSD").Contains("%%NAME_FARMERHOUSE 1"));
		Run("send CountdownOSD ToggleHide");
		// Showing the queue again must bring it back to within 0.01 of its first position.
		RunUntil(() => System.Math.Abs(countdown.container.transform.localPosition.y - shown) < 0.01f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheNextTownButtonSwitchesToMyOtherTown()
	{
		// With two towns per new player, the second is towns[1].
		server.World.newPlayerTowns = 2;
		InTown("ben@example.org", WithBuildersHouse);
		Town other = server.World.players[server.World.accounts["ben@example.org"].playerId].towns[1];
		RunUntil(() => Run("show TownTitleOSD/labelTownName") == "labelTownName: " + town.name);

		Run("send TownTitleOSD NextTown");
		RunUntil(() => Script<TownGameServer>("Landscape").townData.townX == other.x);
		Assert.Equal("labelTownName: " + other.name, Run("show TownTitleOSD/labelTownName"));
		// The second town has no builders house, yet clicking Block2 still shows the builders
		// house upgrade, so it can be built there.
		Assert.False(Script<TownGameServer>("Landscape").HasBuildersHouse());
		Run("send Block2 OnObjectClicked");
		RunUntil(() => Run("show buildingDetailsElement/upgradeHeaderLabel") == "upgradeHeaderLabel: %%NAME_BUILDERS_HOUSE");

		Run("send TownTitleOSD PrevTown");
		RunUntil(() => Script<TownGameServer>("Landscape").townData.townX == town.x);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ABuildingShowsItsLevelAndUpgradeCostAndClosingZoomsOut()
	{
		InTown("cid@example.org");

		OpenBuilding(0);
		Assert.Equal("mainLabel: %%NAME_WIZARDTOWER", Run("show buildingDialog(Clone)/mainLabel"));
		Assert.Equal("buildingLevelLabel: %%NAME_LEVEL 1 / 20", Run("show buildingDialog(Clone)/buildingLevelLabel"));
		// The shown iron cost equals the client's ConstructionCosts entry for (1, 2).
		Assert.Equal("costIronLabel: " + Script<ConstructionCosts>("Landscape").BuildingCostFor(1, 2).cost_iron,
			Run("show buildingDialog(Clone)/buildingCostElement/costIronLabel"));

		Run("send buildingDialog(Clone) CloseDialog");
		RunUntil(() => Script<ZoomInBehaviour>("ZoomInCamera").currentState == ZoomInBehaviour.CameraState.READY);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ANewBuildingOnAnEmptySlotIsPaidForAndStandsWhenItsTimeIsUp()
	{
		InTown("dee@example.org", WithBuildersHouse);
		double iron = town.iron;

		OpenBuilding(Farm);
		Run("click buildingCardGrid/01_10", "click buildingDetailsElement/okButton");
		RunUntil(() => Slot(Farm).buildingType == (int)EnumBuildingIds.g_TOWN_BUILDING_FOOD && Slot(Farm).buildingLevel == 1);

		Assert.Equal(iron - Script<ConstructionCosts>("Landscape").BuildingCostFor(10, 1).cost_iron, town.iron);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheBuildersHouseIsBuiltOnItsOwnSite()
	{
		InTown("deb@example.org");

		OpenBuilding(BuildersHouse);
		Run("click buildingDetailsElement/okButton");
		RunUntil(() => Slot(BuildersHouse).buildingType == (int)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE && Slot(BuildersHouse).buildingLevel == 1);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ABuildingTheTownCannotPayForIsRefused()
	{
		InTown("eve@example.org", WithBuildersHouse);
		// With no resources, the order must be refused.
		town.iron = town.lumber = town.stone = 0;

		OpenBuilding(Farm);
		Run("click buildingCardGrid/01_10", "click buildingDetailsElement/okButton");
		RunUntil(() => Script<TownGameServer>("Landscape").townData.iron == 0);

		Assert.Null(town.At(Farm));
		Assert.Empty(town.constructions);
		Assert.Equal(0, Slot(Farm).buildingLevel);
	}

	[Fact]
	public void AnUpgradeAndAQueuedOneFollowEachOther()
	{
		InTown("fay@example.org", WithFarm);
		server.World.timeScale = 1;

		OpenBuilding(Farm);
		// The upgrade is closed right away so the builders house dialog can be opened next.
		Run("click buildingDialog(Clone)/upgradeButton", "send buildingDialog(Clone) CloseDialog");
		RunUntil(() => Script<ConstructQueue>("Landscape").BuildingQueue().Count == 1);
		OpenBuilding(BuildersHouse);
		// The second order goes into the queue, costing the first extra queue slot's price in
		// moonstones.
		Run("click buildingDialog(Clone)/buildingCostElement/queueBtn");
		RunUntil(() => Script<ConstructQueue>("Landscape").BuildingQueue().Count == 2);

		Assert.Equal(World.StartMoonstones - (uint)EnumGlobalIds.g_BUILDING_QUEUE_1_COST, town.owner.virtualMoney);
		Assert.Equal(new[] { Farm, BuildersHouse }, town.constructions.ConvertAll(order => (int)order.slot));
		// The queued order starts when the first ends, so its readyAt is the first's readyAt plus
		// its own duration.
		Assert.Equal(town.constructions[0].readyAt + town.constructions[1].duration, town.constructions[1].readyAt);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ADowngradedLevelOneBuildingLeavesItsSlotEmpty()
	{
		InTown("gil@example.org", WithFarm);

		OpenBuilding(Farm);
		Run("click buildingDialog(Clone)/downgradeButton", "send buildingDialog(Clone) CloseDialog");
		// Downgrading a level 1 building clears the slot to type 0 rather than leaving level 0.
		RunUntil(() => Slot(Farm).buildingType == 0);

		Assert.Null(town.At(Farm));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FinishingAtOnceCostsMoonstones()
	{
		InTown("hal@example.org", WithFarm);
		server.World.timeScale = 1;

		OpenBuilding(Farm);
		Run("click buildingDialog(Clone)/upgradeButton");
		// The instant-finish price for this upgrade is expected to be 2 moonstones.
		RunUntil(() => Run("show instantElement/instantAmountLabel") == "instantAmountLabel: 2");
		Run("click instantElement/instantButton");
		RunUntil(() => Slot(Farm).buildingLevel == 2);

		Assert.Equal(World.StartMoonstones - 2, town.owner.virtualMoney);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FinishingAtOnceWithoutTheMoonstonesIsRefused()
	{
		InTown("ivo@example.org", WithFarm);
		server.World.timeScale = 1;

		OpenBuilding(Farm);
		Run("click buildingDialog(Clone)/upgradeButton");
		RunUntil(() => Run("show instantElement/instantAmountLabel") == "instantAmountLabel: 2");
		town.owner.virtualMoney = 1;
		Run("click instantElement/instantButton");
		// The client's balance returning as 1 shows that the answer arrived. The farm then stays
		// at level 1 with its one construction.
		RunUntil(() => Script<PlayerData>("GameEngine(Clone)").virtualMoney == 1);

		Assert.Equal(1, town.At(Farm).level);
		Assert.Single(town.constructions);
	}

	[Fact]
	public void TheFoodDetailsListTheFarmsAndJumpToOne()
	{
		InTown("joy@example.org", WithFarm);

		Run("send ResourcesOSD FoodDetailsToggle");
		// The production value shown equals food_max from the client's town data.
		Assert.Equal("prodValue: " + Script<TownGameServer>("Landscape").townData.food_max, Run("show ResourceDetails/prodValue"));
		Run("click ResourceExtraDetails/buildingGrid/01");
		RunUntil(() => Run("show buildingDialog(Clone)/mainLabel") == "mainLabel: %%NAME_FARMERHOUSE");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheDefencePlanIsKeptByTheServer()
	{
		InTown("kay@example.org", BuildersHouse, (int)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE, 1, Garrison, (int)EnumBuildingIds.g_TOWN_BUILDING_BARRACKS, 1);

		OpenBuilding(Garrison);
		Run("click actionGrid/UIGrid/defenceElementPrefab(Clone)/ButtonInitScript", "check defencePlanDialog(Clone)/dodgeBox true",
			"check defencePlanDialog(Clone)/acceptNoneBox true");
		RunUntil(() => Script<TownGameServer>("Landscape").townData.settingsAllowReinforcements == town.reinforcements
			&& town.reinforcements == (byte)EnumTownSettingReinforcementIds.g_TSETTING_REINFORCEMENTS_ALLOW_NONE);

		Assert.Equal(Script<TownGameServer>("Landscape").townData.settingDefenceLimit, town.defenceLimit);
		Assert.NotEqual((byte)EnumTownSettingDefendLimitIds.g_TSETTING_DEFEND_ALWAYS, town.defenceLimit);
		Assert.Empty(Engine.Exceptions);
	}
}
