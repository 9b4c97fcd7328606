using System;
using System.Linq;
using System.Text;
using GameEngineLib;
using StandIn;
using UnityEngine;
using Xunit;
using Player = StandIn.Player;
using Town = StandIn.Town;

// The coalition and ranking jobs as a user does them, from the host against the server stand-in: the
// coalition house's pages in town, the player card on the map, the rankings from the HUD. The other
// players, their coalitions and invitations are made through the stand-in's state.
public class CoalitionJobTests : JobTest
{
	const int House = 5;
	Town mine;
	Player other;

	/// <summary>Registers and logs in the user, whose town has a builders house and a coalition house, with another player made before.</summary>
	void InTown(string email, Action<Player> seed = null)
	{
		// Made before the user registers, with an account name built from the email, so each
		// test's second player has its own account.
		other = server.World.NewPlayer(new Account { name = "other-" + email }, "Zed");
		Registered(email);
		mine = Capital(email);
		mine.buildings.Add(new Building { slot = (byte)EnumFixedBuildingSlots.g_SLOT_BUILDERS_HOUSE, type = (byte)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE, level = 1 });
		mine.buildings.Add(new Building { slot = House, type = (byte)EnumBuildingIds.g_TOWN_BUILDING_COALITION_HOUSE, level = 1 });
		// The seed runs before LogIn, so coalitions and invitations it makes are on the server
		// when the client first loads.
		seed?.Invoke(mine.owner);
		LogIn(email);
	}

	bool Shown(string path)
	{
		// Run's tree command returns text starting with error for a path it cannot find, so Find
		// is only reached for a path that exists; activeInHierarchy then rules out hidden pages.
		return !Run("tree " + path).StartsWith("error", StringComparison.Ordinal) && Host.Player.Find(path).activeInHierarchy;
	}

	/// <summary>Clicks an item of the coalition house's dialog and waits for its page.</summary>
	void HouseItem(string item, string page)
	{
		OpenBuilding(House);
		RunUntil(() => Shown("actionGrid/UIGrid/" + item));
		Run("click actionGrid/UIGrid/" + item + "/ButtonInitScript");
		RunUntil(() => Shown("coalitionPageDialogPrefab(Clone)/" + page));
	}

	/// <summary>Opens the other player's card from its town on the map.</summary>
	void OthersCard()
	{
		Run("click GoToMapOSD");
		// The map is loaded level 4; the other player's capital appears as an object named
		// town_x_y after its coordinates, and OnObjectClicked is sent to that object.
		RunUntil(() => Application.loadedLevel == 4 && GameObject.Find("town_" + other.capital.x + "_" + other.capital.y) != null);
		Run("send town_" + other.capital.x + "_" + other.capital.y + " OnObjectClicked");
		RunUntil(() => Run("show mapTownDialog(Clone)/ownerLabel") == "ownerLabel: " + other.name);
		Run("send mapTownDialog(Clone) PlayerNameClicked");
		// The card is ready once its coalition button is active, the button the invite and removal
		// tests click.
		RunUntil(() => Script<UIButton>("playerCardPrefab(Clone)/coalitionButton").gameObject.activeInHierarchy);
	}

	[Fact]
	public void ACoalitionIsFoundedWithItsNameButNotWithoutOne()
	{
		InTown("amy@example.org");
		HouseItem("1", "newCoa");

		Run("send coalitionPageDialogPrefab(Clone)/newCoa CreateNewCoalition");
		// With no name typed, the create request makes no coalition; the wait only gives any reply
		// time to come back.
		player.Wait(1);
		Assert.Empty(server.World.coalitions);

		Run("type newCoa/nameInput Lions", "type newCoa/descriptionInput Hold the line", "send coalitionPageDialogPrefab(Clone)/newCoa CreateNewCoalition");
		// The server keeps the description as Base64 of its UTF-8 bytes, so the check encodes the
		// typed text the same way.
		RunUntil(() => server.World.coalitions.Count == 1 && server.World.coalitions.Values.First().name == "Lions"
			&& server.World.coalitions.Values.First().description == Convert.ToBase64String(Encoding.UTF8.GetBytes("Hold the line")));
		Coalition lions = server.World.coalitions.Values.First();
		Assert.Equal(lions.id, mine.owner.coalitionId);
		RunUntil(() => Script<PlayerData>("GameEngine(Clone)").coalitionId == lions.id);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ALeaderRenamesTheCoalitionButNotToATakenName()
	{
		InTown("bob@example.org", player => Founded("Lions", player));
		Founded("Knights", other);
		Coalition lions = server.World.coalitions[mine.owner.coalitionId];
		// The page fills its inputs when the coalition's infos come back.
		HouseItem("1", "myCoa");
		RunUntil(() => Script<UIInput>("myCoa/nameInput").text == "Lions");
		player.Wait(1);

		// Knights is already taken by the other player's coalition, so the rename is refused and
		// Lions remains.
		Run("type myCoa/nameInput Knights", "send coalitionPageDialogPrefab(Clone)/myCoa ModifyCoalition");
		player.Wait(1);
		Assert.Equal("Lions", lions.name);
		// The page is opened again after the refused attempt and before the second rename.
		HouseItem("1", "myCoa");
		player.Wait(1);
		Run("type myCoa/nameInput Tigers", "send coalitionPageDialogPrefab(Clone)/myCoa ModifyCoalition");
		RunUntil(() => lions.name == "Tigers");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheMembersPageListsTheCoalitionsMembers()
	{
		// The user is founded first and the other player second, and both names are expected in
		// the member table.
		InTown("cal@example.org", player => Founded("Lions", player, other));

		HouseItem("2", "memb");
		RunUntil(() => Run("show memb/memberTable").Contains(other.name));
		Assert.Contains(mine.owner.name, Run("show memb/memberTable"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ALeaderInvitesAPlayerFromItsCard()
	{
		InTown("dan@example.org", player => Founded("Lions", player));

		OthersCard();
		Run("click playerCardPrefab(Clone)/coalitionButton");
		// The invitation reaches the other player as an alliance-invite report, with the
		// coalition's name under cname.
		RunUntil(() => other.reports.Exists(report => report.type == (byte)EnumReportTypes.g_REPORT_ALLIANCE_INVITE));
		Assert.Equal("Lions", other.reports[0].details["cname"]);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnInvitationIsAcceptedButNotIntoAFullCoalition()
	{
		Coalition full = null;
		Coalition lions = null;
		InTown("eve@example.org", player =>
		{
			lions = Founded("Lions", other);
			// Full gets exactly g_ALLIANCE_PLAYER_MAX newly made players, so it has no room left;
			// Lions is founded with the other player alone.
			full = Founded("Full", Enumerable.Range(0, (int)EnumGlobalIds.g_ALLIANCE_PLAYER_MAX)
				.Select(i => server.World.NewPlayer(new Account { name = "member" + i }, "Member" + i)).ToArray());
			foreach (Coalition inviting in new[] { full, lions })
			{
				// Each invitation is a report to the user from the other player, whose details
				// hold the inviting coalition's id and name.
				Report invitation = server.World.NewReport(player, EnumReportTypes.g_REPORT_ALLIANCE_INVITE, other, player);
				invitation.details["cid"] = inviting.id;
				invitation.details["cname"] = inviting.name;
			}
		});
		// Both invitations have to be in the client's inbox first, so the page opened next can
		// list both rows.
		RunUntil(() => Script<GameEngine>("GameEngine(Clone)").InboxMessages().Count(header => header.reportType == (byte)EnumReportTypes.g_REPORT_ALLIANCE_INVITE) == 2);
		HouseItem("100", "inv");
		RunUntil(() => Run("tree inv/table").Split('\n').Count(line => line.Contains("[CoalitionInviteItemScript]")) == 2);

		Transform rows = Host.Player.Find("inv/table").transform;
		Func<Coalition, string> row = inviting =>
		{
			// Finds the row whose accept button carries the coalition's id.
			int at = Enumerable.Range(0, rows.childCount).First(i => rows.GetChild(i).GetComponent<CoalitionInviteItemScript>().acceptBtn.buttonId == inviting.id);
			// Rows can share a name, so the path adds #n, the row's place among same-named rows up
			// to it; for example, the second of two rows named X becomes X#2.
			return rows.GetChild(at).name + "#" + (1 + Enumerable.Range(0, at).Count(i => rows.GetChild(i).name == rows.GetChild(at).name));
		};

		Run("click inv/table/" + row(full) + "/acceptBtn");
		player.Wait(1);
		// Joining the full coalition is refused with the coalition-full notice, which leaves the
		// user without a coalition and the member count still at the maximum.
		Assert.Equal("messageLabel: %%ERROR_COALITION_FULL", Run("show SoftNotif/messageLabel"));
		Assert.Equal((ushort)EnumGlobalIds.g_ALLIANCE_NONE, mine.owner.coalitionId);
		Assert.Equal((int)EnumGlobalIds.g_ALLIANCE_PLAYER_MAX, full.members.Count);
		Run("click inv/table/" + row(lions) + "/acceptBtn");
		RunUntil(() => mine.owner.coalitionId == lions.id && Script<PlayerData>("GameEngine(Clone)").coalitionId == lions.id);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AMemberLeavesALeaderRemovesOneAndALastLeaderDisbands()
	{
		// The other player is founded first and the user second; the user then leaves through the
		// page's DestroyCoalition and its confirmation.
		InTown("fay@example.org", player => Founded("Lions", other, player));
		Coalition lions = server.World.coalitions[mine.owner.coalitionId];

		HouseItem("1", "myCoa");
		RunUntil(() => Run("show myCoa/nameValue").Contains("Lions"));
		Run("send coalitionPageDialogPrefab(Clone)/myCoa DestroyCoalition", "click myCoa/releaseConfirmation/okButton");
		RunUntil(() => !lions.members.Contains(mine.owner));

		// The user now founds Own with the other player as a member. The other player's
		// coalitionId is set by hand, Lions is emptied, and GetPlayerData makes the client load
		// the new coalition.
		Coalition own = Founded("Own", mine.owner, other);
		other.coalitionId = own.id;
		lions.members.Clear();
		Script<GameEngine>("GameEngine(Clone)").GetPlayerData();
		RunUntil(() => Script<PlayerData>("GameEngine(Clone)").coalitionId == own.id);
		OthersCard();
		// From the card, the coalition button removes the other player, whose coalitionId goes
		// back to none.
		Run("click playerCardPrefab(Clone)/coalitionButton");
		RunUntil(() => !own.members.Contains(other));
		Assert.Equal((ushort)EnumGlobalIds.g_ALLIANCE_NONE, other.coalitionId);

		Run("click GoToTownOSD");
		// Back in town, the wait needs more building slots than House's index, so slot 5 with the
		// coalition house is there to open.
		RunUntil(() => InTown() && Script<TownGameServer>("Landscape").townData.BuildingSlots().Count > House);
		player.Wait(1);
		HouseItem("1", "myCoa");
		RunUntil(() => Run("show myCoa/nameInput").Contains("Own"));
		// The user is now the only member, and the same DestroyCoalition removes Own from the
		// world.
		Run("send coalitionPageDialogPrefab(Clone)/myCoa DestroyCoalition", "click myCoa/releaseConfirmation/okButton");
		RunUntil(() => !server.World.coalitions.ContainsKey(own.id));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheLeaderNamesADeputyAndHandsOverTheLead()
	{
		InTown("gil@example.org", player => Founded("Lions", player, other));
		Coalition lions = server.World.coalitions[mine.owner.coalitionId];
		HouseItem("2", "memb");
		// A row is named by its member's population once that comes back.
		RunUntil(() => Run("show memb/memberTable").Contains(other.name)
			&& Host.Player.Find("memb/memberTable").GetComponentsInChildren<CoalitionMemberItem>(true).All(item => !item.name.StartsWith("0")));
		string otherRow = Host.Player.Find("memb/memberTable").GetComponentsInChildren<CoalitionMemberItem>(true)
			.First(item => item.userId == other.id).name;
		string myRow = Host.Player.Find("memb/memberTable").GetComponentsInChildren<CoalitionMemberItem>(true)
			.First(item => item.userId == mine.owner.id).name;

		Run("send coalitionPageDialogPrefab(Clone)/memb ChangeDepPressed");
		// In deputy mode the user's own row is hidden, so only other members can be checked.
		Assert.False(Host.Player.Find("memb/memberTable/" + myRow).activeInHierarchy);
		Run("check memb/memberTable/" + otherRow + "/checkBox true", "send coalitionPageDialogPrefab(Clone)/memb SavePressed");
		RunUntil(() => lions.deputy1 == other.id);
		// After the deputy is saved, the table is waited on again until the other member's row is
		// back, and only then is the lead changed.
		player.Wait(0.5f);
		RunUntil(() => Run("show memb/memberTable").Contains(other.name));

		Run("send coalitionPageDialogPrefab(Clone)/memb ChangeLeaderPressed", "check memb/memberTable/" + otherRow + "/checkBox true",
			"send coalitionPageDialogPrefab(Clone)/memb SavePressed", "click memb/changeLeaderConfirmationDialog/okButton");
		// Handing over the lead needs the confirmation dialog's OK; the other player then leads.
		RunUntil(() => lions.leader == other.id);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MyCoalitionsPageCountsItsWars()
	{
		InTown("hal@example.org", player => Founded("Lions", player));
		Coalition lions = server.World.coalitions[mine.owner.coalitionId];
		Coalition knights = Founded("Knights", other);
		// One war with Knights, with changedAt 3600 past the world's current Ticks, makes the
		// enemies count 1.
		lions.wars[knights.id] = new WarState { state = (byte)EnumAllianceWarStates.g_ALLIANCE_STATE_WAR, changedAt = server.World.Ticks() + 3600 };

		HouseItem("1", "myCoa");
		RunUntil(() => Run("show myCoa/enemiesValue") == "enemiesValue: %%TITLE_COALITION_ENEMIES 1");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheRankingsListPlayersAndCoalitionsByTheOrderChosen()
	{
		InTown("ivy@example.org", player => Founded("Lions", player));
		Founded("Knights", other);
		// Loot of 500 against 100 sets the order: under the filter's item 1, the other player is
		// row 00000 with 500 in its population label, and the user is row 00001.
		other.loot = 500;
		mine.owner.loot = 100;

		Run("click OpenHighscoresDialogScript");
		RunUntil(() => Run("show rankingPrefab(Clone)/myTable").Contains(other.name));
		Run("click rankingPrefab(Clone)/subFilterTable/1");
		RunUntil(() => Run("show rankingPrefab(Clone)/myTable/00000/populationLabel") == "populationLabel: 500");
		Assert.Equal("playerNameLabel: " + other.name, Run("show rankingPrefab(Clone)/myTable/00000/playerNameLabel"));

		// Clicking the user's row opens that player's card.
		Run("click rankingPrefab(Clone)/myTable/00001");
		RunUntil(() => Run("show playerCardPrefab(Clone)/nameValue") == "nameValue: " + mine.owner.name);
		Run("send rankingPrefab(Clone) CoalitionsRankingsClicked");
		RunUntil(() => Run("show rankingPrefab(Clone)/coalitionRanks/myTable").Contains("Knights"));
		Assert.Empty(Engine.Exceptions);
	}
}
