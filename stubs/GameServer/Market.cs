// Stand-in for the game's game server (not rebuilt): the market. A town puts lumber, iron or stone up
// for sale at a price in gold; another player buys it, and the seller's caravans carry it to the buyer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GameEngineLib;

namespace StandIn
{
	/// <summary>An offer on the market: an amount of one good (EnumTradeItems) for a price in gold, from the seller's town, with the tick it was put up.</summary>
	public class TradeOffer
	{
		public string id;
		public Player seller;
		public Town town;
		public ushort type;
		public uint count;
		public uint price;
		public uint time;
	}

	public partial class GameService
	{
		/// <summary>How many offers a page of the market holds (chosen).</summary>
		const int OffersPage = 20;

		/// <summary>
		/// TradeItemsGetJSONMessage: the offers of one good ("ti", 0 for all) and one player ("fuid", 0 for all),
		/// from "ind" on. Only sales are put up (action 1), so no other action lists any.
		/// </summary>
		void TradeOffers(JsonElement root, Dictionary<string, object> reply)
		{
			long type = Number(root, "ti");
			long sellerId = Number(root, "fuid");
			bool sales = Number(root, "act") == (int)EnumTradeAction.g_TRADE_ACTION_OFFER_SELL;
			int start = (int)Math.Max(0, Number(root, "ind"));
			reply["ind"] = start;
			reply["list"] = world.offers
				.Where(offer => sales && (type <= 0 || offer.type == type)
					&& (sellerId <= 0 || offer.seller.id == sellerId))
				.Skip(start).Take(OffersPage)
				.Select(offer => (object)new Dictionary<string, object>
				{
					{ "_id", offer.id }, { "uid", offer.seller.id }, { "x", offer.town.x }, { "y", offer.town.y },
					{ "act", (int)EnumTradeAction.g_TRADE_ACTION_OFFER_SELL }, { "ti", offer.type }, { "tc", offer.count }, { "tp", offer.price }, { "tim", offer.time }
				}).ToList();
		}

		/// <summary>
		/// TradeOfferJSONMessage from the player's town ("x", "y"): 1 puts "tc" of good "ti" up for "tp" gold, the
		/// goods leaving the town and reserving the caravans they need; 3 buys offer "id": the buyer pays the
		/// seller, and the seller's caravans set out with the goods (the buyer told of them on their way, the
		/// seller that they left); 4 takes one's own offer back, the goods returning to the town. The reply
		/// names the sales (action 1), the list the client asks for again after an error.
		/// </summary>
		void Trade(Player player, JsonElement root, Dictionary<string, object> reply)
		{
			Town town = world.TownAt((int)Number(root, "x"), (int)Number(root, "y"));
			long action = Number(root, "act");
			string id = Text(root, "id");
			TradeOffer offer = world.offers.Find(each => each.id == id);
			uint now = world.Ticks();
			reply["act"] = (int)EnumTradeAction.g_TRADE_ACTION_OFFER_SELL;
			town?.SettleResources(now);
			if (town == null)
			{
				reply["sta"] = NoTown;
			}
			else if (town.owner != player)
			{
				reply["sta"] = (int)EnumErrorIds.g_ERROR_TOWN_PLAYER_NOT_OWNER;
			}
			else if (action == (int)EnumTradeAction.g_TRADE_ACTION_OFFER_SELL)
			{
				ushort type = (ushort)Math.Max(0, Number(root, "ti"));
				uint count = (uint)Math.Max(0, Number(root, "tc"));
				if (type < (ushort)EnumTradeItems.g_TRADE_ITEM_LUMBER || type > (ushort)EnumTradeItems.g_TRADE_ITEM_STONE)
				{
					reply["sta"] = (int)EnumErrorIds.g_ERROR_TOWN_TRADE_INVALID_ITEM_ID;
				}
				else if (count == 0)
				{
					reply["sta"] = (int)EnumErrorIds.g_ERROR_TOWN_TRADE_NOTHING_TO_TRADE;
				}
				else if (Goods(town, type) < count)
				{
					reply["sta"] = (int)EnumErrorIds.g_ERROR_TOWN_NO_RESOURCES;
				}
				else if (Caravans(count) > FreeCaravans(town))
				{
					reply["sta"] = (int)EnumErrorIds.g_ERROR_TOWN_TRADE_NOT_ENOUGH_CARAVANS;
				}
				else
				{
					Goods(town, type) -= count;
					world.offers.Add(new TradeOffer { id = World.NewToken(), seller = player, town = town, type = type, count = count,
						price = (uint)Math.Max(0, Number(root, "tp")), time = now });
				}
			}
			else if (action != (int)EnumTradeAction.g_TRADE_ACTION_OFFER_ACCEPT && action != (int)EnumTradeAction.g_TRADE_ACTION_OFFER_CANCEL)
			{
				reply["sta"] = (int)EnumErrorIds.g_ERROR_TOWN_TRADE_INVALID_ACTION_ID;
			}
			else if (offer == null)
			{
				reply["sta"] = NotFound;
			}
			else if ((offer.seller == player) != (action == (int)EnumTradeAction.g_TRADE_ACTION_OFFER_CANCEL))
			{
				// One buys another's offer, and takes back only one's own.
				reply["sta"] = (int)EnumErrorIds.g_ERROR_TOWN_TRADE_INVALID_USER_ID;
			}
			else if (action == (int)EnumTradeAction.g_TRADE_ACTION_OFFER_CANCEL)
			{
				world.offers.Remove(offer);
				offer.town.SettleResources(now);
				Goods(offer.town, offer.type) = Math.Min(Goods(offer.town, offer.type) + offer.count, offer.town.StorageMax());
			}
			else if (player.gold < offer.price)
			{
				reply["sta"] = (int)EnumErrorIds.g_ERROR_PLAYER_NOT_ENOUGH_GOLD;
			}
			else
			{
				world.offers.Remove(offer);
				player.gold -= offer.price;
				offer.seller.gold += offer.price;
				Army caravan = NewArmy(offer.seller, offer.town, town.x, town.y, now);
				caravan.speed = (ushort)EnumGlobalIds.g_TRADE_CARAVAN_SPEED;
				caravan.state = (byte)EnumArmyStateIds.g_ARMY_STATE_TRADE_DELIVERY;
				caravan.units = (byte)Caravans(offer.count);
				caravan.lumber = offer.type == (ushort)EnumTradeItems.g_TRADE_ITEM_LUMBER ? offer.count : 0;
				caravan.iron = offer.type == (ushort)EnumTradeItems.g_TRADE_ITEM_IRON ? offer.count : 0;
				caravan.stone = offer.type == (ushort)EnumTradeItems.g_TRADE_ITEM_STONE ? offer.count : 0;
				caravan.offer = offer;
				caravan.arrivesAt = now + TravelTime(caravan);
				world.armies.Add(caravan);
				AnnounceArmy(caravan, player, EnumReportTypes.g_REPORT_INCOMING_TRADE_CARAVAN);
				AnnounceArmy(caravan, offer.seller, EnumReportTypes.g_REPORT_LEAVING_TRADE_CARAVAN);
			}
		}

		/// <summary>A town's stock of a good, lumber, iron or stone.</summary>
		static ref double Goods(Town town, ushort type)
		{
			if (type == (ushort)EnumTradeItems.g_TRADE_ITEM_LUMBER)
			{
				return ref town.lumber;
			}
			if (type == (ushort)EnumTradeItems.g_TRADE_ITEM_IRON)
			{
				return ref town.iron;
			}
			return ref town.stone;
		}

		/// <summary>The caravans an amount of goods needs, g_TRADE_CARAVAN_CARRY_MAX each.</summary>
		static long Caravans(long amount)
		{
			return (amount + (int)EnumGlobalIds.g_TRADE_CARAVAN_CARRY_MAX - 1) / (int)EnumGlobalIds.g_TRADE_CARAVAN_CARRY_MAX;
		}

		/// <summary>A town's caravans, one a level of its market place, less those on their way and those its offers hold, as the client counts them.</summary>
		long FreeCaravans(Town town)
		{
			return town.Level(EnumBuildingIds.g_TOWN_BUILDING_MARKET_PLACE) - world.armies.Where(army => army.home == town).Sum(army => army.units)
				- world.offers.Where(offer => offer.town == town).Sum(offer => Caravans(offer.count));
		}
	}
}
