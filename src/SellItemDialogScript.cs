/*
 * Drives a market dialog for putting one town resource up for sale and for listing the player's
 * own open sales at the current town. Start localizes the labels, selects lumber and hooks the
 * inputs. It also subscribes OwnItemsReceived to the trade engine's sale-list event and
 * CheckNewSellItem to the one-second game tick, then requests the list. CheckNewSellItem re-reads
 * the amount and price texts on every tick and alone decides whether the sell button is enabled.
 * Resource ids are shared across methods as 1 lumber, 2 iron and 3 stone, and the rows built by
 * OwnItemsReceived send their cancel clicks to CancelTrade.
 */
using System;
using UnityEngine;

public class SellItemDialogScript : SubDialog
{
	public UIPopupList filterList;
	public UISprite selectedIcon;
	public UILabel selectAmountLabel;
	public UIInput amountInput;
	public UIInput priceInput;
	public UILabel pricePerUnit;
	public UILabel selectPriceLabel;
	public UILabel reservedCaravansLabel;
	public UISprite reservedCaravansIcon;
	public UIButton placeNewSellButton;
	public UIButton addMoreBtn;

	public UILabel availabelCaravansLabel;
	public UILabel errorCaravansLabel;
	public UILabel caravanCountLabel;
	public UILabel caravanCarryLabel;
	public UILabel caravanCapacity;

	public UILabel placeNewSellLabel;

	public UITable itemsTable;
	public GameObject listItemPrefab;
	public GlobalListHeaderElement headerElement;
	public UILabel emptyListLabel;

	private HeroEngine heroEngine;
	private TradeEngine tradeEngine;

	public ItemsToSellScript itemsToSell;

	/// <summary>
	/// Resource id of the chosen resource: 1 lumber, 2 iron, 3 stone. Any other value makes
	/// CheckNewSellItem report missing resources.
	/// </summary>
	private int selectedItem;
	private uint selectedAmount;

	/// <summary>
	/// Localized resource names serve both as popup entries and as the texts FilterChanged compares
	/// the chosen entry against to recover the id.
	/// </summary>
	private string filterLumber;
	private string filterStone;
	private string filterIron;

	public UILabel addMoreBtnLabel;
		
	private void Start()
	{
		GuiCoreInit();
		if(this.gUIStateManager.state == ViewStates.viewStates.worldView)
		{
			GuiWorldViewInit();
		}
		else
		{
			GuiTownViewInit();
		}
		dialogHeader.text = Language.Get("%%BTN_SELL");
		
		itemsToSell.selectItemsLabel.text = Language.Get("%%DESCR_MARKET_SELECT_ITEMS");
		selectAmountLabel.text = Language.Get("%%DESCR_MARKET_SELECT_AMOUNT");
		selectPriceLabel.text = Language.Get("%%DESCR_MARKET_SELECT_TOTAL_PRICE");
		
		headerElement.merchantLabel.text = Language.Get("%%DESCR_MARKET_RESERVED_CARAVANS");
		headerElement.priceLabel.text = Language.Get("%%TITLE_MARKET_PRICE");
		
		filterLumber = Language.Get("%%NAME_LUMBER");
		filterStone = Language.Get("%%NAME_STONE");
		filterIron = Language.Get("%%NAME_IRON");
		
		SetFilters(1);

		placeNewSellLabel.text = Language.Get("%%DESCR_MARKET_PLACE_NEW_SELL");

		UIEventListener.Get(amountInput.gameObject).onSelect += OnAmountInputSelect;
		UIEventListener.Get(priceInput.gameObject).onSelect += OnPriceInputSelect;
		
		heroEngine = gameEngine.GetComponent<HeroEngine>();
		
		tradeEngine = gameEngine.TradeEngine();
		availabelCaravansLabel.text = Language.Get("%%DESCR_MARKET_AVAILABLE_CARAVANS");
		caravanCarryLabel.text = Language.Get("%%DESCR_MARKET_AVAILABLE_CARRY");
		// Shows zero reserved caravans out of those available until CheckNewSellItem runs.
		SetReservedCaravansText(" 0/" + tradeEngine.AvailableCaravans(), false);
		pricePerUnit.text = "";
		
		// Both subscriptions are removed in OnDestroy. OwnItemsReceived rebuilds the table each
		// time the trade engine raises saleItemsUpdated.
		tradeEngine.saleItemsUpdated += OwnItemsReceived;
		
		gameEngine.GameTime().OneSecChanged += CheckNewSellItem;
		
		GetTradeItems();

		// The label matches the fixed step of 2000 that AddResources adds per click.
		addMoreBtnLabel.text = "+"+2000;
	}
	
	/// <summary>
	/// The same text goes to both labels, and isError picks which one is visible. Errors also hide
	/// the caravan icon, so callers that want the icon shown re-enable it afterwards.
	/// </summary>
	private void SetReservedCaravansText(string message, bool isError)
	{
		reservedCaravansLabel.gameObject.SetActive(!isError);
		errorCaravansLabel.gameObject.SetActive(isError);
		reservedCaravansIcon.gameObject.SetActive(!isError);
		reservedCaravansLabel.text = message;
		errorCaravansLabel.text = message;
	}
	
	/// <summary>
	/// When the amount field gains focus it is emptied, together with an enabled UIInputExtender,
	/// so the user types a fresh value; losing focus changes nothing. An empty field parses as 0 in
	/// CheckNewSellItem, which disables the sell button.
	/// </summary>
	private void OnAmountInputSelect(GameObject go, bool state)
	{
		if(state)
		{
			UIInput input = go.GetComponent<UIInput>();
			if(input != null)
			{
				input.selected = true;
				input.text = string.Empty;
				UIInputExtender extender = input.GetComponent<UIInputExtender>();
				if(extender != null && extender.enabled)
				{
					extender.SetText(string.Empty, false);
				}
			}
		}
	}

	/// <summary>
	/// Same clearing as OnAmountInputSelect, for the price field. An empty price fails to parse, so
	/// the button stays disabled until a number is typed.
	/// </summary>
	private void OnPriceInputSelect(GameObject go, bool state)
	{
		if(state)
		{
			UIInput input = go.GetComponent<UIInput>();
			if(input != null)
			{
				input.selected = true;
				input.text = string.Empty;
				UIInputExtender extender = input.GetComponent<UIInputExtender>();
				if(extender != null && extender.enabled)
				{
					extender.SetText(string.Empty, false);
				}
			}
		}
	}
	
	/// <summary>
	/// Undoes the four subscriptions made in Start so the engines and inputs stop calling into this
	/// dialog.
	/// </summary>
	private void OnDestroy()
	{
		tradeEngine.saleItemsUpdated -= OwnItemsReceived;
		gameEngine.GameTime().OneSecChanged -= CheckNewSellItem;
		UIEventListener.Get(amountInput.gameObject).onSelect -= OnAmountInputSelect;
		UIEventListener.Get(priceInput.gameObject).onSelect -= OnPriceInputSelect;
	}

	private void GetTradeItems()
	{
		// Requests the sale list with the player's id; the table itself is rebuilt only in
		// OwnItemsReceived.
		gameEngine.GetTradeItems(0, 1, 0, gameEngine.PlayerId());
	}

	//=============================================================================
	// Add 2'000 resources
	//=============================================================================
	private void AddResources()
	{
		// Empty or non-numeric text counts as 0, so the first click yields 2000.
		uint amount = 0;
		UInt32.TryParse(amountInput.text, out amount);
		amount = amount + 2000;

		// If the raised amount reaches the town's stock and caravans suffice, it is cut to the
		// stock; if caravans do not suffice, it falls back to the previous value. Example with
		// 4000 lumber: 3000 becomes 5000, then 4000 if caravans can carry it, otherwise it stays
		// 3000. Without a townGameServer or with another id, the raised value is kept.
		if(selectedItem == 1 && townGameServer != null)
		{
		    if (amount >= townGameServer.townData.lumber && tradeEngine.IsEnoughCaravans(amount)) 
			{
				amount = townGameServer.townData.lumber;
		    } 
			else if (!tradeEngine.IsEnoughCaravans(amount)) 
			{
				amount = amount - 2000;
			}
		}
		else if(selectedItem == 2 && townGameServer != null)
		{
		    if (amount >= townGameServer.townData.iron && tradeEngine.IsEnoughCaravans(amount)) 
			{
				amount = townGameServer.townData.iron;
		    } 
			else if (!tradeEngine.IsEnoughCaravans(amount)) 
			{
				amount = amount - 2000;
			}
		}
		else if(selectedItem == 3 && townGameServer != null)
		{
		    if (amount >= townGameServer.townData.stone && tradeEngine.IsEnoughCaravans(amount)) 
			{
				amount = townGameServer.townData.stone;
		    } 
			else if (!tradeEngine.IsEnoughCaravans(amount)) 
			{
				amount = amount - 2000;
			}
		}

		amountInput.text = amount+"";
		// Re-validates at once instead of waiting for the next tick, updating the caravan text and
		// the sell button.
		CheckNewSellItem();
	}

	private void OwnItemsReceived()
	{
		LogError("SellItemDialogScript::TradeItemsReceived: "+tradeEngine.ItemsOnSale().Count);
		
		caravanCountLabel.text = tradeEngine.AvailableCaravans() + "/" + tradeEngine.maxCaravans;
		caravanCapacity.text = tradeEngine.AvailableCarryCapacity() + "/" + tradeEngine.MaxCarryCapacity();
		
		CommonUtils.ClearUITable(itemsTable);
		
		// The header shows when any sale exists, even one from another town. The rows and the
		// empty message depend only on sales at the current own coordinates.
		headerElement.gameObject.SetActive(tradeEngine.ItemsOnSale().Count > 0);
		headerElement.merchantLabel.text = Language.Get("%%DESCR_MARKET_RESERVED_CARAVANS");
		headerElement.priceLabel.text = Language.Get("%%TITLE_MARKET_PRICE");
		headerElement.itemsLabel.text = Language.Get("%%NAME_ITEM");
		headerElement.distanceLabel.text = Language.Get("%%NAME_TIME");
		
		// The first pass only counts matching sales, so the empty message can be shown and the
		// method left with the table already cleared.
		int count = 0;
		for (int i = 0; i < tradeEngine.ItemsOnSale().Count; i++)
		{
			TradeItemInternal item = (TradeItemInternal)tradeEngine.ItemsOnSale()[i];
			if (item.x == gameEngine.CurrentOwnX() && item.y == gameEngine.CurrentOwnY())
			{
				count++;
			}
		}
		
		if(count == 0)
		{
			emptyListLabel.text = Language.Get("%%DESCR_MARKET_NO_ITEMS_YOUR");
			return;
		}
		
		emptyListLabel.text = string.Empty;
		
		int index = 0;
		foreach(TradeItemInternal t in tradeEngine.ItemsOnSale())
		{
			if(t.x == gameEngine.CurrentOwnX() && t.y == gameEngine.CurrentOwnY())
			{
				TradeItemElementScript item = NGUITools.AddChild(itemsTable.gameObject, listItemPrefab).GetComponent<TradeItemElementScript>();
				item.amountLabel.text = t.count + "";
				item.priceLabel.text = t.price + "";
				
				// End time is the current game time plus the remaining seconds, printed in the
				// short date-time format of the current language.
				int remainingTime = GameEngine.Instance().RemainingTime(t.time);
				
				DateTime time = GameEngine.Instance().GameTime().GetCurrentGameTime().AddSeconds(remainingTime);

				item.timeLabel.text = "";
				item.distanceLabel.text = time.ToString(LanguageWrapper.GetShortDateTimeFormat());
				item.merchantLabel.gameObject.SetActive(false);
				item.reservedCaravansLabel.gameObject.SetActive(true);
				// Caravans this sale ties up, computed from its count with the same call
				// CheckNewSellItem uses.
				item.reservedCaravansLabel.text = ""+tradeEngine.CalculateCaravanNeed(t.count);
				// The row's button carries the sale id and calls CancelTrade with it; its label
				// replaces the Buy text the row sets in Awake.
				item.actionButton.buttonIdStr = t.id;
				item.actionButton.buttonClickedEventStr += CancelTrade;
				item.actionButton.buttonLabel.text = Language.Get("%%BTN_CANCEL");
				
				item.typeIcon.spriteName = CommonUtils.GetTradeItemIconName(t.type);
				// Unit price is shown with up to three decimals; for example, a price of 500 for
				// 2000 units gives 0.25.
				float priceBuyUnit = (float)t.price/(float)t.count;
				item.priceExtraLabel.text = string.Format("{0:0.###}", priceBuyUnit);
				item.merchantExtraLabel.text = string.Empty;
						
				item.timeAtDestination.transform.parent.gameObject.SetActive(false);

				// Striping uses index, which counts only shown rows, so colors alternate even when
				// sales from other towns are skipped.
				if(index%2 == 0)
				{
					item.background.color = UIFontStyle.SpriteListItemEvenColor;
				}
				else
				{
					item.background.color = UIFontStyle.SpriteListItemOddColor;
				}
				index++;
			}
		}
		
		itemsTable.Reposition();
	}
	
	private void CancelTrade(string itemId)
	{
		LogError("SellItemDialog::CancelTrade - "+itemId);
		
		// After the cancel request the town resources are refreshed and the list is requested
		// again. The row stays until OwnItemsReceived rebuilds the table.
		gameEngine.SendCancelTransaction(itemId);
		// Update town resources
		if(townGameServer != null)
		{
			townGameServer.UpdateTownResources();
		}

		GetTradeItems();
	}

	/// <summary>
	/// Refills the popup with the three names and shows the name and icon for the given id. The
	/// popup order is lumber, stone, iron, while the ids are 1, 3, 2.
	/// </summary>
	private void SetFilters(ushort filter)
	{
		filterList.items.Clear();
		selectedItem = filter;
		filterList.items.Add(filterLumber);
		filterList.items.Add(filterStone);
		filterList.items.Add(filterIron);

		if(selectedItem == 2)
		{
			filterList.selection = filterIron;
			selectedIcon.spriteName = "IconIron";
		}
		else if(selectedItem == 1)
		{
			filterList.selection = filterLumber;
			selectedIcon.spriteName = "IconTree";
		}
		else if(selectedItem == 3)
		{
			filterList.selection = filterStone;
			selectedIcon.spriteName = "IconStone";
		}
		
		// Removing before adding keeps a single FilterChanged handler however often this runs,
		// since FilterChanged itself calls back into here.
		filterList.onSelectionChange -= FilterChanged;
		filterList.onSelectionChange += FilterChanged;
	}
	
	private void FilterChanged(string newFilter)
	{
		// Maps the chosen localized name back to an id; text that matches none keeps the previous
		// id.
		if(newFilter == filterLumber)
		{
			selectedItem = 1;
		}
		else if(newFilter == filterStone)
		{
			selectedItem = 3;
		}	
		else if(newFilter == filterIron)
		{
			selectedItem = 2;
		}
		
		SetFilters((ushort)selectedItem);
	}
	
	/// <summary>
	/// Enables the sell button only when the town is not under attack, the amount is above 0, the
	/// town holds that much of the chosen resource, enough caravans are free and a price is entered.
	/// </summary>
	private void CheckNewSellItem()
	{
		// Non-numeric or empty text leaves amount at 0.
		uint amount = 0;
		UInt32.TryParse(amountInput.text, out amount);
		selectPriceLabel.gameObject.SetActive(true);
		
		// Avoid trading during attack.
		if(gameEngine.currentState == GameEngineLib.EnumTownStateIds.g_TOWN_STATE_UNDER_ATTACK)
		{
			SetReservedCaravansText(Language.Get("%%DESRC_MARKET_TOWN_UNDER_ATTACK"), true);
			selectPriceLabel.gameObject.SetActive(false);
			reservedCaravansIcon.gameObject.SetActive(false);
			placeNewSellButton.isEnabled = false;
			return;
		}
		
		if(amount == 0)
		{
			// A zero amount returns before the price is read, so the per-unit text keeps its last
			// value.
			SetReservedCaravansText("0/" + tradeEngine.AvailableCaravans(), false);
			placeNewSellButton.isEnabled = false;
			return;
		}

		selectedAmount = amount;
		
		uint price = 0;
		// A failed price parse leaves price at 0 and blocks only the button at the end, while the
		// per-unit text shows 0. Example: 1500 for 2000 units shows 0.75.
		bool priceValid = UInt32.TryParse(priceInput.text, out price);
		float pricePer = (float)price/(float)amount;
		pricePerUnit.text = string.Format(Language.Get("%%DESCR_MARKET_PER_UNIT"), string.Format("{0:0.###}", pricePer));

		bool enoughAmount = false;
		// Stays false without a townGameServer or for an unknown id, which leads to the
		// no-resources error.
		if(selectedItem == 1 && townGameServer != null)
		{
			if(amount <= townGameServer.townData.lumber)
			{
				enoughAmount = true;
			}
		}
		else if(selectedItem == 2 && townGameServer != null)
		{
			if(amount <= townGameServer.townData.iron)
			{
				enoughAmount = true;
			}
		}
		else if(selectedItem == 3 && townGameServer != null)
		{
			if(amount <= townGameServer.townData.stone)
			{
				enoughAmount = true;
			}
		}
		
		if(enoughAmount)
		{
			ushort caravansNeeded = tradeEngine.CalculateCaravanNeed(amount);
			if(caravansNeeded > tradeEngine.AvailableCaravans())
			{
				SetReservedCaravansText(Language.Get("%%DESCR_MARKET_NOT_ENOUGH_CARAVANS"), true);
				placeNewSellButton.isEnabled = false;
			}
			else
			{
				SetReservedCaravansText(caravansNeeded + "/" + tradeEngine.AvailableCaravans(), false);
				reservedCaravansIcon.gameObject.SetActive(true);
				// Stock and caravans pass here, so only a parsable price is still needed; a price
				// of 0 parses and enables the button.
				placeNewSellButton.isEnabled = priceValid;
			}
		}
		else
		{
			SetReservedCaravansText(Language.Get("%%ERR_NO_RESOURCES"), true);
			reservedCaravansIcon.gameObject.SetActive(false);
			placeNewSellButton.isEnabled = false;
		}
	}
	
	/// <summary>
	/// Empty or non-numeric text places no order; the button is enabled only after CheckNewSellItem
	/// saw a nonzero amount.
	/// </summary>
	private void PlaceOrder()
	{
		LogError("SellItemDialogScript::PlaceOrder - "+selectedItem+", amount: "+amountInput.text+", price: "+priceInput.text);
		
		uint amount;
		uint price;
		// Returns without sending if either text is not a number.
		if(!UInt32.TryParse(amountInput.text, out amount) || !UInt32.TryParse(priceInput.text, out price))
		{
			return;
		}
		
		// The cast turns the stored resource id into the ushort the send call takes.
		gameEngine.SendSellTransaction((ushort)selectedItem, amount, price);
		
		gameEngine.Audio().TradeSend();

		// Update town resources
		if(townGameServer != null)
		{
			townGameServer.UpdateTownResources();
		}

		// Clears the remembered amount and requests the list again. The input texts are left as
		// they are and re-checked on the next tick.
		selectedAmount = 0;
		GetTradeItems();
	}
}
