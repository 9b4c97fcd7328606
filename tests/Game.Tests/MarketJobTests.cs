/*
 * Exercises the market place's buy list, sell dialog and caravan list. AtMarket builds the user's
 * town with a market at slot Market, speeds up the World clock and opens the chosen market item.
 * Offers and caravans are planted directly in the server's World collections, the client acts
 * through Run, and the tests check gold, lumber, offers and reports on the server. The checks on
 * arriving goods rely on the fast clock set in AtMarket.
 */
using GameEngineLib;
using StandIn;
using UnityEngine;
using Xunit;
using Town = StandIn.Town;

// The market jobs as a user does them, from the host against the server stand-in: the market place's
// buy list, sell dialog and caravan activity. The other player, its offers and the caravans are made
// through the stand-in's state.
public class MarketJobTests : JobTest
{
	/// <summary>
	/// One slot number serves both as the market's place in InTownWith and as the building that
	/// OpenBuilding opens.
	/// </summary>
	const int Market = 6;
	const ushort Lumber = (ushort)EnumTradeItems.g_TRADE_ITEM_LUMBER;
	Town mine;

	/// <summary>My town with a builders house and a market place, the market's dialog open on one of its items.</summary>
	void AtMarket(string email, string item)
	{
		mine = InTownWith(email, 2, (int)EnumBuildingIds.g_TOWN_BUILDING_BUILDERS_HOUSE, 1, Market, (int)EnumBuildingIds.g_TOWN_BUILDING_MARKET_PLACE, 1);
		// A 1000-times World clock lets caravans arrive while RunUntil is still polling.
		server.World.timeScale = 1000;
		OpenBuilding(Market);
		Run("click actionGrid/UIGrid/" + item + "(Clone)/ButtonInitScript");
	}

	TradeOffer Offer(Town town, uint count, uint price)
	{
		// Each offer gets a fresh token id and sells lumber from the given town.
		TradeOffer offer = new TradeOffer { id = World.NewToken(), seller = town.owner, town = town, type = Lumber, count = count, price = price };
		server.World.offers.Add(offer);
		return offer;
	}

	[Fact]
	public void AnOfferIsBoughtAndItsGoodsComeByCaravanButNotOneDearerThanMyGold()
	{
		Town other = server.World.NewPlayer(new Account { name = "other" }, "Zed").capital;
		TradeOffer dear = Offer(other, 100, 5000);
		Offer(other, 200, 50);
		AtMarket("amy@example.org", "marketListBuy");
		// The second row showing price 50 means both planted offers are listed.
		RunUntil(() => Run("show itemsTable/listItemPrefab(Clone)#2").Contains("priceLabel: 50"));
		// Lumber is set to zero so that mine.lumber >= 200 later proves the delivery arrived.
		mine.lumber = 0;

		// The first row is the 5000-gold offer, more gold than the user has, so its buy button
		// starts disabled.
		Assert.False(Script<UIButton>("itemsTable/listItemPrefab(Clone)/actionButton").isEnabled);
		// Both buttons are clicked. Only the affordable one may go through, leaving one offer and
		// one caravan.
		Run("click itemsTable/listItemPrefab(Clone)/actionButton", "click itemsTable/listItemPrefab(Clone)#2/actionButton");
		RunUntil(() => server.World.offers.Count == 1 && server.World.armies.Count == 1);
		Assert.Same(dear, server.World.offers[0]);
		// The price of 50 moves from buyer to seller, and both started from StartGold.
		Assert.Equal(World.StartGold - 50, mine.owner.gold);
		Assert.Equal(World.StartGold + 50, other.owner.gold);
		RunUntil(() => mine.lumber >= 200 && Script<GameEngine>("GameEngine(Clone)").InboxMessages().Exists(header => header.reportType == (byte)EnumReportTypes.g_REPORT_TRADE));
		Assert.Contains(other.owner.reports, report => report.type == (byte)EnumReportTypes.g_REPORT_LEAVING_TRADE_CARAVAN);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void GoodsPutUpForSaleLeaveTheTownAndComeBackWhenTheOfferIsTakenBack()
	{
		AtMarket("ben@example.org", "marketListSell");
		RunUntil(() => GameObject.Find("sellItemDialog(Clone)") != null);
		double lumber = mine.lumber;
		Run("type sellItemDialog(Clone)/amountInput 100000", "type sellItemDialog(Clone)/priceInput 10");
		// 100000 is more lumber than the town has, so the caravan error shows no-resources.
		RunUntil(() => Run("show sellItemDialog(Clone)/errorCaravansLabel").Contains("%%ERR_NO_RESOURCES"));
		Assert.False(Script<UIButton>("sellItemDialog(Clone)/placeNewSellButton").isEnabled);
		// With no price the button stays disabled even after two seconds.
		Run("type sellItemDialog(Clone)/amountInput 300", "type sellItemDialog(Clone)/priceInput", "wait 2");
		Assert.False(Script<UIButton>("sellItemDialog(Clone)/placeNewSellButton").isEnabled);

		Run("type sellItemDialog(Clone)/amountInput 300", "type sellItemDialog(Clone)/priceInput 40");
		RunUntil(() => Script<UIButton>("sellItemDialog(Clone)/placeNewSellButton").isEnabled);
		Run("send sellItemDialog(Clone) PlaceOrder");
		RunUntil(() => Run("show sellItemDialog(Clone)/itemsTable").Contains("amountLabel: 300"));
		Assert.Equal(300u, server.World.offers[0].count);
		// Listing 300 takes the goods out of the town at once. Production may add some back, so
		// the check allows a 50-unit margin.
		Assert.True(mine.lumber < lumber - 250);

		Run("click itemsTable/listItemPrefab(Clone)/actionButton");
		RunUntil(() => server.World.offers.Count == 0 && Run("show sellItemDialog(Clone)/emptyListLabel").Contains("%%DESCR_MARKET_NO_ITEMS_YOUR"));
		// Taking the offer back returns the goods, so lumber is at least what it was before the
		// sale.
		Assert.True(mine.lumber >= lumber);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MyCaravansOnTheirWayAreListed()
	{
		Town other = server.World.NewPlayer(new Account { name = "other" }, "Zed").capital;
		AtMarket("cal@example.org", "marketListActivity");
		// A caravan loaded with 700 iron is added straight to the World, heading from the user's
		// town to the other capital and due in 3600 ticks.
		Army caravan = new Army { owner = mine.owner, home = mine, startX = mine.x, startY = mine.y, destinationX = other.x, destinationY = other.y,
			speed = (ushort)EnumGlobalIds.g_TRADE_CARAVAN_SPEED, state = (byte)EnumArmyStateIds.g_ARMY_STATE_TRADE_DELIVERY, units = 1, iron = 700,
			departedAt = server.World.Ticks(), arrivesAt = server.World.Ticks() + 3600 };
		server.World.armies.Add(caravan);
		// RefreshTownArmies makes the client fetch the new army, because it was not made through
		// the client.
		Script<HeroEngine>("GameEngine(Clone)").RefreshTownArmies();

		Run("click caravanList(Clone)/outgoingFilter/ButtonInitScript");
		RunUntil(() => Run("show caravanList(Clone)/actionsTable").Contains("amount: 700"));
		Assert.Contains("x: " + other.x + " y: " + other.y, Run("show caravanList(Clone)/actionsTable"));
		Assert.Empty(Engine.Exceptions);
	}
}
