/*
 * Drives the in-game inbox through the client's UI and checks the outcome in the server's World
 * state. LoggedIn must run before anything else: it makes the other player, registers the user and
 * sets the two fields that every helper and test reads. Written and the direct NewReport calls
 * plant reports in the user's inbox, and OpenInbox goes through the map to reach the conversation
 * with the other player. Each test then acts through Run and polls with RunUntil, because answers
 * from the server arrive over later frames.
 */
using System;
using System.Linq;
using System.Text;
using GameEngineLib;
using StandIn;
using UnityEngine;
using Xunit;
using Player = StandIn.Player;
using Town = StandIn.Town;

// The inbox jobs as a user does them, from the host against the server stand-in: the messaging panel
// opens from another player's town on the map. The other player, and what it wrote, are made through
// the stand-in's state.
public class InboxJobTests : JobTest
{
	/// <summary>
	/// The user's capital. It is set by LoggedIn, and through its owner the tests reach the user's
	/// server-side reports.
	/// </summary>
	Town mine;
	/// <summary>
	/// The player on the other side of every conversation. LoggedIn makes it before the user
	/// registers.
	/// </summary>
	Player other;

	/// <summary>
	/// Message text travels as the Base64 of its UTF-8 bytes, so the tests encode with this before
	/// they compare against a report's "mes" detail.
	/// </summary>
	static string Base64(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	/// <summary>A message from the other player in my inbox, as the stand-in files one.</summary>
	Report Written(string text)
	{
		// The owner is both the receiver and the target, and the other player is the sender. The
		// report is filed before the client logs in, so the first inbox fetch already includes it.
		Report report = server.World.NewReport(mine.owner, EnumReportTypes.g_REPORT_MESSAGE, other, mine.owner);
		report.details["mes"] = Base64(text);
		return report;
	}

	void LoggedIn(string email)
	{
		// The other player is made first so that its capital already exists when the user's map
		// first loads.
		other = server.World.NewPlayer(new Account { name = "other-" + email }, "Zed");
		Registered(email);
		mine = Capital(email);
	}

	/// <summary>Opens the messaging panel from the other player's town on the map, on the conversation with it.</summary>
	void OpenInbox()
	{
		Run("click GoToMapOSD");
		// Clicking the town tile before it exists would do nothing. The loop waits for both the
		// map scene and that tile.
		RunUntil(() => Application.loadedLevel == 4 && GameObject.Find("town_" + other.capital.x + "_" + other.capital.y) != null);
		Run("send town_" + other.capital.x + "_" + other.capital.y + " OnObjectClicked");
		// Waiting for the owner label makes sure the dialog is filled in for the other player
		// before its message button is clicked.
		RunUntil(() => Run("show mapTownDialog(Clone)/ownerLabel") == "ownerLabel: " + other.name);
		Run("click mapTownDialog(Clone)/messageButton");
		// The panel has to be open on this player's conversation, not just present, or later row
		// checks could read another conversation.
		RunUntil(() => GameObject.Find("messagingPrefab(Clone)") != null
			&& Run("field messagingPrefab(Clone) InboxHeaderListOSD.currentlyOpenId") == other.id.ToString());
	}

	string Rows()
	{
		// Returns the text dump of the message rows. Tests search it for label substrings such as
		// "descriptionLabel: ...".
		return Run("show messagingPrefab(Clone)/messagesTable");
	}

	[Fact]
	public void ReportsAreListedByFilterAndKeptForTheNextStart()
	{
		LoggedIn("amy@example.org");
		Written("Hello Amy");
		// A trade report gives the trade filter something to show, so it can be told apart from
		// the message filter.
		Report trade = server.World.NewReport(mine.owner, EnumReportTypes.g_REPORT_TRADE, other, mine.owner);
		trade.details["tname"] = mine.name;
		trade.details["ti"] = (int)EnumTradeItems.g_TRADE_ITEM_SEND_RESOURCES;
		LogIn("amy@example.org");
		OpenInbox();

		RunUntil(() => Rows().Contains("descriptionLabel: Hello Amy"));
		Run("click messagingPrefab(Clone)/tradeMessagesSelectedBtn");
		// After the filter switch the message row must be gone and a trade row, found by its
		// sender label, must be shown.
		RunUntil(() => !Rows().Contains("Hello Amy") && Rows().Contains("senderlabel:"));

		// The report id is taken before the server's list is cleared. After a restart the inbox
		// can then only hold it if the client kept it from the earlier run.
		string cached = mine.owner.reports[0].id;
		mine.owner.reports.Clear();
		Start();
		LogIn("amy@example.org");
		RunUntil(() => Script<GameEngine>("GameEngine(Clone)").InboxMessages().Exists(header => header.reportDBId == cached));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnOpenedConversationIsMarkedReadAndAMessageKeptAsAFavourite()
	{
		LoggedIn("bob@example.org");
		Report message = Written("Keep this");
		LogIn("bob@example.org");
		OpenInbox();
		RunUntil(() => message.read);

		// The first row's generated name is read from the table so the same row can be targeted
		// twice.
		string row = Script<UITable>("messagingPrefab(Clone)/messagesTable").transform.GetChild(0).name;
		Run("send messagingPrefab(Clone)/messagesTable/" + row + " FavoriteClicked");
		RunUntil(() => message.archived);
		Run("click messagingPrefab(Clone)/favoritesSelectedBtn");
		RunUntil(() => Rows().Contains("descriptionLabel: Keep this"));
		// Sending FavoriteClicked again on an archived message clears the flag, as the wait on
		// !message.archived shows.
		Run("send messagingPrefab(Clone)/messagesTable/" + row + " FavoriteClicked");
		RunUntil(() => !message.archived);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void APrivateMessageReachesTheOtherPlayerButNotOneWhoIsGone()
	{
		LoggedIn("cat@example.org");
		LogIn("cat@example.org");
		OpenInbox();

		Run("type messagingPrefab(Clone)/sendInput Hi Zed", "click messagingPrefab(Clone)/sendButton");
		RunUntil(() => other.reports.Exists(report => (string)report.details["mes"] == Base64("Hi Zed")));
		// The user's own list also holds a message report that is already marked read.
		Assert.Contains(mine.owner.reports, report => report.type == (byte)EnumReportTypes.g_REPORT_MESSAGE && report.read);

		// An empty text is sent first. The Single checks below show it adds no report on either
		// side.
		Run("type messagingPrefab(Clone)/sendInput ", "click messagingPrefab(Clone)/sendButton");
		// The receiver is removed from the server, so the next send targets a player who is gone.
		server.World.players.Remove(other.id);
		Run("type messagingPrefab(Clone)/sendInput Anyone there", "submit messagingPrefab(Clone)/sendInput");
		// Nothing can be polled for a send that should have no effect, so the test waits a fixed
		// second and then counts.
		player.Wait(1);
		Assert.Single(other.reports);
		Assert.Single(mine.owner.reports);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ACoalitionMessageReachesTheOtherMembers()
	{
		LoggedIn("dan@example.org");
		Coalition knights = Founded("Knights", other, mine.owner);
		LogIn("dan@example.org");
		OpenInbox();

		// The argument is the coalition id with a leading minus. It moves the conversation from
		// the player to the coalition, as the alliance-type report checked below shows.
		Run("send messagingPrefab(Clone) SenderClicked -" + knights.id);
		Run("type messagingPrefab(Clone)/sendInput To arms", "click messagingPrefab(Clone)/sendButton");
		RunUntil(() => other.reports.Exists(report => report.type == (byte)EnumReportTypes.g_REPORT_MESSAGE_ALLIANCE));
		Assert.Equal(Base64("To arms"), other.reports[0].details["mes"]);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AReportLeadsToItsPlaceOnTheMap()
	{
		LoggedIn("eve@example.org");
		Report trade = server.World.NewReport(mine.owner, EnumReportTypes.g_REPORT_TRADE, other, mine.owner);
		trade.details["tname"] = other.capital.name;
		// The trade report carries the other capital's coordinates, which the context menu's map
		// action uses.
		trade.details["x"] = other.capital.x;
		trade.details["y"] = other.capital.y;
		trade.details["ti"] = (int)EnumTradeItems.g_TRADE_ITEM_SEND_RESOURCES;
		LogIn("eve@example.org");
		OpenInbox();
		Run("click messagingPrefab(Clone)/tradeMessagesSelectedBtn");
		RunUntil(() => Rows().Contains("senderlabel:"));

		Run("click messagingPrefab(Clone)/messagesTable/" + Script<UITable>("messagingPrefab(Clone)/messagesTable").transform.GetChild(0).name);
		RunUntil(() => GameObject.Find("messageContextPrefab(Clone)") != null);
		Transform items = Host.Player.Find("messageContextPrefab(Clone)/table").transform;
		// Finds the context-menu entry whose buttonId is 11. The index is zero-based, while the
		// "#" selector in the click below counts from one, hence open + 1.
		int open = Enumerable.Range(0, items.childCount).First(i => items.GetChild(i).GetComponent<ButtonInitScript>().buttonId == 11);
		// The x input is set to 0 first, so the later match on the capital's x can only come from
		// the map action.
		Run("type Coordinate_input_x 0", "click messageContextPrefab(Clone)/table/itemPrefab(Clone)#" + (open + 1));
		RunUntil(() => Script<UIInput>("Coordinate_input_x").text == other.capital.x.ToString());
		Assert.Empty(Engine.Exceptions);
	}
}
