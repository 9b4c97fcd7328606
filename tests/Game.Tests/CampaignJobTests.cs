using GameEngineLib;
using StandIn;
using UnityEngine;
using Xunit;
using Town = StandIn.Town;

// The campaign and mission jobs as a user does them, from the host against the server stand-in: the
// coalition house's campaign summary, a campaign town's forge, the mission list's tutorial and shared
// missions. The coalition, a mission's progress and a town's stores are set through the stand-in's state.
public class CampaignJobTests : JobTest
{
	const int House = 5;
	Town mine;

	/// <summary>A member of a coalition, whose capital has a coalition house and whose second town is a campaign town.</summary>
	Town InCampaign(string email)
	{
		// Set before Registered so the new player is made with two towns; the towns[1] lookups
		// below depend on it.
		server.World.newPlayerTowns = 2;
		Registered(email);
		mine = Capital(email);
		mine.buildings.Add(new Building { slot = (byte)EnumFixedBuildingSlots.g_SLOT_BUILDERS_HOUSE, type = (byte)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE, level = 1 });
		mine.owner.towns[1].buildings.Add(new Building { slot = (byte)EnumFixedBuildingSlots.g_SLOT_BUILDERS_HOUSE, type = (byte)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE, level = 1 });
		mine.buildings.Add(new Building { slot = House, type = (byte)EnumBuildingIds.g_TOWN_BUILDING_COALITION_HOUSE, level = 1 });
		Founded("Lions", mine.owner);
		LogIn(email);
		return mine.owner.towns[1];
	}

	/// <summary>The mission list from the HUD.</summary>
	void OpenMissions()
	{
		Run("click MissionListDialogOSD/listButton");
		RunUntil(() => GameObject.Find("missionPrefab(Clone)") != null);
	}

	static CampaignEngine Campaign()
	{
		return Script<GameEngine>("GameEngine(Clone)").Campaings();
	}

	[Fact]
	public void TheCoalitionsCampaignTownsAreShownInTheCoalitionHouse()
	{
		Town campaignTown = InCampaign("cid@example.org");

		OpenBuilding(House);
		Run("click actionGrid/UIGrid/3/ButtonInitScript");
		RunUntil(() => Run("show campaignSummaryDialog(Clone)/townGrid").Contains("townNameLabel: " + campaignTown.name + " (" + campaignTown.x + ", " + campaignTown.y + ")"));
		Assert.Contains("points: 25", Run("show campaignSummaryDialog(Clone)/townGrid"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ACampaignTownsForgeClaimsPointsForItsStoresButNotWithTooFew()
	{
		Town campaignTown = InCampaign("dee@example.org");
		campaignTown.lumber = 50;
		RunUntil(() => Run("show TownTitleOSD/labelTownName") == "labelTownName: " + mine.name);
		// The client starts in the capital; NextTown moves it to the campaign town, and the wait
		// checks the loaded town's x and that one campaign town is known.
		Run("send TownTitleOSD NextTown");
		RunUntil(() => Script<TownGameServer>("Landscape").townData.townX == campaignTown.x && Campaign().CampaignTowns().Count == 1);
		Assert.True(Script<ClaimCampaignCityButton>("ClaimCampaignCityButton").claimButton.activeSelf);

		OpenBuilding(3);
		RunUntil(() => GameObject.Find("forgeDialog(Clone)") != null);
		// With 50 lumber the forge's button is not enabled, but ClaimPoints is sent anyway to get
		// the server's refusal.
		Assert.False(Script<UIButton>("forgeDialog(Clone)/forgeCountLabel").isEnabled);
		Run("send forgeDialog(Clone) ClaimPoints");
		RunUntil(() => Script<ServerConnector>("GameEngine(Clone)").lastErrorId == (ushort)EnumErrorIds.g_ERROR_CAMPAIGN_NOT_ENOUGH_RESOURCES);
		Assert.Equal(0u, campaignTown.campaignPoints);

		// Filling lumber to storage capacity and pushing it to the client enables the button once
		// the forge is opened again.
		campaignTown.lumber = campaignTown.StorageMax();
		Script<TownGameServer>("Landscape").UpdateTownResources();
		OpenBuilding(3);
		RunUntil(() => GameObject.Find("forgeDialog(Clone)") != null && Script<UIButton>("forgeDialog(Clone)/forgeCountLabel").isEnabled);
		Run("send forgeDialog(Clone) ClaimPoints");
		RunUntil(() => Campaign().currentCampaignPoints == 25);
		// The successful claim gives 25 points and 5 levels, and takes more than 400 lumber from
		// the full store.
		Assert.Equal(5, campaignTown.campaignLevels);
		Assert.True(campaignTown.lumber < campaignTown.StorageMax() - 400);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ATutorialMissionDoneIsClaimedForItsRewardAndTheNextIsListed()
	{
		Registered("eve@example.org");
		// The player is given a name before login; here the first tutorial mission's claim button
		// can be clicked and succeeds, while in the next test it is hidden.
		Capital("eve@example.org").owner.name = "Eve";
		LogIn("eve@example.org");
		OpenMissions();
		RunUntil(() => Run("tree firstPageContent/myTable").Contains("001"));

		Run("click firstPageContent/itemContentGO/claimButton");
		RunUntil(() => Run("tree firstPageContent/myTable").Contains("002"));
		// Claiming marks the first mission with 1 and adds 50 gold, which the wait finds in the
		// HUD's resource text.
		Assert.Equal(1, Capital("eve@example.org").owner.missions[0]);
		RunUntil(() => Run("show GlobalResourceOSD").Contains((World.StartGold + 50).ToString()));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AMissionNotDoneCannotBeClaimed()
	{
		Registered("fay@example.org");
		LogIn("fay@example.org");
		OpenMissions();
		RunUntil(() => Run("tree firstPageContent/myTable").Contains("001"));
		Assert.False(Host.Player.Find("firstPageContent/itemContentGO/claimButton").activeSelf);

		((MissionBase)Script<GameEngine>("GameEngine(Clone)").MissionEngine().Missions()[0]).ClaimMission();
		// The claim was sent by calling ClaimMission on the client directly, past the hidden
		// button, so it reaches the server, which answers with the claim-failed error.
		RunUntil(() => Script<ServerConnector>("GameEngine(Clone)").lastErrorId == (ushort)EnumErrorIds.g_ERROR_PLAYER_MISSION_CLAIM_FAILED);
		Assert.Equal(0, Capital("fay@example.org").owner.missions[0]);
		Assert.Equal(World.StartGold, Capital("fay@example.org").owner.gold);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ASharedMissionIsAcceptedAndItsRewardClaimedWhenDone()
	{
		Registered("gil@example.org");
		StandIn.Player me = Capital("gil@example.org").owner;
		SharedMission mission = me.sharedMissions[0];
		LogIn("gil@example.org");
		OpenMissions();
		Run("send missionPrefab(Clone) SecondPagePressed");
		RunUntil(() => Run("tree sharedMissionElement/myTable").Contains("01_1"));
		Run("send sharedMissionElement MissionAccept");
		// uint.MaxValue marks a shared mission that has not been accepted; accepting sets a real
		// expiry time, which the wait watches for.
		RunUntil(() => mission.expiresAt != uint.MaxValue);

		mission.progress = 100;
		// Progress is set on the server, then the client is started and logged in again, so the
		// reopened list shows the mission as done under a row named with its expiry.
		Start();
		LogIn("gil@example.org");
		OpenMissions();
		Run("send missionPrefab(Clone) SecondPagePressed");
		RunUntil(() => Run("tree sharedMissionElement/myTable").Contains("00_" + mission.expiresAt));
		Run("click sharedMissionElement/contentGameObject/claimButton");
		// The claim replaces slot 0 with a new mission that has not been accepted, and pays the
		// old mission's reward in gold.
		RunUntil(() => me.sharedMissions[0] != mission);
		Assert.Equal(World.StartGold + mission.rewardAmount, me.gold);
		Assert.Equal(uint.MaxValue, me.sharedMissions[0].expiresAt);
		Assert.Empty(Engine.Exceptions);
	}
}
