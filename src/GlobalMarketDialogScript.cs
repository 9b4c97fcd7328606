/*
 * Shows the global market's buy list one server page at a time. A page is requested from the game
 * engine with a filter, the buy action and a start index. The reply arrives through
 * tradeItemsGotEvent in TradeItemsReceived, which records the page bounds and rebuilds the rows.
 * New requests come from the filter popup (back to index 0), from dragging past either end of the
 * scroll panel in Update, and from an empty reply past index 0. The page size maxItems, taken from
 * the first reply with items, is the step used to move forward and back.
 */
using UnityEngine;

public class GlobalMarketDialogScript : SubDialog {

	private const ushort FILTER_ALL = 0;
	private const ushort FILTER_LUMBER = 1;
	private const ushort FILTER_IRON = 2;
	private const ushort FILTER_STONE = 3;

	public UITable itemsTable;
	public UILabel emptyListLabel;
	public GlobalListHeaderElement headerElement;
	public GameObject listItemPrefab;
	public UIButton nextItemButton;
	public UIButton prevItemButton;
	public UIDraggablePanel dragPanel;
	private ushort currentFilter;
	private uint currentStartIndex;
	private uint currentEndIndex;
	private ushort currentAction = 1; //1 is buy action
	private byte maxItems;
	/// <summary>
	/// The player's own position, fixed in Awake, is used for each item's distance and travel time.
	/// </summary>
	private Vector2 myLocation;

	private float prevY = float.NaN;
	/// <summary>
	/// Starts at one second, so drag paging can't happen right after opening.
	/// </summary>
	private float cooldownRemaining = 1.0f;
	
	void Awake () {
		GuiCoreInit();
		if (gUIStateManager.state == ViewStates.viewStates.worldView)
			GuiWorldViewInit();
		else {
			GuiTownViewInit();
		}
		myLocation = new Vector2(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
		gameEngine.tradeItemsGotEvent += TradeItemsReceived;
		dialogHeader.text = Language.Get("%%BTN_BUY");
		prevItemButton.isEnabled = false;
		
		SetFilters(currentFilter);
	}

	void OnDestroy() {
		if(gameEngine != null) {
			gameEngine.tradeItemsGotEvent -= TradeItemsReceived;
		}
	}

	private void LaunchPlayerCard(int playerId) {
		LogError("ActionsSummaryList::LaunchPlayerCard - id: "+playerId);
		uiManager.LaunchPlayerCard().SetValues((uint)playerId);
	}

	private void TradeItemsReceived(TradeItemsGetJSONMessage tradeList) {
		LogError("GlobalMarketDialogScript::TradeItemsReceived: "+tradeList.returnedCount);
		// The page size is fixed by the first reply with items, e.g. 10. Any later reply shorter
		// than that is treated as the last page and disables the next button.
		if(maxItems == 0) {
			maxItems = tradeList.returnedCount; //trade item count should stay the same for UI
		}
		if(tradeList.returnedCount == 0) {
			nextItemButton.isEnabled = false;
		}
		currentEndIndex = tradeList.startIndex + tradeList.returnedCount;
		currentStartIndex = tradeList.startIndex;
		// An empty page past the start steps back. For example, startIndex 30 with maxItems 10
		// requests from 20, and that reply rebuilds the list again.
		if(tradeList.returnedCount == 0 && currentStartIndex > 0) {
			currentStartIndex = tradeList.startIndex;
			GetPreviousItems();
		}
		if(tradeList.returnedCount < maxItems) {
			nextItemButton.isEnabled = false;
		}
		
		CommonUtils.ClearUITable(itemsTable);
		uint myGold = gameEngine.PlayerDetails().gold;
		uint caravanSpeed = gameEngine.TradeEngine().CaravanSpeed();
		WorldTownEngine wte = gameEngine.GetComponent<WorldTownEngine>();
		
		if(tradeList.returnedCount == 0) {
			emptyListLabel.text = Language.Get("%%DESCR_MARKET_NO_ITEMS");
		}
		else {
			emptyListLabel.text = string.Empty;
			for(int i = 0; i < tradeList.returnedCount; i++) {
				Log("Item distance: "+GetDistance(tradeList.tradeItems[i].x, tradeList.tradeItems[i].y)+", index: "+i+", id: "+tradeList.tradeItems[i].id);
				TradeItemElementScript item = NGUITools.AddChild(itemsTable.gameObject, listItemPrefab).GetComponent<TradeItemElementScript>();
				item.tradeItemSizeChangedEvent += TradeItemSizeChanged;
				item.amountLabel.text = ""+tradeList.tradeItems[i].count;
				item.priceLabel.text = ""+tradeList.tradeItems[i].price;
				item.playerCardButton.buttonId = (int)tradeList.tradeItems[i].uid;
				item.playerCardButton.buttonClickedEvent += LaunchPlayerCard;
				item.timeLabel.text = string.Empty;
				int dist = GetDistance(tradeList.tradeItems[i].x,tradeList.tradeItems[i].y);
				item.distanceLabel.text = ""+dist;
				item.merchantLabel.text = ""+tradeList.tradeItems[i].uid;
				item.actionButton.buttonIdStr = tradeList.tradeItems[i].id;
				item.actionButton.buttonClickedEventStr += BuyItem;
				item.typeIcon.spriteName = CommonUtils.GetTradeItemIconName(tradeList.tradeItems[i].type);
				
				// An item that costs more gold than the player holds gets a disabled,
				// half-transparent buy button.
				if(myGold < tradeList.tradeItems[i].price) {
					item.actionButton.gameObject.GetComponent<UIButton>().isEnabled = false;
					item.actionButton.buttonLabel.alpha = 0.5f;
				}
				
				// Per-unit price with up to three decimals; e.g. price 100 for 3 units shows
				// 33.333.
				float pricePerUnit = ((float)tradeList.tradeItems[i].price / (float)tradeList.tradeItems[i].count);
				item.priceExtraLabel.text = string.Format("{0:0.###}",pricePerUnit);
				item.timeAtDestination.text = CommonUtils.TimeToDestination((int)caravanSpeed, new Vector2(tradeList.tradeItems[i].x,tradeList.tradeItems[i].y), myLocation);
				item.targetTown = wte.GetOrFetchTownInfo(tradeList.tradeItems[i].x,tradeList.tradeItems[i].y,tradeList.tradeItems[i].uid);
				
				if(i%2 == 0) item.background.color = UIFontStyle.SpriteListItemEvenColor;
				else item.background.color = UIFontStyle.SpriteListItemOddColor;
			}
			
			itemsTable.Reposition();
			dragPanel.ResetPosition();
		}
	}

	private void TradeItemSizeChanged(bool opened) {
		LogError("GlobalMarketDialogScript::TradeItemSizeChanged");
		dragPanel.scrollWheelFactor = 1.0f;
		// Opening an item while the list is scrolled to its end (0.98 or more) nudges the panel by
		// a fixed step.
		if(opened && dragPanel.verticalScrollBar.scrollValue >= 0.98f) {
			dragPanel.Scroll(-0.45f);
		}
	}
	
	private int GetDistance(ushort x, ushort y) {
		return CommonUtils.Distance(myLocation, new Vector2(x,y));
	}

	/// <summary>
	/// The popup reports the displayed text, so the filter is found by matching the same localized
	/// names SetFilters added. Text that matches none of them keeps the old filter but still
	/// reloads from index 0.
	/// </summary>
	private void FilterChanged(string newFilter) {
		if(newFilter == Language.Get("%%FILTER_ALL")) {
			currentFilter = FILTER_ALL;
		}
		else if(newFilter == Language.Get("%%NAME_LUMBER")) {
			currentFilter = FILTER_LUMBER;
		}
		else if(newFilter == Language.Get("%%NAME_STONE")) {
			currentFilter = FILTER_STONE;
		}
		else if(newFilter == Language.Get("%%NAME_IRON")) {
			currentFilter = FILTER_IRON;
		}
		CommonUtils.ClearUITable(itemsTable);
		currentStartIndex = 0;
		nextItemButton.isEnabled = true;
		LogError("GlobalMarketDialogScrip::FilterChanged - new filter: "+newFilter+", current filter: "+currentFilter+", startIndex: "+currentStartIndex);
		gameEngine.GetTradeItems(currentFilter, currentAction, currentStartIndex, 0);
	}
	
	/// <summary>
	/// The popup order is All, Lumber, Stone, Iron, while the codes are 0, 1, 3, 2, so codes map to
	/// popup entries only through their names. The handler is removed before it is added, so
	/// repeated calls leave one subscription.
	/// </summary>
	private void SetFilters(ushort filter) {
		headerElement.filterList.items.Clear();
		currentFilter = filter;
		
		headerElement.filterList.items.Add(Language.Get("%%FILTER_ALL"));
		headerElement.filterList.items.Add(Language.Get("%%NAME_LUMBER"));
		headerElement.filterList.items.Add(Language.Get("%%NAME_STONE"));
		headerElement.filterList.items.Add(Language.Get("%%NAME_IRON"));
		if(currentFilter == FILTER_ALL)
			headerElement.filterList.selection = Language.Get("%%FILTER_ALL");
		else if(currentFilter == FILTER_IRON)
			headerElement.filterList.selection = Language.Get("%%NAME_IRON");
		else if(currentFilter == FILTER_LUMBER)
			headerElement.filterList.selection = Language.Get("%%NAME_LUMBER");
		else if(currentFilter == FILTER_STONE)
			headerElement.filterList.selection = Language.Get("%%NAME_STONE");
		
		headerElement.filterList.onSelectionChange -= FilterChanged;
		headerElement.filterList.onSelectionChange += FilterChanged;
	}

	private void BuyItem(string itemId) {
		LogError("GlobalMarketDialog::BuyItem: "+itemId);
		gameEngine.SendTradeTransaction(currentAction, itemId);
		// The bought row is removed locally instead of refetching the page; only the first row
		// with that item id is removed.
		gameEngine.GetPlayerData(false);
		
		for(int i = 0; i < itemsTable.transform.childCount; i++) {
			TradeItemElementScript child = itemsTable.transform.GetChild(i).gameObject.GetComponent<TradeItemElementScript>();
			if(child != null && child.actionButton.buttonIdStr == itemId) {
				// Destroy only takes effect at the end of the frame, so the row is deactivated
				// first to keep it out of the Reposition call below.
				child.gameObject.SetActive(false);
				Destroy (child.gameObject);
				break;
			}
		}
		itemsTable.Reposition();
		dragPanel.ResetPosition();
	}

	private void GetNextItems() {
		LogError("GlobaldMarketDialogScript::GetNextItems");
		prevItemButton.isEnabled = true;
		CommonUtils.ClearUITable(itemsTable);
		itemsTable.Reposition();
		dragPanel.verticalScrollBar.scrollValue = 1f;
		// The next page starts one page size past the current start, e.g. 20 + 10 = 30.
		gameEngine.GetTradeItems(currentFilter, currentAction, currentStartIndex+maxItems, 0);
	}

	private void GetPreviousItems() {
		LogError("GlobaldMarketDialogScript::GetPreviousItems");
		nextItemButton.isEnabled = true;
		CommonUtils.ClearUITable(itemsTable);
		itemsTable.Reposition();
		// The subtraction is unsigned, so a start below maxItems wraps around. The cast to int
		// makes it negative (e.g. 5 − 10 becomes −5), and the first page is requested instead.
		if((int)(currentStartIndex-maxItems) <= 0) {
			prevItemButton.isEnabled = false;
			gameEngine.GetTradeItems(currentFilter, currentAction, 0, 0);
		}
		else {
			gameEngine.GetTradeItems(currentFilter, currentAction, currentStartIndex-maxItems, 0);
		}
	}

	private void Update () {
		// Each check compares the pointer's y over two consecutive frames. The first frame after
		// the cooldown stores prevY; the next sets the direction and restarts the one-second
		// cooldown. While the cooldown runs or the button is up, prevY is cleared.
		int dir = 0; //direction of scroll; 1 = up, -1 = down
		cooldownRemaining -= Time.deltaTime;
		if(Input.GetMouseButton(0) && cooldownRemaining < 0) {
			if(float.IsNaN(prevY)) {
				prevY = Input.mousePosition.y;
				dir = 0;
			}
			else {
				if((prevY-Input.mousePosition.y) < 0) {
					dir = 1;
				}
				else if ((prevY - Input.mousePosition.y) > 0) {
					dir = -1;
				}
				else {
					dir = 0;
				}
				cooldownRemaining = 1.0f;
				// Moving up at the bottom end (scrollValue 1) loads the next page. Moving down at
				// the top (0) loads the previous page, unless the list is already at index 0.
				if(dragPanel.verticalScrollBar.scrollValue == 1.0f && dir == 1) {
					GetNextItems();
				}
				else if(dragPanel.verticalScrollBar.scrollValue == 0 && dir == -1 && currentStartIndex > 0) {
					GetPreviousItems();
				}
			}
		}
		else {
			prevY = float.NaN;
		}
		
	}
}
