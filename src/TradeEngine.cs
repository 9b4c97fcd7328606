/*
 * Tracks how many trade caravans the player can send and which of the player's own offers are on
 * sale. Trade lists from GameEngine's tradeItemsGotEvent arrive in UpdateTradeItems, which keeps
 * the player's offers. CalculateCaravans then counts busy caravans as the hero engine's active
 * caravans plus the caravans reserved by offers from the current own town. The rest of maxCaravans
 * is available. Every caravan carries 2000 units, and the need and capacity methods use that
 * figure.
 */
using GameEngineLib;
using System.Collections;
using UnityEngine;

public class TradeEngine : GameLogObject {

	//Needed to check caravan counts
	private HeroEngine heroEngine;
	private GameEngine gameEngine;

	public ushort maxCaravans { get; private set; }//Max amount of caravans (market level determines this)
	public ushort busyCaravans { get; private set; }//Amount of caravans out on missions
	/// <summary>
	/// Cached result of CalculateCaravans; IsEnoughCaravans and AvailableCarryCapacity read it
	/// without recomputing.
	/// </summary>
	private ushort availableCaravans;//Amount of caravans that are free (NOTE: Does not count reserved caravans)

	private ArrayList itemsOnSale;

	public delegate void ItemsUpdated();
	public event ItemsUpdated saleItemsUpdated;

	public TradeEngine(){
		maxCaravans = 0;
		availableCaravans = 0;
		busyCaravans = 0;
		itemsOnSale = new ArrayList();
		gameEngine = GameEngine.Instance();
		heroEngine = gameEngine.GetComponent<HeroEngine>();
		// GameEngine and its HeroEngine must exist at construction; every later trade list from
		// the server then flows into UpdateTradeItems.
		gameEngine.tradeItemsGotEvent += new GameEngine.TradeItemsGet(UpdateTradeItems);
	}

	public void SetMaxCaravans(ushort marketPlaceLevel){//This should be set at loading
		// One caravan per market level, so level 3 gives 3 caravans.
		maxCaravans = marketPlaceLevel;

		CalculateCaravans();
	}

	public ArrayList ItemsOnSale() {
		return itemsOnSale;
	}

	public ushort AvailableCaravans() {
		CalculateCaravans();
		return availableCaravans;
	}

	private void CalculateCaravans() {
		busyCaravans = (ushort)(heroEngine.ActiveCaravanCount() + ReservedCaravans());

		// The clamp keeps the ushort subtraction from wrapping: max 2 with busy 3 yields 0
		// available.
		if (busyCaravans > maxCaravans) {
			availableCaravans = 0;
		}else {
			availableCaravans = (ushort)(maxCaravans - busyCaravans);
		}
	}

	private ushort ReservedCaravans() {
		ushort reservedCaravans = 0;
		foreach (TradeItemInternal item in itemsOnSale) {
			// Only offers posted from the current own town reserve caravans.
			if (item.x == gameEngine.CurrentOwnX() && item.y == gameEngine.CurrentOwnY()) {
				reservedCaravans += CalculateCaravanNeed(item.count);
			}
		}
		Log("TradeEngine::ReservedCaravans: " + reservedCaravans);
		return reservedCaravans;
	}

	public bool IsEnoughCaravans(uint amount) {
		return CalculateCaravanNeed(amount) <= availableCaravans;
	}

	public ushort CalculateCaravanNeed(uint amount) {
		float carrycapacity = 2000f;
		float availiable = 0.0f;
		availiable = amount / carrycapacity;
		// Rounds up: 4500 units gives 2.25 and so 3 caravans, 2000 gives 1, and 0 gives 0.
		return (ushort)Mathf.Ceil(availiable);
	}

	public uint AvailableCarryCapacity() {//Amount of resource one can carry with available caravan amount
		uint availableCapacity = (uint)availableCaravans * 2000u;
		return availableCapacity;
	}

	public uint MaxCarryCapacity() {//Max amount of resource one can carry
		uint maxCapacity = (uint)maxCaravans * 2000u;
		return maxCapacity;
	}

	public uint CaravanSpeed() {
		return 30;
	}

	public void SellSuccess() {
		LogError("TradeEngine::SellSuccess");
		heroEngine.RefreshTownArmies();
		gameEngine.Audio().TradeSuccess();
	}

	public void BuySuccess() {
		LogError("TradeEngine::BuySuccess");
	}

    public void UpdateTradeItems(TradeItemsGetJSONMessage tradeList) { //called once when entering map scene and hopefully each time trade is updated

		Log("TradeEngine::UpdateTradeItems - " + tradeList.returnedCount);
		ArrayList tempTradeItems = new ArrayList();
		for(int i = 0; i < tradeList.returnedCount; ++i) {
			if (tradeList.tradeItems[i].uid == gameEngine.PlayerId()) {
				TradeItemInternal newTradeItem = new TradeItemInternal();
				newTradeItem.count = tradeList.tradeItems[i].count;
				newTradeItem.price = tradeList.tradeItems[i].price;
				newTradeItem.action = tradeList.tradeItems[i].action;
				newTradeItem.uid = tradeList.tradeItems[i].uid;
				newTradeItem.id = tradeList.tradeItems[i].id;
				newTradeItem.type = tradeList.tradeItems[i].type;
				newTradeItem.x = tradeList.tradeItems[i].x;
				newTradeItem.y = tradeList.tradeItems[i].y;
				newTradeItem.time = tradeList.tradeItems[i].time;
				LogError("TE - TIme on sale: " + newTradeItem.time);

				tempTradeItems.Add(newTradeItem);
			}
		}
		// The list is replaced only when every returned item belongs to the player; otherwise the
		// old list stays, but caravans are still recomputed and listeners still notified.
		if(tempTradeItems.Count == tradeList.returnedCount) {
			itemsOnSale.Clear();

			foreach (TradeItemInternal newItem in tempTradeItems) {
				itemsOnSale.Add(newItem);	
			}

			gameEngine.MissionEngine().RefreshLocalMissions();
		}


		CalculateCaravans();
		if (saleItemsUpdated != null) {
			saleItemsUpdated.Invoke();
		}
	}
	
	private TradeItemInternal GetItemById(string itemId) {
		TradeItemInternal tTradeItemInternal = null;
		foreach (TradeItemInternal tradeItem in itemsOnSale) {
			if(tradeItem.id == itemId) {
				tTradeItemInternal = tradeItem;
				break;
			}			
		}
		return tTradeItemInternal;
	}

	
}



/// <summary>
/// Plain field copy of one trade list entry, filled in by UpdateTradeItems.
/// </summary>
public class TradeItemInternal : GameLogObject {
	public string id;
	public uint uid;
	public ushort x;
	public ushort y;	
	public ushort action;
	public ushort type;
	public uint count;
	public uint price;
	public uint time;
	
	public TradeItemInternal(){
		
	}
}
