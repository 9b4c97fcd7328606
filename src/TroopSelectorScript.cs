/*
 * Runs a popup where the player picks idle heroes and soldiers of seven unit classes to rob,
 * attack or move to a target town, and shows the combined power, loot capacity, speed and arrival
 * time before sending. Awake subscribes the popup to hero-engine, game-engine and one-second timer
 * events. Start builds one unit plate per class and one list item per idle hero. The caller then
 * sets targetDetails and currentAction and calls SetupDialogDetails. Plates and hero items live in
 * unitPlates and availableHeroes, and every selection change, slider close and timer tick
 * recomputes the summary from those two lists. SendTroops packs the selection into a hero-id grid
 * and a per-class count array, passes them to the hero engine and closes the popup.
 */
using System;
using System.Collections;
using GameEngineLib;
using UnityEngine;

public class TroopSelectorScript : Popup
{
	/// <summary>
	/// Decides which labels, icons and engine call are used. Move switches every power figure to
	/// defense values. Reinforce and None reach only the default branches in SetupDialogDetails and
	/// SendTroops, so for them no engine call is made.
	/// </summary>
	public enum Action
	{
		Rob = 0,
		Attack = 1,
		Reinforce = 2,
		Move = 3,
		None = 4
	}

	/// <summary>
	/// Raised from both CloseDialog and OnDestroy.
	/// </summary>
	public delegate void DialogClosed();

	/// <summary>
	/// One slider is shared by all plates and is shown for whichever plate was tapped last. Its
	/// troopSelectionDone event goes to TroopsSelected, which hides sliderBackground and refreshes
	/// the summary.
	/// </summary>
	public TroopSliderScript troopSlider;

	/// <summary>
	/// Active only while the slider is open. Every path that closes the slider also deactivates it.
	/// </summary>
	public GameObject sliderBackground;

	public UILabel heroListHeader;

	public GameObject heroListItem;

	public GameObject selectAllHeroesPrefab;

	public UITable heroList;

	/// <summary>
	/// The seven plates. The class id each one receives in InitUnitPlates (archer 4, axeman 3,
	/// swordman 2, spearman 1, shaman 5, horseman 6, thief 7) is also its index into the eight-slot
	/// per-class arrays built in CalculateArmyAttributes and SendTroops.
	/// </summary>
	public UnitPlateScript archerBtn;

	public UnitPlateScript axemanBtn;

	public UnitPlateScript swordmanBtn;

	public UnitPlateScript spearmanBtn;

	public UnitPlateScript shamanBtn;

	public UnitPlateScript horsemanBtn;

	public UnitPlateScript thiefBtn;

	public UILabel sendAllLabel;

	public UILabel startAttackLabel;

	public UILabel selectTroopsLabel;

	public UILabel targetTownLabel;

	public UILabel targetCoordsLabel;

	public UILabel targetLabel;

	public UILabel attackPowerLabel;

	public UILabel attackValueLabel;

	public UILabel lootLabel;

	public UILabel lootValueLabel;

	public UILabel speedLabel;

	public UILabel speedValueLabel;

	public UILabel timeToDestLabel;

	public UILabel timeToDestValueLabel;

	public UILabel errorLabel;

	public UIButton attackBtn;

	public UILabel frontLineLabel;

	public UILabel middleLineLabel;

	public UILabel backlineLabel;

	public UILabel flankLabel;

	public UILabel coalitionWarning;

	public UISprite robIcon;

	public UISprite attackIcon;

	public UISprite moveIcon;

	public UISprite smallRobIcon;

	public UISprite smallAttackIcon;

	/// <summary>
	/// When true, a successful send also fades out and loads the world map, unless
	/// gameEngine.currentLevel is 4.
	/// </summary>
	public bool launchWorldMapAfterSend;

	/// <summary>
	/// Reset to Rob in Awake. SetupUnitPlate reads it during Start to choose attack or defense
	/// power, so Move must be set before Start runs for the plates to carry defense values.
	/// </summary>
	public TroopSelectorScript.Action currentAction;

	/// <summary>
	/// Must be assigned before SetupDialogDetails. Its townX and townY are the destination of every
	/// travel-time calculation, including the one-second refresh.
	/// </summary>
	public TownInfo targetDetails;

	private HeroEngine heroEngine;

	/// <summary>
	/// The top-left child found by name in Awake. It is hidden for the popup's lifetime and
	/// reactivated in OnDestroy, and it stays null if no child matches.
	/// </summary>
	private GameObject troopMoveList;

	/// <summary>
	/// Filled once by InitUnitPlates, one entry per plate. Hero items find their plate here by
	/// comparing unitType with the hero's classId.
	/// </summary>
	private ArrayList unitPlates = new ArrayList();

	/// <summary>
	/// HeroListItem components shown in heroList. Entries are matched by hero id together with
	/// owner id when heroes are added or removed.
	/// </summary>
	private ArrayList availableHeroes = new ArrayList();

	/// <summary>
	/// True shows each plate's troop-amount container; false shows its statistics container
	/// instead.
	/// </summary>
	private bool troopAmountsSelected = true;

	/// <summary>
	/// Passed to every ArrivalTimeToDestination call. ToggleTime flips it together with the label
	/// wording.
	/// </summary>
	private bool showArrivalTime = true;

	public event TroopSelectorScript.DialogClosed dialogClosed;

	private void Awake()
	{
		// Awake resets the action, so anything that needs Move must set it after the popup is
		// instantiated.
		this.currentAction = TroopSelectorScript.Action.Rob;
		base.GuiCoreInit();
		this.timeToDestLabel.text = Language.Get("%%DESCR_TRAVEL_ARRIVAL");
		// Picks the world-view or town-view initialisation from the current UI state.
		// gUIStateManager, gameEngine, uiManager and defs are inherited members, not fields
		// declared here.
		if (this.gUIStateManager.state == ViewStates.viewStates.worldView)
		{
			base.GuiWorldViewInit();
		}
		else
		{
			base.GuiTownViewInit();
		}
		this.errorLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
		this.heroEngine = this.gameEngine.GetComponent<HeroEngine>();
		// The four subscriptions below are removed again in OnDestroy. Without that, the engine
		// events would keep calling into a destroyed popup.
		this.heroEngine.armyHeadcountUpdateEvent += new HeroEngine.ArmyHeadCountUpdated(this.ArmyHeadCountChanged);
		this.heroEngine.heroDataUpdated += new HeroEngine.HeroDataUpdated(this.HandleHeroEngineheroDataUpdated);
		// Ties RefreshArmyDetails to the game's one-second tick. This keeps the arrival time
		// current even when nothing is selected or changed.
		this.gameEngine.GameTime().OneSecChanged += new GameTime.OneSecTimerEventHandler(this.RefreshArmyDetails);
		this.gameEngine.townStateChangedEvent += new GameEngine.TownStateChanged(this.HandleGameEnginetownStateChangedEvent);
		this.frontLineLabel.text = Language.Get("%%ATTACK_FORMATION_FRONT");
		this.middleLineLabel.text = Language.Get("%%ATTACK_FORMATION_MIDDLE");
		this.backlineLabel.text = Language.Get("%%ATTACK_FORMATION_BACK");
		this.flankLabel.text = Language.Get("%%ATTACK_FORMATION_FLANK");
		// Applies the town state once at open, because the event handler only reacts to later
		// changes.
		this.HandleGameEnginetownStateChangedEvent(this.gameEngine.currentState);
		int childCount = this.uiManager.uiRootPanels.topLeftPanel.transform.childCount;
		this.troopSlider.troopSelectionDone += new TroopSliderScript.TroopsSelected(this.TroopsSelected);
		// Scans the top-left panel's children for the first one named "TopLeftScrollDown(Clone)"
		// and hides it. If several match, only the first is affected.
		for (int i = 0; i < childCount; i++)
		{
			Transform child = this.uiManager.uiRootPanels.topLeftPanel.transform.GetChild(i);
			if (child.gameObject.name == "TopLeftScrollDown(Clone)")
			{
				this.troopMoveList = child.gameObject;
				this.troopMoveList.SetActive(false);
				break;
			}
		}
		// Runs last, after every handler above is attached.
		this.heroEngine.RefreshHeroesAndSoldiers();
	}

	/// <summary>
	/// Swaps every plate between its amount view and its statistics view. When statistics are
	/// shown, it fills in class title, power, loot and speed from the hero engine.
	/// </summary>
	private void ToggleUnitAmounts()
	{
		this.troopAmountsSelected = !this.troopAmountsSelected;
		this.archerBtn.troopAmountContainer.SetActive(this.troopAmountsSelected);
		this.axemanBtn.troopAmountContainer.SetActive(this.troopAmountsSelected);
		this.swordmanBtn.troopAmountContainer.SetActive(this.troopAmountsSelected);
		this.spearmanBtn.troopAmountContainer.SetActive(this.troopAmountsSelected);
		this.shamanBtn.troopAmountContainer.SetActive(this.troopAmountsSelected);
		this.horsemanBtn.troopAmountContainer.SetActive(this.troopAmountsSelected);
		this.thiefBtn.troopAmountContainer.SetActive(this.troopAmountsSelected);
		this.archerBtn.troopStatisticsContainer.gameObject.SetActive(!this.troopAmountsSelected);
		this.axemanBtn.troopStatisticsContainer.gameObject.SetActive(!this.troopAmountsSelected);
		this.swordmanBtn.troopStatisticsContainer.gameObject.SetActive(!this.troopAmountsSelected);
		this.spearmanBtn.troopStatisticsContainer.gameObject.SetActive(!this.troopAmountsSelected);
		this.shamanBtn.troopStatisticsContainer.gameObject.SetActive(!this.troopAmountsSelected);
		this.horsemanBtn.troopStatisticsContainer.gameObject.SetActive(!this.troopAmountsSelected);
		this.thiefBtn.troopStatisticsContainer.gameObject.SetActive(!this.troopAmountsSelected);
		// Switching back to amounts only needs the visibility change above.
		if (this.troopAmountsSelected)
		{
			return;
		}
		this.archerBtn.troopStatisticsContainer.titleLabel.text = this.defs.HeroClassShort(4);
		this.axemanBtn.troopStatisticsContainer.titleLabel.text = this.defs.HeroClassShort(3);
		this.swordmanBtn.troopStatisticsContainer.titleLabel.text = this.defs.HeroClassShort(2);
		this.spearmanBtn.troopStatisticsContainer.titleLabel.text = this.defs.HeroClassShort(1);
		this.shamanBtn.troopStatisticsContainer.titleLabel.text = this.defs.HeroClassShort(5);
		this.horsemanBtn.troopStatisticsContainer.titleLabel.text = this.defs.HeroClassShort(6);
		this.thiefBtn.troopStatisticsContainer.titleLabel.text = this.defs.HeroClassShort(7);
		// Move shows defense power; every other action shows attack power. This mirrors the choice
		// in SetupUnitPlate.
		if (this.currentAction == TroopSelectorScript.Action.Move)
		{
			this.archerBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetDefensePowerByClassId(4).ToString();
			this.axemanBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetDefensePowerByClassId(3).ToString();
			this.swordmanBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetDefensePowerByClassId(2).ToString();
			this.spearmanBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetDefensePowerByClassId(1).ToString();
			this.shamanBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetDefensePowerByClassId(5).ToString();
			this.horsemanBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetDefensePowerByClassId(6).ToString();
			this.thiefBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetDefensePowerByClassId(7).ToString();
		}
		else
		{
			this.archerBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetAttackPowerByClassId(4).ToString();
			this.axemanBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetAttackPowerByClassId(3).ToString();
			this.swordmanBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetAttackPowerByClassId(2).ToString();
			this.spearmanBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetAttackPowerByClassId(1).ToString();
			this.shamanBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetAttackPowerByClassId(5).ToString();
			this.horsemanBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetAttackPowerByClassId(6).ToString();
			this.thiefBtn.troopStatisticsContainer.bsValue.text = this.heroEngine.GetAttackPowerByClassId(7).ToString();
		}
		this.archerBtn.troopStatisticsContainer.carryValue.text = this.heroEngine.GetUnitLootByClassId(4).ToString();
		this.axemanBtn.troopStatisticsContainer.carryValue.text = this.heroEngine.GetUnitLootByClassId(3).ToString();
		this.swordmanBtn.troopStatisticsContainer.carryValue.text = this.heroEngine.GetUnitLootByClassId(2).ToString();
		this.spearmanBtn.troopStatisticsContainer.carryValue.text = this.heroEngine.GetUnitLootByClassId(1).ToString();
		this.shamanBtn.troopStatisticsContainer.carryValue.text = this.heroEngine.GetUnitLootByClassId(5).ToString();
		this.horsemanBtn.troopStatisticsContainer.carryValue.text = this.heroEngine.GetUnitLootByClassId(6).ToString();
		this.thiefBtn.troopStatisticsContainer.carryValue.text = this.heroEngine.GetUnitLootByClassId(7).ToString();
		this.archerBtn.troopStatisticsContainer.speedLabel.text = this.heroEngine.GetUnitSpeedByClassId(4).ToString();
		this.axemanBtn.troopStatisticsContainer.speedLabel.text = this.heroEngine.GetUnitSpeedByClassId(3).ToString();
		this.swordmanBtn.troopStatisticsContainer.speedLabel.text = this.heroEngine.GetUnitSpeedByClassId(2).ToString();
		this.spearmanBtn.troopStatisticsContainer.speedLabel.text = this.heroEngine.GetUnitSpeedByClassId(1).ToString();
		this.shamanBtn.troopStatisticsContainer.speedLabel.text = this.heroEngine.GetUnitSpeedByClassId(5).ToString();
		this.horsemanBtn.troopStatisticsContainer.speedLabel.text = this.heroEngine.GetUnitSpeedByClassId(6).ToString();
		this.thiefBtn.troopStatisticsContainer.speedLabel.text = this.heroEngine.GetUnitSpeedByClassId(7).ToString();
	}

	/// <summary>
	/// Called when the engine reports a new army headcount. Each plate that still exists is
	/// refreshed with its class's idle count, and any selection larger than the new idle count is
	/// clamped.
	/// </summary>
	private void ArmyHeadCountChanged()
	{
		this.LogError("TroopSelectorScript::ArmyHeadCountChanged");
		if (this.archerBtn != null)
		{
			this.UpdateUnitPlate(this.archerBtn, 4);
		}
		if (this.axemanBtn != null)
		{
			this.UpdateUnitPlate(this.axemanBtn, 3);
		}
		if (this.swordmanBtn != null)
		{
			this.UpdateUnitPlate(this.swordmanBtn, 2);
		}
		if (this.spearmanBtn != null)
		{
			this.UpdateUnitPlate(this.spearmanBtn, 1);
		}
		if (this.shamanBtn != null)
		{
			this.UpdateUnitPlate(this.shamanBtn, 5);
		}
		if (this.horsemanBtn != null)
		{
			this.UpdateUnitPlate(this.horsemanBtn, 6);
		}
		if (this.thiefBtn != null)
		{
			this.UpdateUnitPlate(this.thiefBtn, 7);
		}
	}

	/// <summary>
	/// Keeps the hero list in step with single-hero updates. A hero is removed when its status is 1
	/// or it no longer belongs to the current town. It is added when its status is 0, its armyId is
	/// 300 and it is from the current town, unless an entry with the same hero id and owner id
	/// already exists.
	/// </summary>
	private void HandleHeroEngineheroDataUpdated(HeroDetails details)
	{
		this.Log("TroopSelectorScript::HandleHeroEngineheroDataUpdated");
		if (details.status == 1 || !details.IsHeroFromCurrentTown())
		{
			for (int i = 0; i < this.availableHeroes.Count; i++)
			{
				HeroListItem heroListItem = this.availableHeroes[i] as HeroListItem;
				// Only the first matching entry is destroyed and removed. The loop breaks right
				// after RemoveAt, so the shifted indices are never revisited.
				if (heroListItem.heroDetails != null && heroListItem.heroDetails.heroData.heroId == details.heroData.heroId && heroListItem.heroDetails.ownerId == details.ownerId)
				{
					// Detaching the object from heroList before Destroy keeps it out of the
					// Reposition below, since Destroy only takes effect at the end of the frame.
					heroListItem.gameObject.transform.parent = null;
					UnityEngine.Object.Destroy(heroListItem.gameObject);
					this.availableHeroes.RemoveAt(i);
					break;
				}
			}
		}
		if (details.status == 0 && details.armyId == 300 && details.IsHeroFromCurrentTown())
		{
			bool flag = false;
			for (int j = 0; j < this.availableHeroes.Count; j++)
			{
				HeroListItem heroListItem2 = this.availableHeroes[j] as HeroListItem;
				if (heroListItem2.heroDetails != null && heroListItem2.heroDetails.heroData.heroId == details.heroData.heroId && heroListItem2.heroDetails.ownerId == details.ownerId)
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				// Builds the item the same way InitHeroList does, including the click handler and
				// the link to the plate of the hero's class.
				GameObject gameObject = NGUITools.AddChild(this.heroList.gameObject, this.heroListItem);
				HeroListItem component = gameObject.GetComponent<HeroListItem>();
				component.heroClassLabel.text = this.defs.HeroClass(details.heroData.classId);
				component.heroNameLabel.text = details.heroName;
				component.heroButton.buttonId = details.heroData.heroId;
				component.heroButton.buttonClickedEvent += new ButtonInitScript.ButtonClicked(this.HeroPressed);
				component.heroDetails = details;
				foreach (UnitPlateScript unitPlateScript in this.unitPlates)
				{
					if (unitPlateScript.unitType == (int)details.heroData.classId)
					{
						component.unitPlate = unitPlateScript;
					}
				}
				this.availableHeroes.Add(component);
			}
		}
		// The header switches to the no-idle-armies text once the last hero is removed.
		if (this.availableHeroes.Count > 0)
		{
			this.heroListHeader.text = Language.Get("%%TITLE_SELECT_HEROES");
		}
		else
		{
			this.heroListHeader.text = Language.Get("%%TITLE_NO_IDLE_ARMIES");
		}
		this.heroList.Reposition();
	}

	/// <summary>
	/// Plates must be set up before the hero list, because each new hero item looks up its plate in
	/// unitPlates.
	/// </summary>
	private void Start()
	{
		this.InitUnitPlates();
		this.InitHeroList();
	}

	/// <summary>
	/// Callback from the slider when a troop amount is confirmed.
	/// </summary>
	private void TroopsSelected()
	{
		this.sliderBackground.SetActive(false);
		this.RefreshArmyDetails();
	}

	/// <summary>
	/// Ignores its argument and reads gameEngine.currentState instead. While the town is under
	/// attack, the send button is disabled and the error label explains why; otherwise both are
	/// reset.
	/// </summary>
	private void HandleGameEnginetownStateChangedEvent(EnumTownStateIds state)
	{
		if (this.gameEngine.currentState == EnumTownStateIds.g_TOWN_STATE_UNDER_ATTACK)
		{
			this.errorLabel.text = Language.Get("%%TOWN_STATE_UNDER_ATTACK_LONG");
			this.attackBtn.isEnabled = false;
		}
		else
		{
			this.errorLabel.text = string.Empty;
			this.attackBtn.isEnabled = true;
		}
	}

	/// <summary>
	/// Fires dialogClosed, detaches the engine and timer handlers, and restores the top-left list
	/// hidden in Awake. Each step is guarded because Awake may not have reached it.
	/// </summary>
	private void OnDestroy()
	{
		this.LogError("TroopSelectorScript::OnDestroy");
		if (this.dialogClosed != null)
		{
			this.dialogClosed();
		}
		if (this.gameEngine != null)
		{
			this.gameEngine.GameTime().OneSecChanged -= new GameTime.OneSecTimerEventHandler(this.RefreshArmyDetails);
			this.gameEngine.townStateChangedEvent -= new GameEngine.TownStateChanged(this.HandleGameEnginetownStateChangedEvent);
		}
		if (this.heroEngine != null)
		{
			this.heroEngine.armyHeadcountUpdateEvent -= new HeroEngine.ArmyHeadCountUpdated(this.ArmyHeadCountChanged);
			this.heroEngine.heroDataUpdated -= new HeroEngine.HeroDataUpdated(this.HandleHeroEngineheroDataUpdated);
		}
		if (this.troopMoveList != null)
		{
			this.troopMoveList.SetActive(true);
		}
	}

	/// <summary>
	/// A tap outside the content first closes an open slider; only a tap while no slider is open
	/// removes the whole dialog.
	/// </summary>
	public void CloseColliderHit()
	{
		this.LogError("TroopDialog - CloseCollider hit");
		if (this.troopSlider.isVisible)
		{
			this.LogError("TroopDialog - Close sliders");
			this.troopSlider.CloseSlider();
			this.sliderBackground.SetActive(false);
		}
		else
		{
			this.LogError("TroopDialog - Remove dialog");
			this.CloseDialog();
		}
	}

	/// <summary>
	/// Same as the first branch of CloseColliderHit, but never closes the dialog.
	/// </summary>
	public void CloseSlider()
	{
		if (this.troopSlider.isVisible)
		{
			this.LogError("TroopDialog - Close sliders");
			this.troopSlider.CloseSlider();
			this.sliderBackground.SetActive(false);
		}
	}

	/// <summary>
	/// Removes the popup through the UI manager and then notifies subscribers.
	/// </summary>
	public void CloseDialog()
	{
		this.uiManager.RemoveCurrentDialog(true);
		if (this.dialogClosed != null)
		{
			this.dialogClosed();
		}
	}

	/// <summary>
	/// Fills the target name, owner, coordinates, captions and action icons, then computes the
	/// first summary. It reads targetDetails and currentAction, so both must be set first.
	/// </summary>
	public void SetupDialogDetails()
	{
		this.LogError("TroopDialog - SetupDialogDetails");
		this.LogError("SetupDialogDetails - target name: " + this.targetDetails.name);
		this.targetTownLabel.text = this.targetDetails.name;
		this.targetLabel.text = this.targetDetails.owner_name;
		// Produces text of the form "x: 12, y: 34" from the target's integer coordinates.
		this.targetCoordsLabel.text = string.Concat(new object[]
		{
			"x: ",
			this.targetDetails.townX,
			", y: ",
			this.targetDetails.townY
		});
		this.sendAllLabel.text = Language.Get("%%BTN_SEND_ALL");
		this.speedLabel.text = Language.Get("%%NAME_SPEED");
		if (this.currentAction == TroopSelectorScript.Action.Move)
		{
			this.attackPowerLabel.text = Language.Get("%%NAME_DEFENSEPOWER");
		}
		else
		{
			this.attackPowerLabel.text = Language.Get("%%NAME_OFFENSEPOWER");
		}
		this.lootLabel.text = Language.Get("%%TITLE_LOOT_CAPACITY");
		this.SetCorrectIcons();
		if (this.currentAction == TroopSelectorScript.Action.Rob)
		{
			this.startAttackLabel.text = Language.Get("%%MENUITEM_ROB_VILLAGE");
			this.selectTroopsLabel.text = Language.Get("%%SELECT_TROOPS_ROB");
			// The warning appears only when the target's coalitionId equals the player's and the
			// player's coalitionId is not 10000. With a target coalition 7 and a player coalition
			// 7 it shows; with both at 10000 it does not.
			if (this.targetDetails.coalitionId == this.gameEngine.PlayerDetails().coalitionId && this.gameEngine.PlayerDetails().coalitionId != 10000)
			{
				this.coalitionWarning.text = Language.Get("%%DESCR_WARNING_HOSTILE_ON_OWN_COALITION");
				this.coalitionWarning.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
				this.coalitionWarning.gameObject.SetActive(true);
			}
			else
			{
				this.coalitionWarning.gameObject.SetActive(false);
			}
		}
		else if (this.currentAction == TroopSelectorScript.Action.Attack)
		{
			this.startAttackLabel.text = Language.Get("%%MENUITEM_ATTACK_VILLAGE");
			this.selectTroopsLabel.text = Language.Get("%%SELECT_TROOPS_ATTACK");
			if (this.targetDetails.coalitionId == this.gameEngine.PlayerDetails().coalitionId && this.gameEngine.PlayerDetails().coalitionId != 10000)
			{
				this.coalitionWarning.text = Language.Get("%%DESCR_WARNING_HOSTILE_ON_OWN_COALITION");
				this.coalitionWarning.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
				this.coalitionWarning.gameObject.SetActive(true);
			}
			else
			{
				this.coalitionWarning.gameObject.SetActive(false);
			}
		}
		else if (this.currentAction == TroopSelectorScript.Action.Move)
		{
			this.startAttackLabel.text = Language.Get("%%MENUITEM_REINFORCE_VILLAGE");
			this.selectTroopsLabel.text = Language.Get("%%SELECT_TROOPS_REINFORCE");
			this.coalitionWarning.gameObject.SetActive(false);
		}
		else
		{
			this.coalitionWarning.gameObject.SetActive(false);
		}
		this.RefreshArmyDetails();
	}

	/// <summary>
	/// Each icon is active only for its own action. Move shows just moveIcon, and Reinforce and
	/// None show none of these icons.
	/// </summary>
	private void SetCorrectIcons()
	{
		this.robIcon.gameObject.SetActive(this.currentAction == TroopSelectorScript.Action.Rob);
		this.smallRobIcon.gameObject.SetActive(this.currentAction == TroopSelectorScript.Action.Rob);
		this.attackIcon.gameObject.SetActive(this.currentAction == TroopSelectorScript.Action.Attack);
		this.smallAttackIcon.gameObject.SetActive(this.currentAction == TroopSelectorScript.Action.Attack);
		this.moveIcon.gameObject.SetActive(this.currentAction == TroopSelectorScript.Action.Move);
	}

	/// <summary>
	/// Recomputes the summary in this order: the whole group's arrival time, then power and loot,
	/// then each plate's own arrival time. It runs after every selection change and on each
	/// one-second tick.
	/// </summary>
	private void RefreshArmyDetails()
	{
		this.CalculateArrivalTime();
		this.CalculateArmyAttributes();
		this.CalculateTroopArrivalTime();
	}

	/// <summary>
	/// Gives each plate the travel time that class alone would need from the player's current town
	/// to the target. It uses the class speed, whether or not any troops are selected.
	/// </summary>
	private void CalculateTroopArrivalTime()
	{
		this.archerBtn.troopStatisticsContainer.timeValue.text = CommonUtils.ArrivalTimeToDestination(this.heroEngine.GetUnitSpeedByClassId(4), new Vector2((float)this.gameEngine.CurrentOwnX(), (float)this.gameEngine.CurrentOwnY()), new Vector2((float)this.targetDetails.townX, (float)this.targetDetails.townY), this.showArrivalTime);
		this.axemanBtn.troopStatisticsContainer.timeValue.text = CommonUtils.ArrivalTimeToDestination(this.heroEngine.GetUnitSpeedByClassId(3), new Vector2((float)this.gameEngine.CurrentOwnX(), (float)this.gameEngine.CurrentOwnY()), new Vector2((float)this.targetDetails.townX, (float)this.targetDetails.townY), this.showArrivalTime);
		this.swordmanBtn.troopStatisticsContainer.timeValue.text = CommonUtils.ArrivalTimeToDestination(this.heroEngine.GetUnitSpeedByClassId(2), new Vector2((float)this.gameEngine.CurrentOwnX(), (float)this.gameEngine.CurrentOwnY()), new Vector2((float)this.targetDetails.townX, (float)this.targetDetails.townY), this.showArrivalTime);
		this.spearmanBtn.troopStatisticsContainer.timeValue.text = CommonUtils.ArrivalTimeToDestination(this.heroEngine.GetUnitSpeedByClassId(1), new Vector2((float)this.gameEngine.CurrentOwnX(), (float)this.gameEngine.CurrentOwnY()), new Vector2((float)this.targetDetails.townX, (float)this.targetDetails.townY), this.showArrivalTime);
		this.shamanBtn.troopStatisticsContainer.timeValue.text = CommonUtils.ArrivalTimeToDestination(this.heroEngine.GetUnitSpeedByClassId(5), new Vector2((float)this.gameEngine.CurrentOwnX(), (float)this.gameEngine.CurrentOwnY()), new Vector2((float)this.targetDetails.townX, (float)this.targetDetails.townY), this.showArrivalTime);
		this.horsemanBtn.troopStatisticsContainer.timeValue.text = CommonUtils.ArrivalTimeToDestination(this.heroEngine.GetUnitSpeedByClassId(6), new Vector2((float)this.gameEngine.CurrentOwnX(), (float)this.gameEngine.CurrentOwnY()), new Vector2((float)this.targetDetails.townX, (float)this.targetDetails.townY), this.showArrivalTime);
		this.thiefBtn.troopStatisticsContainer.timeValue.text = CommonUtils.ArrivalTimeToDestination(this.heroEngine.GetUnitSpeedByClassId(7), new Vector2((float)this.gameEngine.CurrentOwnX(), (float)this.gameEngine.CurrentOwnY()), new Vector2((float)this.targetDetails.townX, (float)this.targetDetails.townY), this.showArrivalTime);
	}

	/// <summary>
	/// The group moves at its slowest member's speed. The method takes the minimum over the
	/// selected heroes' heroSpeed and the speed of every plate with troops selected. With a
	/// selected hero at 12 and 30 archers at speed 8, the result is 8.
	/// </summary>
	private void CalculateArrivalTime()
	{
		// 65535 is the ushort maximum and serves as the "nothing selected" marker, so a real speed
		// of exactly 65535 would also be shown as nothing selected.
		ushort num = 65535;
		foreach (HeroListItem heroListItem in this.availableHeroes)
		{
			if (heroListItem.selected && heroListItem.heroDetails.heroSpeed < num)
			{
				num = heroListItem.heroDetails.heroSpeed;
			}
		}
		foreach (UnitPlateScript unitPlateScript in this.unitPlates)
		{
			if (unitPlateScript.selectedTroops > 0u && (ushort)unitPlateScript.speed < num)
			{
				num = (ushort)unitPlateScript.speed;
			}
		}
		// With nothing selected, the time label is blanked and the speed reads "0".
		if (num != 65535)
		{
			this.timeToDestValueLabel.text = CommonUtils.ArrivalTimeToDestination(num, new Vector2((float)this.gameEngine.CurrentOwnX(), (float)this.gameEngine.CurrentOwnY()), new Vector2((float)this.targetDetails.townX, (float)this.targetDetails.townY), this.showArrivalTime);
			this.speedValueLabel.text = string.Empty + num;
		}
		else
		{
			this.timeToDestValueLabel.text = string.Empty;
			this.speedValueLabel.text = "0";
		}
	}

	/// <summary>
	/// Sums loot capacity and asks the hero engine for the group's strength. Selected heroes add
	/// their heroLootMax, and each plate adds loot times selectedTroops. Ten troops with loot 25
	/// plus one hero with heroLootMax 100 give 350.
	/// </summary>
	private void CalculateArmyAttributes()
	{
		uint num = 0u;
		uint num2 = 0u;
		uint num3 = 0u;
		ArrayList arrayList = new ArrayList();
		// Indexed by class id (1 to 7), so slot 0 stays zero. Plates with no selection also leave
		// their slot at zero.
		uint[] array = new uint[8];
		foreach (HeroListItem heroListItem in this.availableHeroes)
		{
			if (heroListItem.selected)
			{
				arrayList.Add(heroListItem.heroDetails);
				num3 += heroListItem.heroDetails.heroLootMax;
			}
		}
		foreach (UnitPlateScript unitPlateScript in this.unitPlates)
		{
			if (unitPlateScript.selectedTroops > 0u)
			{
				array[unitPlateScript.unitType] = unitPlateScript.selectedTroops;
				num3 += (uint)unitPlateScript.loot * unitPlateScript.selectedTroops;
			}
		}
		// Both strength values come back through ref parameters. The first is shown for attacking
		// actions and the second for Move, matching the offense and defense captions set in
		// SetupDialogDetails.
		this.heroEngine.CalculateTroopBattleStrength(ref num, ref num2, arrayList, array);
		if (this.currentAction == TroopSelectorScript.Action.Move)
		{
			this.attackValueLabel.text = string.Empty + num2;
		}
		else
		{
			this.attackValueLabel.text = string.Empty + num;
		}
		this.lootValueLabel.text = string.Empty + num3;
	}

	/// <summary>
	/// Adds one item for every hero the engine reports as idle, links it to the plate of its class,
	/// and sets the header according to whether any were found.
	/// </summary>
	private void InitHeroList()
	{
		foreach (HeroDetails heroDetails in this.heroEngine.HeroList())
		{
			if (heroDetails.IsHeroIdle())
			{
				GameObject gameObject = NGUITools.AddChild(this.heroList.gameObject, this.heroListItem);
				HeroListItem component = gameObject.GetComponent<HeroListItem>();
				component.heroClassLabel.text = this.defs.HeroClass(heroDetails.heroData.classId);
				component.heroNameLabel.text = heroDetails.heroName;
				component.heroButton.buttonId = heroDetails.heroData.heroId;
				component.heroButton.buttonClickedEvent += new ButtonInitScript.ButtonClicked(this.HeroPressed);
				component.heroDetails = heroDetails;
				// The link is set by comparing the plate's unitType with the hero's classId. If no
				// plate matches, unitPlate stays unset.
				foreach (UnitPlateScript unitPlateScript in this.unitPlates)
				{
					if (unitPlateScript.unitType == (int)heroDetails.heroData.classId)
					{
						component.unitPlate = unitPlateScript;
					}
				}
				this.availableHeroes.Add(component);
			}
		}
		if (this.availableHeroes.Count > 0)
		{
			this.heroListHeader.text = Language.Get("%%TITLE_SELECT_HEROES");
		}
		else
		{
			this.heroListHeader.text = Language.Get("%%TITLE_NO_IDLE_ARMIES");
		}
		this.heroList.Reposition();
	}

	/// <summary>
	/// Gives each plate its class id; this order is the order of unitPlates.
	/// </summary>
	private void InitUnitPlates()
	{
		this.SetupUnitPlate(this.archerBtn, 4);
		this.SetupUnitPlate(this.axemanBtn, 3);
		this.SetupUnitPlate(this.swordmanBtn, 2);
		this.SetupUnitPlate(this.spearmanBtn, 1);
		this.SetupUnitPlate(this.shamanBtn, 5);
		this.SetupUnitPlate(this.horsemanBtn, 6);
		this.SetupUnitPlate(this.thiefBtn, 7);
	}

	/// <summary>
	/// Loads a plate's idle count, speed, loot and power (defense for Move, attack otherwise) and
	/// its class name. It sets the plate's button id to the class id so UnitPlatePressed can find
	/// it again, picks the class icon and registers the plate in unitPlates. It also subscribes the
	/// click handler, so it must run only once per plate.
	/// </summary>
	private void SetupUnitPlate(UnitPlateScript plate, int classType)
	{
		uint currentIdleSoldiersByClass = this.heroEngine.GetCurrentIdleSoldiersByClass(classType);
		plate.idleTroops = currentIdleSoldiersByClass;
		plate.unitType = classType;
		plate.speed = this.heroEngine.GetUnitSpeedByClassId(classType);
		plate.loot = this.heroEngine.GetUnitLootByClassId(classType);
		if (this.currentAction == TroopSelectorScript.Action.Move)
		{
			plate.troopStatisticsContainer.attackIcon.SetActive(false);
			plate.troopStatisticsContainer.defenseIcon.SetActive(true);
			plate.attackPower = this.heroEngine.GetDefensePowerByClassId(classType);
		}
		else
		{
			plate.troopStatisticsContainer.attackIcon.SetActive(true);
			plate.troopStatisticsContainer.defenseIcon.SetActive(false);
			plate.attackPower = this.heroEngine.GetAttackPowerByClassId(classType);
		}
		plate.className = this.defs.HeroClass(classType);
		plate.plateButton.buttonId = classType;
		plate.unitsLabel.text = string.Empty;
		plate.availableCountLabel.text = string.Empty + currentIdleSoldiersByClass;
		plate.plateButton.buttonClickedEvent += new ButtonInitScript.ButtonClicked(this.UnitPlatePressed);
		plate.availableTextLabel.text = Language.Get("%%TROOPS_AVAILABLE");
		// Class ids outside the seven listed cases leave the icon sprite unchanged.
		switch ((EnumHeroClassIds)classType)
		{
		case EnumHeroClassIds.g_HERO_CLASS_ARCHER:
			plate.troopStatisticsContainer.troopIcon.spriteName = "ArcherIcon";
			break;
		case EnumHeroClassIds.g_HERO_CLASS_AXEMAN:
			plate.troopStatisticsContainer.troopIcon.spriteName = "AxemanIcon";
			break;
		case EnumHeroClassIds.g_HERO_CLASS_SWORDMAN:
			plate.troopStatisticsContainer.troopIcon.spriteName = "SwordmanIcon";
			break;
		case EnumHeroClassIds.g_HERO_CLASS_SPEARMAN:
			plate.troopStatisticsContainer.troopIcon.spriteName = "PikemanIcon";
			break;
		case EnumHeroClassIds.g_HERO_CLASS_HEALER:
			plate.troopStatisticsContainer.troopIcon.spriteName = "ShamanIcon";
			break;
		case EnumHeroClassIds.g_HERO_CLASS_HORSEMAN:
			plate.troopStatisticsContainer.troopIcon.spriteName = "HorsemanIcon";
			break;
		case EnumHeroClassIds.g_HERO_CLASS_ROGUE:
			plate.troopStatisticsContainer.troopIcon.spriteName = "ThiefIcon";
			break;
		}
		this.unitPlates.Add(plate);
	}

	/// <summary>
	/// Refreshes a plate's figures after a headcount change without subscribing again or adding it
	/// to unitPlates a second time. It then clamps the selection: 40 selected with idle dropping to
	/// 25 leaves 25 selected.
	/// </summary>
	private void UpdateUnitPlate(UnitPlateScript plate, int classType)
	{
		this.LogError("TroopSelectorScript::UpdateUnitPlate - class: " + classType);
		uint currentIdleSoldiersByClass = this.heroEngine.GetCurrentIdleSoldiersByClass(classType);
		plate.idleTroops = currentIdleSoldiersByClass;
		this.LogError("TroopSelectorScript::UpdateUnitPlate - idleTroops: " + currentIdleSoldiersByClass);
		plate.unitType = classType;
		plate.speed = this.heroEngine.GetUnitSpeedByClassId(classType);
		plate.loot = this.heroEngine.GetUnitLootByClassId(classType);
		if (this.currentAction == TroopSelectorScript.Action.Move)
		{
			plate.attackPower = this.heroEngine.GetDefensePowerByClassId(classType);
		}
		else
		{
			plate.attackPower = this.heroEngine.GetAttackPowerByClassId(classType);
		}
		plate.className = this.defs.HeroClass(classType);
		plate.plateButton.buttonId = classType;
		plate.availableCountLabel.text = string.Empty + currentIdleSoldiersByClass;
		plate.availableTextLabel.text = Language.Get("%%TROOPS_AVAILABLE");
		if (plate.selectedTroops > currentIdleSoldiersByClass)
		{
			plate.selectedTroops = currentIdleSoldiersByClass;
		}
	}

	/// <summary>
	/// Opens the shared slider for the plate whose class id matches the button id. An already open
	/// slider is closed first, so only one plate is edited at a time.
	/// </summary>
	private void UnitPlatePressed(int unitType)
	{
		this.LogError("TroopSelector dialog - Unit plate pressed: " + unitType);
		foreach (UnitPlateScript unitPlateScript in this.unitPlates)
		{
			if (unitPlateScript.unitType == unitType)
			{
				if (this.troopSlider.isVisible)
				{
					this.troopSlider.CloseSlider();
				}
				this.troopSlider.ShowSlider(unitPlateScript);
				this.sliderBackground.SetActive(true);
				break;
			}
		}
	}

	/// <summary>
	/// Toggles selection on the item whose hero id matches the button id, then refreshes the
	/// summary.
	/// </summary>
	private void HeroPressed(int heroId)
	{
		this.LogError("TroopSelector dialog - Hero pressed: " + heroId);
		foreach (HeroListItem heroListItem in this.availableHeroes)
		{
			if (heroListItem.heroDetails.heroData.heroId == heroId)
			{
				heroListItem.SetSelected(!heroListItem.selected);
			}
		}
		this.RefreshArmyDetails();
	}

	/// <summary>
	/// Closes any open slider first, then selects all troops on every plate and every hero not yet
	/// selected, and refreshes the summary.
	/// </summary>
	public void SendAll()
	{
		this.LogError("TroopSelector - SendAll");
		if (this.troopSlider.isVisible)
		{
			this.CloseColliderHit();
		}
		foreach (UnitPlateScript unitPlateScript in this.unitPlates)
		{
			unitPlateScript.SelectAll();
		}
		foreach (HeroListItem heroListItem in this.availableHeroes)
		{
			if (!heroListItem.selected)
			{
				heroListItem.SetSelected(true);
			}
		}
		this.RefreshArmyDetails();
	}

	public void SendTroops()
	{
		this.LogError("TroopSelector - SendTroops");
		// An 8-by-5 grid indexed by class id and then by position within that class. Every slot
		// starts at 50 before hero ids are written, so each class row has room for five hero ids.
		byte[,] array = new byte[8, 5];
		for (int i = 0; i < 8; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				array[i, j] = 50;
			}
		}
		int[] array2 = new int[8];
		for (int k = 0; k < 8; k++)
		{
			array2[k] = 0;
		}
		foreach (HeroListItem heroListItem in this.availableHeroes)
		{
			if (heroListItem.selected)
			{
				// array2 counts how many heroes of each class have been placed, which gives the
				// next free column in that class's row.
				array[(int)heroListItem.heroDetails.heroData.classId, array2[(int)heroListItem.heroDetails.heroData.classId]] = heroListItem.heroDetails.heroData.heroId;
				array2[(int)heroListItem.heroDetails.heroData.classId]++;
			}
		}
		uint[] array3 = new uint[8];
		// Each count is clamped to the plate's idle troops again, so a selection that outlived a
		// headcount drop never exceeds what is available.
		array3[this.archerBtn.unitType] = ((this.archerBtn.selectedTroops <= this.archerBtn.idleTroops) ? this.archerBtn.selectedTroops : this.archerBtn.idleTroops);
		array3[this.axemanBtn.unitType] = ((this.axemanBtn.selectedTroops <= this.axemanBtn.idleTroops) ? this.axemanBtn.selectedTroops : this.axemanBtn.idleTroops);
		array3[this.swordmanBtn.unitType] = ((this.swordmanBtn.selectedTroops <= this.swordmanBtn.idleTroops) ? this.swordmanBtn.selectedTroops : this.swordmanBtn.idleTroops);
		array3[this.spearmanBtn.unitType] = ((this.spearmanBtn.selectedTroops <= this.spearmanBtn.idleTroops) ? this.spearmanBtn.selectedTroops : this.spearmanBtn.idleTroops);
		array3[this.shamanBtn.unitType] = ((this.shamanBtn.selectedTroops <= this.shamanBtn.idleTroops) ? this.shamanBtn.selectedTroops : this.shamanBtn.idleTroops);
		array3[this.horsemanBtn.unitType] = ((this.horsemanBtn.selectedTroops <= this.horsemanBtn.idleTroops) ? this.horsemanBtn.selectedTroops : this.horsemanBtn.idleTroops);
		array3[this.thiefBtn.unitType] = ((this.thiefBtn.selectedTroops <= this.thiefBtn.idleTroops) ? this.thiefBtn.selectedTroops : this.thiefBtn.idleTroops);
		// Only Rob, Attack and Move call the engine. After each call, the hero and soldier data
		// are refreshed.
		if (this.currentAction == TroopSelectorScript.Action.Rob)
		{
			this.heroEngine.Rob(this.gameEngine.CurrentOwnX(), this.gameEngine.CurrentOwnY(), this.targetDetails.townX, this.targetDetails.townY, array, array3);
			this.heroEngine.RefreshHeroesAndSoldiers();
		}
		else if (this.currentAction == TroopSelectorScript.Action.Attack)
		{
			this.heroEngine.AttackTo(this.gameEngine.CurrentOwnX(), this.gameEngine.CurrentOwnY(), this.targetDetails.townX, this.targetDetails.townY, array, array3);
			this.heroEngine.RefreshHeroesAndSoldiers();
		}
		else if (this.currentAction == TroopSelectorScript.Action.Move)
		{
			this.heroEngine.MoveHero(this.gameEngine.CurrentOwnX(), this.gameEngine.CurrentOwnY(), this.targetDetails.townX, this.targetDetails.townY, array, array3);
			this.heroEngine.RefreshHeroesAndSoldiers();
		}
		// The dialog is closed for every action, including Reinforce and None.
		this.CloseDialog();
		if (this.launchWorldMapAfterSend && this.gameEngine.currentLevel != 4)
		{
			// The handler is subscribed before the transition is requested, so the fade-out
			// completion cannot be missed.
			this.gameEngine.currentTransitionChanger.fadeOutCompletedEvent += new SimplePanelAlphaFader.FadeOutCompleted(this.HandlefadeOutCompletedEvent);
			this.gameEngine.RequestTransition(true);
		}
	}

	/// <summary>
	/// Unsubscribes itself so the world map is loaded only once, then clears all dialogs and loads
	/// the world map.
	/// </summary>
	private void HandlefadeOutCompletedEvent()
	{
		this.gameEngine.currentTransitionChanger.fadeOutCompletedEvent -= new SimplePanelAlphaFader.FadeOutCompleted(this.HandlefadeOutCompletedEvent);
		this.uiManager.ClearAllDialogs();
		this.gameEngine.LoadWorldMap();
	}

	/// <summary>
	/// Switches between showing the arrival time and the travel duration. Only the caption changes
	/// here; the values follow on the next RefreshArmyDetails, at the latest on the next one-second
	/// tick.
	/// </summary>
	private void ToggleTime()
	{
		this.showArrivalTime = !this.showArrivalTime;
		if (this.showArrivalTime)
		{
			this.timeToDestLabel.text = Language.Get("%%DESCR_TRAVEL_ARRIVAL");
		}
		else
		{
			this.timeToDestLabel.text = Language.Get("%%DESCR_TRAVEL_TIME");
		}
	}
}
