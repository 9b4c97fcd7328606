using UnityEngine;
using System.Collections;

/// <summary>
/// Lists the moving armies, caravans left out (CaravanActivitiesDialog lists those), as incoming,
/// outgoing or all; the whole list is rebuilt on any army add, remove, state change or list
/// update.
/// </summary>
public class ActionsSummaryScript : SubDialog {

	/// <summary>
	/// The filter buttons' ids are these values, because FilterChanged casts the id straight to
	/// the enum.
	/// </summary>
	public enum ListFilter:int {
		Incoming = 0,
		Outgoing = 1,
		All = 2
	}

	public UITable actionsTable;
	public UILabel emptyListLabel;
	public MessageFilterItemScript incomingFilter;
	public MessageFilterItemScript outgoingFilter;
	public MessageFilterItemScript allFilter;
	public GameObject actionListItemPrefab;
	private HeroEngine heroEngine;
	private bool timerToggleRemaining = true;
	public ListFilter currentFilter = ListFilter.All;

	void Awake () {
		GuiCoreInit();
		if (gUIStateManager.state == ViewStates.viewStates.worldView)
			GuiWorldViewInit();
		else {
			GuiTownViewInit();
		}

		heroEngine = GameEngine.Instance().GetComponent<HeroEngine>();
		heroEngine.armyListUpdatedEvent += SetupActionList;
		heroEngine.Queue ().newArmyAddedEvent += SetupActionList;
		heroEngine.Queue ().armyRemovedEvent += SetupActionList;
		heroEngine.Queue ().armyStateChangedEvent += SetupActionList;
	}

	/// <summary>
	/// The list is built here rather than in Awake, so a filter set right after the dialog is
	/// created is the one it opens with.
	/// </summary>
	void Start () {
		SetFilterButton(incomingFilter, ListFilter.Incoming);
		SetFilterButton(outgoingFilter, ListFilter.Outgoing);
		SetFilterButton(allFilter, ListFilter.All);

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

	private void SetFilterButton(MessageFilterItemScript filter, ListFilter id) {
		ButtonInitScript button = filter.gameObject.GetComponentInChildren<ButtonInitScript>();
		button.buttonId = (int)id;
		button.buttonClickedEvent += FilterChanged;
	}

	private void LaunchPlayerCard(int playerId) {
		LogError("ActionsSummaryScript::LaunchPlayerCard - id: "+playerId);
		uiManager.LaunchPlayerCard().SetValues((uint)playerId);
	}

	public void SetupActionList () {
		dialogHeader.text = Language.Get("%%HEADER_ACTIONS_SUMMARY");

		int incomingCount = 0;
		int outgoingCount = 0;
		int allCount = 0;

		CommonUtils.ClearUITable(actionsTable);
		// Rows are numbered from 1, so the first row takes the odd background colour.
		int i = 1;
		foreach (ArmyDetails army in heroEngine.MovingArmyList()) {
			if(army.IsCaravan()) {
				continue;
			}
			allCount++;
			if(army.IsIncoming()) {
				incomingCount++;
			}
			if(army.IsOutgoing()) {
				outgoingCount++;
			}
			if(!FitsCurrentFilter(army)) {
				continue;
			}

			ActionListItemScript actionItem = NGUITools.AddChild(actionsTable.gameObject, actionListItemPrefab).GetComponent<ActionListItemScript>();
			// Names sort as strings in the table, so they are zero padded.
			actionItem.gameObject.name = i.ToString("000");
			actionItem.myArmy = army;
			actionItem.gameEngine = gameEngine;
			actionItem.armyTargetLabel.text = army.targetPlayer;
			actionItem.armyTargetOwner.text = army.armyName;
			actionItem.coordinateLabel.text = "x: "+army.TargetX()+" y: "+army.TargetY();

			uint attackPower = 0;
			uint defencePower = 0;
			uint lootCapacity = 0;
			army.GetArmyAttributes(ref attackPower, ref defencePower, ref lootCapacity);
			actionItem.battlePowerLabel.text = attackPower.ToString();
			actionItem.lootCapacityLabel.text = lootCapacity.ToString();

			actionItem.playerButton.buttonId = (int)army.targetPlayerId;
			actionItem.playerButton.buttonClickedEvent += LaunchPlayerCard;
			actionItem.timeToggle.buttonClickedEvent += ToggleTimers;
			actionItem.ToggleTimer(timerToggleRemaining);

			if(i%2 == 0) {
				actionItem.background.color = UIFontStyle.SpriteListItemEvenColor;
				actionItem.hiddenBackground.color = UIFontStyle.SpriteListItemEvenColor;
			}
			else {
				actionItem.background.color = UIFontStyle.SpriteListItemOddColor;
				actionItem.hiddenBackground.color = UIFontStyle.SpriteListItemOddColor;
			}
			i++;
		}

		incomingFilter.SetUnreadAmount(incomingCount);
		outgoingFilter.SetUnreadAmount(outgoingCount);
		allFilter.SetUnreadAmount(allCount);

		// i is still 1 when no row was added.
		emptyListLabel.text = i == 1 ? Language.Get("%%ACTIONS_ERR_NO_ACTIONS") : string.Empty;

		actionsTable.Reposition();
	}

	private void ToggleTimers(int ignore) {
		// The flag flips once for all rows, so every row's timer stays in the same mode.
		timerToggleRemaining = !timerToggleRemaining;
		for(int i = 0; i < actionsTable.transform.childCount; i++) {
			ActionListItemScript item = actionsTable.transform.GetChild(i).GetComponent<ActionListItemScript>();
			if(item != null) {
				item.ToggleTimer(timerToggleRemaining);
			}
		}
	}

	private void FilterChanged(int newFilter) {
		currentFilter = (ListFilter)newFilter;
		SetupActionList();
	}

	private bool FitsCurrentFilter(ArmyDetails army) {
		switch(currentFilter) {
		case ListFilter.Incoming:
			return army.IsIncoming();
		case ListFilter.Outgoing:
			return army.IsOutgoing();
		default:
			return true;
		}
	}
}
