/*
 * Lists the player's caravans under two tabs, Incoming and Outgoing. SetupActionList rebuilds
 * every row from the hero engine's moving-army list. It runs on Start, on each tab change, and
 * whenever the hero engine reports a list update or an army added, removed or changing state. Each
 * row is a CaravanActionListItemScript that the dialog fills, hands its army and wires to the
 * dialog's own handlers. The dialog holds one countdown-or-absolute time mode shared by all rows.
 */
using UnityEngine;
using System.Collections;

public class CaravanActivitiesDialog : SubDialog {

	private const byte ARMYSTATE_TRADING = 30;
	private const byte ARMYSTATE_TRADING_RET = 31;

	public enum ListFilter:int {
		Incoming = 0,
		Outgoing = 1
	}

	public UITable actionsTable;
	public UILabel emptyListLabel;
	public MessageFilterItemScript incomingFilter;
	public MessageFilterItemScript outgoingFilter;
	public GameObject caravanListItemPrefab;
	public GameObject caravanUnitItemPrefab;
	public string backTitleString = string.Empty;
	private HeroEngine heroEngine;
	private TradeEngine tradeEngine;
	private bool timerToggleRemaining = true;
	public ListFilter currentFilter;
	
	void Awake () {
		GuiCoreInit();
		if (gUIStateManager.state == ViewStates.viewStates.worldView)
			GuiWorldViewInit();
		else {
			GuiTownViewInit();
		}
		
		tradeEngine = GameEngine.Instance().TradeEngine();
		heroEngine = GameEngine.Instance().GetComponent<HeroEngine>();
		heroEngine.armyListUpdatedEvent += SetupActionList;
		heroEngine.Queue ().newArmyAddedEvent += SetupActionList;
		heroEngine.Queue ().armyRemovedEvent += SetupActionList;
		heroEngine.Queue ().armyStateChangedEvent += SetupActionList;
	}

	void Start () {
		ButtonInitScript inFilter = incomingFilter.gameObject.GetComponentInChildren<ButtonInitScript>();
		// Button ids 0 and 1 equal the ListFilter values, so FilterChanged casts the clicked id
		// straight to the enum.
		inFilter.buttonId = 0;
		inFilter.buttonClickedEvent += FilterChanged;

		ButtonInitScript outFilter = outgoingFilter.gameObject.GetComponentInChildren<ButtonInitScript>();
		outFilter.buttonId = 1;
		outFilter.buttonClickedEvent += FilterChanged;

		SetupActionList();
	}
	
	void OnDestroy() {
		if(heroEngine != null) {
			heroEngine.armyListUpdatedEvent -= SetupActionList;
			heroEngine.Queue().newArmyAddedEvent -= SetupActionList;
			heroEngine.Queue().armyRemovedEvent -= SetupActionList;
			heroEngine.Queue().armyStateChangedEvent -= SetupActionList;
		}
	}
	
	private void LaunchPlayerCard(int playerId) {
		LogError("ActionsSummaryList::LaunchPlayerCard - id: "+playerId);
		uiManager.LaunchPlayerCard().SetValues((uint)playerId);
	}

	private string GetHeaderText() {
		if(currentFilter == ListFilter.Incoming) {
			return Language.Get("%%CARAVAN_ACTIONS_TITLE_INGOMING");
		}
		else {
			return Language.Get("%%CARAVAN_ACTIONS_TITLE_OUTGOING");
		}
	}

	public void SetupActionList () {
		dialogHeader.text = GetHeaderText();

		LogError("ArmyActionList - SetupActionList");
		int incomingCount = 0;
		int outgoingCount = 0;
		
		// The table is cleared before any row is added, and both tab counts start from zero on
		// every rebuild.
		CommonUtils.ClearUITable(actionsTable);
		// Running row number from 1. It names each row and picks its background color, so the
		// first row gets the odd color.
		int i = 1;
		foreach (ArmyDetails army in heroEngine.MovingArmyList()) {
			if(FitsCurrentFilter(army)) {
				CaravanActionListItemScript actionItem = NGUITools.AddChild(actionsTable.gameObject, caravanListItemPrefab).GetComponent<CaravanActionListItemScript>();
				actionItem.gameObject.name = "0"+i;
				actionItem.targetLabel.text = army.targetPlayer;
				actionItem.targetOwner.text = army.armyName;
				actionItem.timeRemainingLabel.text = string.Empty;
				actionItem.coordinateLabel.text = "x: "+army.armyData.destinationX+" y: "+army.armyData.destinationY;
				// The player-card button carries the target player's id, which LaunchPlayerCard
				// receives and passes to the player card.
				actionItem.playerCardButton.buttonId = (int)army.targetPlayerId;
				actionItem.playerCardButton.buttonClickedEvent += LaunchPlayerCard;
				actionItem.timeToggle.buttonClickedEvent += ToggleTimers;
				actionItem.myArmy = army;
				actionItem.gameEngine = gameEngine;
				// Called after myArmy is set, so the new row shows its time in the current mode.
				actionItem.ToggleTimer(timerToggleRemaining);
				
				CaravanUnitIconScript unitIcon = NGUITools.AddChild(actionItem.unitGrid.gameObject, caravanUnitItemPrefab).GetComponent<CaravanUnitIconScript>();
				unitIcon.icon.spriteName = "IconUnitCaravan";
				unitIcon.amount.text = ""+army.armyData.battleUnitCount;
				// The caravan-count icon is named 00, and the cargo icons after it are named 01,
				// 02 and so on, in the order lumber, stone, iron, gold, skipping zero amounts. For
				// example, 0 lumber, 50 stone and 20 gold gives stone 01 and gold 02.
				unitIcon.gameObject.name = "00";
				
				// Gold is part of this sum, so a caravan carrying only gold shows its gold icon.
				uint totalCargo = army.armyData.carryIron + army.armyData.carryLumber + army.armyData.carryStone + army.armyData.carryGold;
				if(totalCargo > 0) {
					int carryIndex = 0;
					if(army.armyData.carryLumber > 0) {
						carryIndex++;
						CaravanUnitIconScript unitLumberIcon = NGUITools.AddChild(actionItem.unitGrid.gameObject, caravanUnitItemPrefab).GetComponent<CaravanUnitIconScript>();
						unitLumberIcon.icon.spriteName = "IconTree";
						unitLumberIcon.amount.text = ""+army.armyData.carryLumber;
						unitLumberIcon.gameObject.name = "0"+carryIndex;
					}
					if(army.armyData.carryStone > 0) {
						carryIndex++;
						CaravanUnitIconScript unitStoneIcon = NGUITools.AddChild(actionItem.unitGrid.gameObject, caravanUnitItemPrefab).GetComponent<CaravanUnitIconScript>();
						unitStoneIcon.icon.spriteName = "IconStone";
						unitStoneIcon.amount.text = ""+army.armyData.carryStone;
						unitStoneIcon.gameObject.name = "0"+carryIndex;
					}
					if(army.armyData.carryIron > 0) {
						carryIndex++;
						CaravanUnitIconScript unitIronIcon = NGUITools.AddChild(actionItem.unitGrid.gameObject, caravanUnitItemPrefab).GetComponent<CaravanUnitIconScript>();
						unitIronIcon.icon.spriteName = "IconIron";
						unitIronIcon.amount.text = ""+army.armyData.carryIron;
						unitIronIcon.gameObject.name = "0"+carryIndex;
					}
					if(army.armyData.carryGold > 0) {
						carryIndex++;
						CaravanUnitIconScript unitGoldIcon = NGUITools.AddChild(actionItem.unitGrid.gameObject, caravanUnitItemPrefab).GetComponent<CaravanUnitIconScript>();
						unitGoldIcon.icon.spriteName = "IconMoney";
						unitGoldIcon.amount.text = ""+army.armyData.carryGold;
						unitGoldIcon.gameObject.name = "0"+carryIndex;
					}
					
					actionItem.unitGrid.Reposition();
				}
				
				if(i%2 == 0) {
					actionItem.background.color = UIFontStyle.SpriteListItemEvenColor;
					actionItem.hiddenBackground.color = UIFontStyle.SpriteListItemEvenColor;
				}
				else {
					actionItem.background.color = UIFontStyle.SpriteListItemOddColor;
					actionItem.hiddenBackground.color = UIFontStyle.SpriteListItemOddColor;
				}
				i++;
				
				// A row that fits the filter is counted for the tab being shown.
				if(currentFilter == ListFilter.Incoming) {
					incomingCount++;
				}
				else {
					outgoingCount++;
				}
			}
			else if(army.IsCaravan()) {
				if(currentFilter == ListFilter.Incoming) {
					outgoingCount++;
				}
				else {
					incomingCount++;
				}
			}
		}

		incomingFilter.SetUnreadAmount(incomingCount);
		outgoingFilter.SetUnreadAmount (outgoingCount);

		if(currentFilter == ListFilter.Incoming && incomingCount == 0) {
			emptyListLabel.text = Language.Get("%%CARAVAN_ACTIONS_ERR_NO_INCOMING");
		}
		else if(currentFilter == ListFilter.Outgoing && outgoingCount == 0) {
			emptyListLabel.text = Language.Get("%%CARAVAN_ACTIONS_ERR_NO_OUTGOING");
 		}
		else {
			emptyListLabel.text = string.Empty;
		}

		actionsTable.Reposition();
	}

	/// <summary>
	/// The int parameter is the clicked button's id and is ignored. The mode flips once for the
	/// whole dialog and is pushed to every row in the table, so all rows switch together, and rows
	/// built later by SetupActionList start in the same mode.
	/// </summary>
	private void ToggleTimers(int ignore) {
		LogError("ActionsSummaryScript - ToggleTimers");
		int childCount = actionsTable.transform.childCount;
		timerToggleRemaining = !timerToggleRemaining;
		for(int i = 0; i < childCount; i++) {
			GameObject child = actionsTable.transform.GetChild(i).gameObject;
			if(child != null) {
				CaravanActionListItemScript item = child.GetComponent<CaravanActionListItemScript>();
				if(item != null)
					item.ToggleTimer(timerToggleRemaining);
			}
		}
	}

	private void FilterChanged(int newFilter) {
		currentFilter = (ListFilter)newFilter;
		SetupActionList();
	}

	/// <summary>
	/// Incoming matches the player's own caravans in state 31 and other players' caravans in state
	/// 30. Outgoing matches only own caravans in state 30. Other players' caravans in state 31, and
	/// any army in another state, fit neither filter.
	/// </summary>
	private bool FitsCurrentFilter(ArmyDetails caravan) {
		bool result = false;

		if(currentFilter == ListFilter.Incoming) {
			if((caravan.isPlayerArmy && caravan.armyData.state == ARMYSTATE_TRADING_RET) ||
				(!caravan.isPlayerArmy && caravan.armyData.state == ARMYSTATE_TRADING)) {
				result = true;
			}
		}
		else if(currentFilter == ListFilter.Outgoing) {
			if(caravan.isPlayerArmy && caravan.armyData.state == ARMYSTATE_TRADING) {
				result = true;
			}
		}

		return result;
	}

}
