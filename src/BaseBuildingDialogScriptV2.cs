/*
 * Drives one building dialog for every building type. It reads the building's details and the
 * town's construction queue, then fills in the name, level, benefit table, upgrade or downgrade
 * costs, queue and instant-finish controls, and an action grid of hero cards or custom items. The
 * work runs in two steps. The public FinalizeDialog refreshes the details, counts queued upgrades
 * and downgrades for this block to pick the cost level, then sets readyToFinalize. The next Update
 * then runs the private overload, which lays out the buttons and checks resources. Hero, resource,
 * town data and queue events feed this same path, and OnDestroy removes those subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inherits blockId, buildingType, buildingLevel, upgradeCost, timeAtReady, instantCost,
/// townGameServer, gameEngine and the other shared dialog fields from BaseBuildingDialogScript. It
/// reads and overwrites them, and branches on buildingType, so one prefab serves every kind of
/// building.
/// </summary>
public class BaseBuildingDialogScriptV2 : BaseBuildingDialogScript 
{
	// new version of base building
	// idea is to have one mold of iit and dont have specific dialogs for different building types
	
	// custom elements that act on different building types
	public GameObject buildingCostElement;
	
	// labels and fields
	public UILabel buildingLevelLabel;
	/// <summary>
	/// Shows entry 0 of the building's benefitList, which this dialog treats as the current benefit
	/// rather than a row of the level table.
	/// </summary>
	public UILabel currentBenefitLabel;
	// benefit grid
	public GameObject benefitContainer;
	/// <summary>
	/// Rows of the benefit table go into benefitLevels and benefitValues side by side. Each row
	/// adds one child to each grid, so the nth child of both grids describes the same level.
	/// </summary>
	public UIGrid benefitLevels;
	/// <summary>
	/// Always cleared and refilled together with benefitLevels, so both grids keep the same child
	/// count.
	/// </summary>
	public UIGrid benefitValues;
	/// <summary>
	/// Blanked by RefreshBuildingDetails when no benefit rows were added, so an empty table shows
	/// no headers.
	/// </summary>
	public UILabel benefitLevelTitle;
	public UILabel benefitBenefitValue;
	/// <summary>
	/// Prefab cloned once per cell of the benefit table, in both the level column and the value
	/// column.
	/// </summary>
	public GameObject benefitNumberLabel;
	
	/// <summary>
	/// Set inactive in every branch of RefreshBuildingDetails.
	/// </summary>
	public GameObject staticBenefitContainer;
	public UILabel staticBenefitLine1;
	public UILabel staticBenefitLine2;
	
	/// <summary>
	/// Cleared by InitValues on every layout pass, then given the last failing reason by
	/// CheckIfOkToUpgrade. It turns red at the end of the layout whenever it is not empty.
	/// </summary>
	public UILabel requirementsLabel;
	/// <summary>
	/// Shared by the countdown for this building and the countdown for another queued building.
	/// SetRemainingTime and RefreshInstantCost rewrite its labels every second while it is
	/// subscribed.
	/// </summary>
	public InstantElementScript instantElement;
	/// <summary>
	/// Rotated by the private FinalizeDialog according to isUpgrading, so the arrow shows which
	/// action the toggle currently selects.
	/// </summary>
	public UISprite toggleButtonIcon;
	
	/// <summary>
	/// While this is inactive, RefreshBuildingDetails returns at once. SetActionGridToBottom and
	/// HideMainDialogElements switch it off.
	/// </summary>
	public GameObject mainDialog;
	/// <summary>
	/// Always toggled together with mainDialog.
	/// </summary>
	public GameObject mainDialogCloseCollider;
	
	// private time variable
	private bool isUpgrading = true;
	/// <summary>
	/// Finish time of the building at the head of the queue when this dialog shows another
	/// building's progress. When it is non-zero it takes precedence over timeAtReady in
	/// SetRemainingTime and RefreshInstantCost. FinalizeDialog() resets it to zero on every pass.
	/// </summary>
	private uint timeAtReadyOther = 0;
	/// <summary>
	/// Copied from the building details on each refresh. When it equals BUILDING, the cost level is
	/// one higher than for an idle building.
	/// </summary>
	public byte currentBuildingStatus = 0;
	
	/// <summary>
	/// Deferral flag. Events and FinalizeDialog() set it, and Update clears it and runs the full
	/// layout once, so several triggers within one frame cause a single layout.
	/// </summary>
	private bool readyToFinalize = false;
	/// <summary>
	/// Level whose construction costs are shown. The queue-button and downgrade logic also use it
	/// for the minimum-level check and the downgrade cost lookups.
	/// </summary>
	private ushort upgradeCostLevel;
	
	/// <summary>
	/// Main action button. Its click handlers are swapped between UpgradeBuilding and
	/// DowngradeBuilding according to isUpgrading.
	/// </summary>
	public ButtonInitScript upgradeButton;
	
	// action grid
	public GameObject actionGrid;
	/// <summary>
	/// Target of AddCustomHeroElement. It is repositioned whenever a barracks, coalition,
	/// marketplace or main building dialog is laid out.
	/// </summary>
	public UIGrid heroGridItem;
	/// <summary>
	/// Prefab cloned once per hero card in the tavern's available-heroes grid.
	/// </summary>
	public GameObject heroTemplate;
	
	/// <summary>
	/// Target of AddCustomGridItem. Other scripts put their own items here.
	/// </summary>
	public UIGrid customElementGrid;
	public UILabel gridTitleBanner;
	public GameObject gridTitleBannerParent;
	
	/// <summary>
	/// Only its local y is read, minus 50, when the action grid is moved down.
	/// </summary>
	public GameObject actinGridBottomPosition;
	
	/// <summary>
	/// Fresh building details loaded by RefreshBuildingDetails. Its blockId is matched against
	/// queue items. It is null until the first refresh, which is why the queue handler checks it.
	/// </summary>
	public BuildingDetails myDetails;
	
	/// <summary>
	/// Only its local y is read, to put the action grid back in ResetActionGridPosition.
	/// </summary>
	public GameObject actionGridOriginalPosition;
	
	/// <summary>
	/// Makes SetActionGridToBottom and ResetActionGridPosition one-shot. Each acts only when this
	/// flag has the opposite value.
	/// </summary>
	private bool actionGridOnBottom;
	/// <summary>
	/// True when the current level plus the net queued change reaches the maximum, or when the cost
	/// record's level exceeds it. It disables upgrades and suppresses resource messages.
	/// </summary>
	private bool atMaxLevel;
	/// <summary>
	/// Set when an upgrade or downgrade request is sent and cleared when the queue reports a
	/// change. While it is true, every place that would re-enable the queue, upgrade, toggle or
	/// instant button keeps it disabled.
	/// </summary>
	private bool waitForQueueChange;
	
	/// <summary>
	/// Unity calls this once when the object loads, before OnEnable and the first Update, so the
	/// event wiring exists before any layout.
	/// </summary>
	private void Awake()
	{
		Log("BaseBuildingDialogScript::Awake - Using template dialog");	
		
		BaseDialogInit();
	}
	
	/// <summary>
	/// Wires this dialog to hero, town resource, town data and construction queue events. OnDestroy
	/// removes each of these subscriptions, so any new subscription here needs a matching removal
	/// there.
	/// </summary>
	protected override void BaseDialogInit()
	{
		if (mainLabel == null)
		{
			LogWarning("BaseBuildingDialogScript::BaseDialogInit - Main label is NULL!");
		}
		
		// Runs before the lines below, which dereference gameEngine and townGameServer.
		GuiCoreInit ();
		GuiTownViewInit();
		
		definitions = gameEngine.gameObject.GetComponent<Definitions>();
		downgradeButton.buttonLabel.text = Language.Get("%%BTN_DOWNGRADE");//"Downgrade";
		// The separate downgrade button always routes to DowngradeBuilding, whatever isUpgrading
		// is.
		downgradeButton.buttonClickedEvent += DowngradeBuilding;
	
		gameEngine.gameObject.GetComponent<HeroEngine>().heroDataUpdated 		+= HandleHeroDataUpdated;
		gameEngine.gameObject.GetComponent<HeroEngine>().heroRemoved	+= HandleHeroRemoved;
	
		townGameServer.TownResourceChanged 	+= TownResourcesChanged;
		townGameServer.TownDataChanged 		+= TownResourcesChanged;

		// Queue changes come back here after UpgradeBuilding or DowngradeBuilding sends a request.
		// That is where waitForQueueChange is released.
		townGameServer.Queue().constructQueueChangedEvent += HandleConstructionQueueChanged;
	}

	/// <summary>
	/// Clears waitForQueueChange so buttons can be enabled again. It shows the added-to-queue
	/// message only when the queue holds more than one item and the change concerns this dialog's
	/// block. Either way it re-runs the layout.
	/// </summary>
	private void HandleConstructionQueueChanged(int blockId)
	{
		waitForQueueChange = false;
		
		if (townGameServer.Queue().BuildingQueue().Count > 1 && myDetails != null && blockId == myDetails.blockId)
		{
			LogError ("BaseBuildingDialogScriptV2::HandleConstructionQueueChanged - set succes text");
			buildingCostElement.GetComponent<UpgradeDialogScript>().queuErrorlabel.GetComponent<UIFontStyle>().DisableSetColor();
			buildingCostElement.GetComponent<UpgradeDialogScript>().queuErrorlabel.text = Language.Get("%%DESCR_BUILDING_ADDED_TO_QUEUE");
			buildingCostElement.GetComponent<UpgradeDialogScript>().queuErrorlabel.gameObject.SetActive(true);
		} else 
		{
			LogError ("BaseBuildingDialogScriptV2::HandleConstructionQueueChanged - not this block or not in queue");
			
		}
		
		// FinalizeDialog() already sets readyToFinalize itself, so the following Update performs
		// the button and cost layout.
		FinalizeDialog();
		readyToFinalize = true;
	}
	
	/// <summary>
	/// Only raises the flag, so a burst of resource and town data events in one frame leads to a
	/// single layout in Update.
	/// </summary>
	private void TownResourcesChanged ()
	{
		Log ("BaseBuildingDialogScriptV2::TownResourcesChanged");
		
		readyToFinalize = true;
	}
	
	/// <summary>
	/// The tavern grid lists heroes that are for hire rather than owned heroes, so it is left
	/// alone. In other grids the first card whose heroId matches is removed.
	/// </summary>
	private void HandleHeroRemoved (HeroDetails details)
	{
		if (buildingType != Constants.Buildings.TAVERN)
		{
			UIGrid ourGrid = actionGrid.transform.GetChild(0).GetComponent<UIGrid>();
			
			for (int i = 0; i < ourGrid.gameObject.transform.childCount; i++)
			{
				HeroCardScript hero = ourGrid.gameObject.transform.GetChild(i).GetComponent<HeroCardScript>();
				if (hero != null && hero.heroDetails != null && details != null)
				{
					if (hero.heroDetails.heroData.heroId == details.heroData.heroId)
					{
						// Destroy only takes effect at the end of the frame, so the card is hidden
						// first to disappear at once.
						hero.gameObject.SetActive(false);
						Destroy(hero.gameObject);
						break;
					}
				}
			}
			// Runs even when nothing matched, so the grid closes any gap left by the removed card.
			ourGrid.Reposition();
		}
	}
	
	/// <summary>
	/// Rewrites the labels of every card whose heroId matches, outside the tavern. Status 1 shows
	/// iconInComa, status 2 shows iconAwaking, and any other value hides both.
	/// </summary>
	private void HandleHeroDataUpdated (HeroDetails hero)
	{
		Log ("Hero data updated");
		if (buildingType != Constants.Buildings.TAVERN)
		{
			UIGrid ourGrid = actionGrid.transform.GetChild(0).GetComponent<UIGrid>();
			
			for (int i = 0; i < ourGrid.gameObject.transform.childCount; i++)
			{
				HeroCardScript heroCard = ourGrid.gameObject.transform.GetChild(i).GetComponent<HeroCardScript>();
				if (heroCard != null && hero != null && heroCard.heroDetails != null)
				{
					if (heroCard.heroDetails.heroData.heroId == hero.heroData.heroId)
					{
						heroCard.attackStrenght.text 	= hero.heroData.offencePower.ToString();
						heroCard.defenseStrenght.text 	= hero.heroData.defencePower.ToString();
						heroCard.maintenanceCost.text 	= hero.upkeep_food.ToString();
						heroCard.recruitCost.text 		= hero.cost_gold.ToString();
						heroCard.labelClass.text 		= defs.HeroClass(hero.heroData.classId);
						heroCard.level.text 			= hero.heroData.level.ToString();
						heroCard.name.text 				= hero.heroName;
						
						heroCard.button.buttonId			= hero.heroData.heroId;
						
						heroCard.iconInComa.gameObject.SetActive(hero.status == 1);
                		heroCard.iconAwaking.gameObject.SetActive(hero.status == 2);
					}
				}
				
			}
		}
	}
	
	/// <summary>
	/// Removes every subscription this dialog may have made. Removing a handler that was never
	/// added, such as OneSecChanged when no countdown ran, is a no-op for C# events. The null
	/// checks guard the case where the engine objects are already gone.
	/// </summary>
	private void OnDestroy()
	{
		LogError("BaseBuildinggDialogScriptV2::OnDestroy");
		if(townDataChangedEvent != null)
		{
			// townDataChangedEvent holds the single subscription added by CreateInstantElement,
			// CreateInstantOtherElement or UpgradeBuilding. Nulling it lets those methods
			// subscribe again later.
			townGameServer.TownDataChanged -= townDataChangedEvent;
			townDataChangedEvent = null;
		}

		if (gameEngine != null)
		{
			gameEngine.gameObject.GetComponent<HeroEngine>().heroDataUpdated	-= HandleHeroDataUpdated;
			gameEngine.gameObject.GetComponent<HeroEngine>().heroRemoved	-= HandleHeroRemoved;
			gameEngine.gameTime.OneSecChanged -= SetRemainingTime;
		}
		
		if (townGameServer != null)
		{
			townGameServer.TownResourceChanged 	-= TownResourcesChanged;
			townGameServer.TownDataChanged 		-= TownResourcesChanged;
			if (townGameServer.Queue() != null)
			{
				townGameServer.Queue().constructQueueChangedEvent -= HandleConstructionQueueChanged;
			}
		}
	}
	
	/// <summary>
	/// Fills the static labels from the inherited fields. With buildingLevel 3 and a maximum of 20,
	/// the level label reads the localized level word followed by "3 / 20". requirementsLabel is
	/// cleared here so a reason from an earlier pass does not linger.
	/// </summary>
	private void InitValues ()
	{
		mainLabel.text		= buildingName;	
		buildingLevelLabel.text 	= Language.Get("%%NAME_LEVEL") + " " + buildingLevel + " / " + gameEngine.buildingProducts.BuildingMaxLevel(buildingType);
		descriptionLabel.text 		= descriptionText;
		requirementsLabel.text 		= string.Empty;
	}
	
	/// <summary>
	/// Consumes readyToFinalize at most once per frame and passes the cost computed by
	/// FinalizeDialog() into the private layout overload.
	/// </summary>
	private void Update()
	{
		if (readyToFinalize)
		{
			readyToFinalize = false;
			FinalizeDialog(upgradeCost);
		}
	}
	
	/// <summary>
	/// Reloads this block's details, rebuilds the benefit table and copies the details into the
	/// inherited fields that the later layout steps read.
	/// </summary>
	private void RefreshBuildingDetails ()
	{
		Log ("BaseBuildingDialogScriptV2::RefreshBuildingDetails");
		if (!mainDialog.activeSelf)
		{
			return;
		}
		myDetails = townGameServer.GetBuildingDetails(blockId);
		
		// Net number of queued level changes for this block. Two queued upgrades and one downgrade
		// give +1. Only UPGRADING and DOWNGRADING count here, while FinalizeDialog() also counts
		// FINISHED_BUILD as a step down.
		int plusLevel = 0;
		for (int i = 0; i < townGameServer.Queue().BuildingQueue().Count; i++)
		{
			ConstructQueue.BuildingQueueItem tiem = (ConstructQueue.BuildingQueueItem)townGameServer.Queue().BuildingQueue()[i];
			if (tiem.blockIdNumber == myDetails.blockId)
			{
				if (tiem.status == Constants.ConstructionQueItemStatus.DOWNGRADING)
				{
					plusLevel--;
				} else if (tiem.status == Constants.ConstructionQueItemStatus.UPGRADING)
				{
					plusLevel++;
				}
			}
		}
		
		// With no net queued change, the inherited buildingProductQueue is dropped.
		if (plusLevel == 0)
		{
			buildingProductQueue = null;
		}
		
		// delete children from benefit, numbers, etc.
		Transform[] children = new Transform [benefitLevels.transform.childCount];
		for (int i = 0; i < benefitLevels.transform.childCount; i++)
		{
			children [i] = benefitLevels.transform.GetChild(i);
		}
		benefitLevels.transform.DetachChildren();
		benefitLevels.Reposition();
		foreach (Transform child in children)
		{
			Destroy (child.gameObject);
		}
		
		children = new Transform [benefitValues.transform.childCount];
		for (int i = 0; i < benefitValues.transform.childCount; i++)
		{
			children [i] = benefitValues.transform.GetChild(i);
		}
		benefitValues.transform.DetachChildren();
		benefitValues.Reposition();
		foreach (Transform child in children)
		{
			Destroy (child.gameObject);
		}
		
		benefitLevelTitle.text = Language.Get("%%TITLE_LEVEL_BENEFIT");//"LEVEL";
		benefitBenefitValue.text = Language.Get("%%TITLE_BENEFIT_BY_LEVEL");//"BENEFIT";
		
		// These three types show no benefit table at all.
		if (buildingType == Constants.Buildings.HALL_OF_HEROES || buildingType == Constants.Buildings.TAVERN || buildingType == Constants.Buildings.RUINS)
		{
			staticBenefitContainer.gameObject.SetActive(false);
			benefitContainer.gameObject.SetActive(false);
		} else
		{
			staticBenefitContainer.gameObject.SetActive(false);
			// benefit list
			if (myDetails.productions.benefitList.Length > 0)
			{
				// its uses list
				benefitContainer.gameObject.SetActive(true);
				staticBenefitContainer.gameObject.SetActive(false);
				
				// get current benefit
				currentBenefitLabel.text = myDetails.productions.benefitList[0].description + " " + myDetails.productions.benefitList[0].valueDescription;
				
				// Counts rows added by the loop below. The queued-level loop further down stops
				// adding rows once this reaches 6.
				int count= 0;
				// Starts at index 1 because entry 0 is the current benefit shown above. Levels
				// beyond the building's maximum are skipped.
				for (int i = 1; i < myDetails.productions.benefitList.Length; i++)
				{
					if (myDetails.productions.benefitList[i].level <= gameEngine.buildingProducts.BuildingMaxLevel(buildingType))
					{
						count++;
						GameObject label1 = NGUITools.AddChild(benefitLevels.gameObject, benefitNumberLabel);
						label1.GetComponent<UILabel>().text	= myDetails.productions.benefitList[i].level.ToString();
						
						GameObject label2 = NGUITools.AddChild(benefitValues.gameObject, benefitNumberLabel);
						uint bValue	= myDetails.productions.benefitList[i].benefitValue;
						LogError("Benefit value of level " + myDetails.productions.benefitList[i].level.ToString() + " is " + bValue.ToString());
						// Compacts large values into a "k" form by slicing decimal digits, so they
						// are truncated rather than rounded. 999 stays "999".
						if (bValue < 1000)
						{
							label2.GetComponent<UILabel>().text	= myDetails.productions.benefitList[i].benefitValue.ToString();
						} else if (bValue >= 1000 && bValue < 10000)
						{
							// Four digits: 1234 becomes "1.23k", and 1239 also becomes "1.23k".
							label2.GetComponent<UILabel>().text	= bValue.ToString().Substring(0, 1) + "." + bValue.ToString().Substring(1, 1) + bValue.ToString().Substring(2, 1) + "k";
						} else if (bValue >= 10000 && bValue < 100000)
						{
							// Five digits: 12345 becomes "12.3k".
							label2.GetComponent<UILabel>().text	= bValue.ToString().Substring(0, 1) + bValue.ToString().Substring(1, 1) + "." + bValue.ToString().Substring(2, 1) + "k";
						} else if (bValue >= 100000)
						{
							// Takes the first three digits: 123456 becomes "123k".
							label2.GetComponent<UILabel>().text	= bValue.ToString().Substring(0, 1) + bValue.ToString().Substring(1, 1) + bValue.ToString().Substring(2, 1) + "k";
						}
					}
				} 
				
				// add level if queue has a building in it
			
				if (plusLevel > 0)
				{
					// When an upgrade is queued, the list is regenerated for buildingLevel + 3 and
					// its rows are appended, so the table also shows levels reachable through the
					// queue. Rows are added only while count is 5 or less.
					myDetails.productions.InitBuildingProduct(myDetails.buildingLevel + 3);
					for (int i = 0; i < myDetails.productions.benefitList.Length; i++)
					{
						if (myDetails.productions.benefitList[i].level <= gameEngine.buildingProducts.BuildingMaxLevel(buildingType) && count <= 5)
						{
							count++;
							GameObject label1 = NGUITools.AddChild(benefitLevels.gameObject, benefitNumberLabel);
							label1.GetComponent<UILabel>().text	= myDetails.productions.benefitList[i].level.ToString();
						
							GameObject label2 = NGUITools.AddChild(benefitValues.gameObject, benefitNumberLabel);
							uint bValue	= myDetails.productions.benefitList[i].benefitValue;
							if (bValue < 1000)
							{
								label2.GetComponent<UILabel>().text	= myDetails.productions.benefitList[i].benefitValue.ToString();
							} else if (bValue >= 1000 && bValue < 10000)
							{
								label2.GetComponent<UILabel>().text	= bValue.ToString().Substring(0, 1) + "." + bValue.ToString().Substring(1, 1) + bValue.ToString().Substring(2, 1) + "k";
							} else if (bValue >= 10000 && bValue < 100000)
							{
								label2.GetComponent<UILabel>().text	= bValue.ToString().Substring(0, 1) + bValue.ToString().Substring(1, 1) + "." + bValue.ToString().Substring(2, 1) + "k";
							} else if (bValue >= 100000)
							{
								label2.GetComponent<UILabel>().text	= bValue.ToString().Substring(0, 1) + bValue.ToString().Substring(1, 1) + bValue.ToString().Substring(2, 1) + "k";
							}
						}
					}
				}
			} 
			// Puts the production list back to the building's current level after the preview for
			// higher levels.
			myDetails.productions.InitBuildingProduct(myDetails.buildingLevel);
		}
		
		benefitValues.Reposition();
		benefitLevels.Reposition();
		
		// No rows means an empty table, so the column headers are blanked too.
		if (benefitLevels.transform.childCount == 0)
		{
			benefitLevelTitle.text = string.Empty;
			benefitBenefitValue.text = string.Empty;
		}
	
		// Runs for every building type, so buildingProduct below always describes the present
		// level.
		myDetails.productions.InitBuildingProduct(myDetails.buildingLevel);
		
		// Set building Details
		buildingProduct 		= myDetails.productions;
		// From here on the inherited fields match the fresh details. FinalizeDialog() reads
		// buildingLevel and currentBuildingStatus right after this call.
		blockId 				= (ushort)myDetails.blockId;
		buildingLevel 			= (ushort)myDetails.buildingLevel;
		buildingType 			= (ushort)myDetails.buildingType;
		
		timeAtReady 			= myDetails.timeAtReadyTicks;
		currentBuildingStatus 	= myDetails.buildingStatus;
		// Done
	
	}
	
	/// <summary>
	/// Called every second through SetRemainingTime. It recomputes the instant-finish price from
	/// the remaining time, preferring another building's countdown over this building's own. With
	/// neither running, the price is 0.
	/// </summary>
	private void RefreshInstantCost()
	{
		if (instantElement == null || instantElement.instantAmountLabel == null)
		{
			return;
		}
		
		uint instant = 0;
		
		if (timeAtReadyOther > 0)
		{
			instant = CommonUtils.CalculateInstaBuildCost(gameEngine.RemainingTime(timeAtReadyOther));
		} else if (timeAtReady > 0)
		{
			instant = CommonUtils.CalculateInstaBuildCost(gameEngine.RemainingTime(timeAtReady));
		}
		
		instantElement.instantAmountLabel.text	= "" + instant;
		if (instant > gameEngine.PlayerDetails().virtualMoney)
		{
			instantElement.instantAmountLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
			instantElement.instantButton.GetComponent<UIButton>().isEnabled = false;
		} else
		{
			instantElement.instantAmountLabel.GetComponent<UIFontStyle>().DisableSetColor();
			// Enabled only if the price is affordable and no upgrade or downgrade request is still
			// waiting for the queue.
			instantElement.instantButton.GetComponent<UIButton>().isEnabled = waitForQueueChange ? false:true;
		}
	}
	
	/// <summary>
	/// First stage of a refresh. It reloads details, picks the level whose costs to show, chooses
	/// the action-grid content for the building type, and sets readyToFinalize so the next Update
	/// runs the private overload with the new cost.
	/// </summary>
	public override void FinalizeDialog()
	{
		LogError ("BaseBuildingDialogScript::FinalizeDialog");
		
		// An inactive dialog is left untouched. The flag is not set, so no deferred layout
		// follows.
		if (!gameObject.activeSelf)
		{
			// wont work
			LogError ("BaseBuildingDialogScript::FinalizeDialog - not active");
			return;
		}
			

		
		// Both countdown sources are cleared before the refresh. timeAtReady is reloaded from the
		// details, while timeAtReadyOther is set again only if another building's progress is
		// shown.
		timeAtReady 	= 0;
		timeAtReadyOther = 0;
		
		RefreshBuildingDetails();
		
		// Unlike the other two counting loops, this one treats FINISHED_BUILD as -1, so a finished
		// but still queued build does not raise the cost level.
		int plusLevel = 0;
		for (int i = 0; i < townGameServer.Queue().BuildingQueue().Count; i++)
		{
			ConstructQueue.BuildingQueueItem tiem = (ConstructQueue.BuildingQueueItem)townGameServer.Queue().BuildingQueue()[i];
			if (tiem.blockIdNumber == myDetails.blockId)
			{
				if (tiem.status == Constants.ConstructionQueItemStatus.DOWNGRADING || tiem.status == Constants.ConstructionQueItemStatus.FINISHED_BUILD)
				{
					plusLevel--;
				} else if (tiem.status == Constants.ConstructionQueItemStatus.UPGRADING)
				{
					plusLevel++;
				}
			}
		}
		
		LogError ("BaseBuildingDialogScriptV2::upgradeCostLevel - level added: " + plusLevel);
		
        // An idle level 3 building with one upgrade queued gets 3 + 1 + 1 = 5. If the building
        // itself is under construction, the in-progress level adds one more, giving 6.
        if (currentBuildingStatus == Constants.ConstructionStatus.BUILDING) {
            upgradeCostLevel = (ushort)(buildingLevel + 2 + plusLevel);
            upgradeCost = townGameServer.GetBuildingCosts(buildingType, upgradeCostLevel);
	    }
		else {
		    upgradeCostLevel = (ushort) (buildingLevel + 1 + plusLevel);
		    upgradeCost = townGameServer.GetBuildingCosts(buildingType, upgradeCostLevel);
		}
		
		LogError ("BaseBuildingDialogScriptV2::upgradeCostLevel - upgradeCostLevel: " + upgradeCostLevel);
		
		// Hands the cost to Update, which calls FinalizeDialog(upgradeCost) on the next frame.
		readyToFinalize = true;
		
		
		// check the type to king action window ...
		if (buildingLevel > 0 && buildingType == Constants.Buildings.TAVERN)
		{
			
			actionGrid.gameObject.SetActive(true);
			gridTitleBannerParent.gameObject.SetActive(true);
			gridTitleBanner.text = Language.Get("%%TITLE_AVAILABLE_HEROES");//"AVAILABLE HEROES";
			
			// create heroes from the tavern
			HeroDetails[] heroList;
			
			if (buildingType == Constants.Buildings.TAVERN)
			{
				TavernProducts temp = new TavernProducts();
				temp.Init();
				heroList = temp.heroList;
			} else
			{
				ArrayList list = gameEngine.gameObject.GetComponent<HeroEngine>().HeroList();
				List<HeroDetails> playerHeroes = new List<HeroDetails>();
				foreach (HeroDetails details in list)
				{
					if (details.isPlayerHero)
					{
						playerHeroes.Add(details);
					}
				}
				heroList = playerHeroes.ToArray();
			}
				
			UIGrid gridWindow = actionGrid.transform.GetChild(0).GetComponent<UIGrid>();
			
			bool overHeroSizeLimit = false;
			
			// True only when the engine holds exactly five heroes. The card names are then
			// coloured as errors.
			overHeroSizeLimit = (gameEngine.gameObject.GetComponent<HeroEngine>().HeroList().Count == 5);
			// create heroes from list
			if (gridWindow.transform.childCount == 0)
			{
				foreach (HeroDetails Heroes in heroList)
				{
					// These three classes never get a card in this grid.
					if (Heroes.heroData.classId == Constants.HeroClasses.SIEGE_ENGINE || Heroes.heroData.classId == Constants.HeroClasses.SIEGE_ASSESSOR || Heroes.heroData.classId == Constants.HeroClasses.NOBILES)
					{
						continue;
					}
					HeroCardScript temp = NGUITools.AddChild(gridWindow.gameObject, heroTemplate).GetComponent<HeroCardScript>();
					
					int barType = townGameServer.GetBarracksTypeByClassId(Heroes.heroData.classId);
					
					// When no barracks of the hero's class exists at level 1 or higher, the card's
					// GameObject name gets an "a" prefix and the hero name is coloured as an
					// error.
					if (!townGameServer.HasBuildingAtLevel((ushort)(barType), 1))
					{
						temp.gameObject.name = "a" + Heroes.heroData.heroId.ToString();
						temp.name.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
					} else
					{
						temp.gameObject.name = Heroes.heroData.heroId.ToString();
					}
					
					if (overHeroSizeLimit)
					{
						temp.name.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
					}
					
					temp.heroDetails = Heroes;
					
					if (Heroes.heroData.hitPointsMax == 0 && buildingType == Constants.Buildings.HALL_OF_HEROES)
					{
						Log ("Get hero data for id: " + Heroes.heroData.heroId);
						gameServer.HeroDataGet(Heroes.heroData.heroId);
					}
					
					
					temp.attackStrenght.text 	= Heroes.heroData.offencePower.ToString();
					temp.defenseStrenght.text 	= Heroes.heroData.defencePower.ToString();
					temp.maintenanceCost.text 	= Heroes.upkeep_food.ToString();
					temp.recruitCost.text 		= Heroes.cost_gold.ToString();
					temp.labelClass.text 		= defs.HeroClass(Heroes.heroData.classId);
					temp.level.text 			= Heroes.heroData.level.ToString();
					temp.name.text 				= Heroes.heroName;
					
					temp.icon.spriteName 		= defs.HeroIconName(Heroes.heroData.classId);
					temp.iconInComa.gameObject.SetActive(Heroes.status == 1);
                    temp.iconAwaking.gameObject.SetActive(Heroes.status == 2);
					
					temp.button.buttonId			= Heroes.heroData.heroId;
					temp.button.buttonIdStr			= Heroes.heroData.level.ToString();
                    // Clicks open the hero detail dialog. ShowHeroDetails detaches this handler
                    // from every card, and OnEnable attaches it again.
                    temp.button.buttonClickedActionEvent    += ShowHeroDetails;			
				}
			}
			gridWindow.Reposition();
		} else if (CommonUtils.IsClassBarracks(buildingType))
		{
			LogError ("BaseBuildignDialog - Show custom hero grid ");
			
			actionGrid.gameObject.SetActive(true);
			gridTitleBannerParent.gameObject.SetActive(true);
			
			heroGridItem.Reposition();
			if (buildingType == Constants.Buildings.HALL_OF_HEROES)
			{
				gridTitleBanner.text = Language.Get("%%TITLE_GARRISON_ACTIONS");
			} else
			{
				// The banner gets the class's plural unit name, which is empty for the generic
				// barracks.
				gridTitleBanner.text = GetClassBarrackUnitName(buildingType);
			}
		} else if (IsCoalitionHouse())
		{
			LogError ("BaseBuildignDialog - Show custom hero grid ");
			actionGrid.gameObject.SetActive(true);
			gridTitleBannerParent.gameObject.SetActive(true);
			
			heroGridItem.Reposition();
			gridTitleBanner.text = Language.Get("%%TITLE_COALITION_ACTIONS");
		} else if (IsMarketplace())
		{
			LogError ("BaseBuildignDialog - Show custom hero grid ");
			actionGrid.gameObject.SetActive(true);
			gridTitleBannerParent.gameObject.SetActive(true);
			
			heroGridItem.Reposition();
			gridTitleBanner.text = Language.Get("%%TITLE_MARKETPLACE_ACTIONS");
		} else if (buildingType == Constants.Buildings.MAIN_BUILDING)
		{
			gridTitleBannerParent.gameObject.SetActive(true);
			
			heroGridItem.Reposition();
			gridTitleBanner.text = Language.Get("%%TITLE_COALITION_ACTIONS");
		}else
		{
			actionGrid.gameObject.SetActive(false);
			gridTitleBannerParent.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Second stage, run from Update. It sets labels, chooses upgrade or downgrade wiring, computes
	/// displayed costs and time, checks resources, and decides between the instant-finish element,
	/// the queue button and the plain button.
	/// </summary>
	private void FinalizeDialog(ConstructionCosts.BuildingCost buildingCost)
	{
		// called right during init
		
		Log("BaseBuildingDialogScript::FinalizeDialog 2");
		
		if (townGameServer != null)
		{
			upgradeCost			= buildingCost;
			// Clears requirementsLabel before CheckIfOkToUpgrade may write a new reason.
			InitValues();
	
			int plusLevel = 0;
			
			for (int i = 0; i < townGameServer.Queue().BuildingQueue().Count; i++)
			{
				ConstructQueue.BuildingQueueItem tiem = (ConstructQueue.BuildingQueueItem)townGameServer.Queue().BuildingQueue()[i];
				if (tiem.blockIdNumber == myDetails.blockId)
				{
					if (tiem.status == Constants.ConstructionQueItemStatus.DOWNGRADING)
					{
						plusLevel--;
					} else if (tiem.status == Constants.ConstructionQueItemStatus.UPGRADING)
					{
						plusLevel++;
					}
				}
			}
			
			// A level 19 building with one upgrade queued and a maximum of 20 gives 20 >= 20, so
			// it counts as at the maximum.
			atMaxLevel	= (buildingLevel + plusLevel) >= gameEngine.buildingProducts.BuildingMaxLevel(buildingType);
			
			if (buildingCost.cost_level > gameEngine.buildingProducts.BuildingMaxLevel(buildingType))
			{
				atMaxLevel	= true;
			}
			
			UpgradeDialogScript upgradeScript = buildingCostElement.GetComponent<UpgradeDialogScript>();
			
			// correct labels
			upgradeScript.queueBtn.buttonLabel.text = Language.Get("%%BTN_ADD_TO_QUEUE");

			// there are no other downgrade options for 1st level building
			// destroy building option
			if (upgradeCostLevel <= Constants.BuildingLevel.MIN)
			{
				upgradeScript.gameObject.SetActive(false);
			} else
			{
				upgradeScript.gameObject.SetActive(true);
			}
			// CanDowngrade comes from the base class and decides whether the upgrade/downgrade
			// toggle can be pressed.
			upgradeScript.toggleButton.GetComponent<UIButton>().isEnabled = CanDowngrade();
			
			// Fresh details, read for the building's current status instead of the copied fields.
			BuildingDetails temp = townGameServer.GetBuildingDetails(blockId);
			
			if (isUpgrading)
			{
				if (buildingType == Constants.Buildings.FORTIFICATION)
				{
					upgradeButton.buttonLabel.text = Language.Get("%%BUTTON_FORTIFY");
				} else if (buildingType == Constants.Buildings.RUINS)
				{
					upgradeButton.buttonLabel.text = Language.Get("%%BUTTON_REPAIR");
				} else
				{
					upgradeButton.buttonLabel.text = Language.Get("%%BUTTON_UPGRADE");
				}
				
				if (buildingType == Constants.Buildings.RUINS)
				{
					upgradeScript.upgradeHeaderLabel.text = Language.Get("%%NAME_REPAIR_COST");
					buildingLevelLabel.text = string.Empty;
					// Each handler is removed before it is added so repeated layouts never attach
					// it twice. Removing the opposite handler makes each button trigger only the
					// chosen action.
					upgradeButton.buttonClickedEvent -= UpgradeBuilding;
					upgradeButton.buttonClickedEvent += UpgradeBuilding;
					upgradeButton.buttonClickedEvent -= DowngradeBuilding;
					upgradeScript.toggleButton.gameObject.SetActive(false);
					upgradeButton.gameObject.SetActive(true);
				} else if (!atMaxLevel)
				{
					
					if (temp.buildingStatus == Constants.ConstructionStatus.DOWNGRADING)
					{
						// While the building is being downgraded, the header names the level below
						// the cost record's level.
						upgradeScript.upgradeHeaderLabel.text = string.Format(Language.Get("%%NAME_DOWNGRADE_COST"), (upgradeCost.cost_level - 1));
					}
					else if (temp.buildingStatus == Constants.ConstructionStatus.BUILDING)
					{
						upgradeScript.upgradeHeaderLabel.text = string.Format(Language.Get("%%NAME_UPGRADE_COST"), upgradeCost.cost_level);
					}
					else
					{
						upgradeScript.upgradeHeaderLabel.text = string.Format(Language.Get("%%NAME_UPGRADE_COST"), upgradeCost.cost_level);
					}
					
					upgradeButton.buttonClickedEvent -= UpgradeBuilding;
					upgradeButton.buttonClickedEvent += UpgradeBuilding;
					upgradeButton.buttonClickedEvent -= DowngradeBuilding;
					
					upgradeScript.queueBtn.buttonClickedEvent -= UpgradeBuilding;
					upgradeScript.queueBtn.buttonClickedEvent += UpgradeBuilding;
					upgradeScript.queueBtn.buttonClickedEvent -= DowngradeBuilding;
					upgradeButton.gameObject.SetActive(true);
				} else
				{
					// At the maximum the button stays visible but disabled, and no upgrade handler
					// is attached.
					upgradeScript.upgradeHeaderLabel.text = Language.Get("%%DESCR_MAX_LEVEL_REACHED");
					upgradeButton.gameObject.GetComponent<UIButton>().isEnabled = false;
					upgradeButton.buttonClickedEvent -= DowngradeBuilding;
					upgradeButton.gameObject.SetActive(true);
				}
				
				LogWarning ("Calculating upgrade: time to build is " + upgradeCost.time_to_ready);
				
			} else
			{
				// In downgrade mode both buttons are rewired to DowngradeBuilding.
				upgradeButton.buttonLabel.text = Language.Get("%%BTN_DOWNGRADE");
				// downgrades to level - 2
				upgradeScript.upgradeHeaderLabel.text = string.Format(Language.Get("%%NAME_DOWNGRADE_COST"), (upgradeCost.cost_level - 2));
				
				upgradeButton.buttonClickedEvent -= DowngradeBuilding;
				upgradeButton.buttonClickedEvent += DowngradeBuilding;
				upgradeButton.buttonClickedEvent -= UpgradeBuilding;
				
				upgradeScript.queueBtn.buttonClickedEvent -= DowngradeBuilding;
				upgradeScript.queueBtn.buttonClickedEvent += DowngradeBuilding;
				upgradeScript.queueBtn.buttonClickedEvent -= UpgradeBuilding;
				
				upgradeButton.gameObject.SetActive(CanDowngrade());
				
				// need to get the cost for an unexisting level ...
				ConstructionCosts.BuildingCost tempCost = townGameServer.GetBuildingCosts(buildingType, (ushort)(upgradeCostLevel - 1));
				ConstructionCosts.BuildingCost tempCost2 = townGameServer.GetBuildingCosts(buildingType, (ushort)(upgradeCostLevel - 2));
				
				LogWarning("Calculating downgrade: time to build is " + tempCost2.time_to_ready +  ", downgrade is " + (tempCost2.time_to_ready / 10));
				
				// Each value is a tenth, truncated by the ushort cast: 600 seconds become 60 and
				// 255 gold becomes 25. Food is copied unchanged.
				upgradeCost.time_to_ready	= (ushort)((float)tempCost2.time_to_ready / 10f);
				upgradeCost.cost_food		= tempCost.cost_food;
				upgradeCost.cost_gold		= (ushort)(tempCost.cost_gold / 10f);
				upgradeCost.cost_iron		= (ushort)((float)tempCost.cost_iron / 10f);
				upgradeCost.cost_lumber		= (ushort)((float)tempCost.cost_lumber / 10f);
				upgradeCost.cost_stone		= (ushort)((float)tempCost.cost_stone / 10f);
				
				upgradeButton.gameObject.GetComponent<UIButton>().isEnabled = waitForQueueChange ? false : true;
			}
			
			// DEMOLISH OR UPGRADE
			
			// set upgrade arrow direction
			if (isUpgrading)
			{
				// The quaternion differs only in its z component between the two modes, flipping
				// the toggle arrow.
				toggleButtonIcon.transform.localRotation = new Quaternion(0,0,180,0);
			} else
			{
				toggleButtonIcon.transform.localRotation = new Quaternion(0,0,0,0);
			}
			
			// The shown build time is reduced by 2 percent per level of the building at block 2.
			// At level 5 the factor is (100 - 10) / 100 = 0.9, so 600 seconds show as 540.
			BuildingDetails cottageDetails = townGameServer.GetBuildingDetails(2);
			uint time = upgradeCost.time_to_ready;
			if (cottageDetails != null)
			{
				float r_time = (float)upgradeCost.time_to_ready;
				float mod =( 100.0f - (cottageDetails.buildingLevel*2))/100.0f;
				r_time *= mod;
				time = Convert.ToUInt32(r_time);
			}
			
			
			upgradeScript.InitUpgradeDialog(upgradeCost, isUpgrading, time);
			
			// Also colours cost labels, sets requirementsLabel and enables or disables both
			// buttons, so it runs before the branch below, which may disable them again.
			bool ok = CheckIfOkToUpgrade (upgradeScript, isUpgrading);
			
			Log("BaseBuildingDialog - Time at ready is " + timeAtReady);
			
			// INSTANT
			if (timeAtReady > 0 && (temp.buildingStatus == Constants.ConstructionStatus.BUILDING || temp.buildingStatus == Constants.ConstructionStatus.DOWNGRADING))
			{
				Log ("BaseBuildingDialog - I am building");
				// show grid if its not
				if (buildingType == Constants.Buildings.TAVERN)
				{
					// A tavern being downgraded from level 1 hides its hero grid. Any other state
					// shows it.
					if (temp.buildingLevel == 1 && temp.buildingStatus == Constants.ConstructionStatus.DOWNGRADING)
					{
						if (actionGrid != null)
			      		{
			    			actionGrid.SetActive(false);
			      		}
					} else if (actionGrid != null)
					{
						actionGrid.SetActive(true);
					}
				}
				
				
				BuildingDetails instantDetails = townGameServer.GetBuildingDetails(blockId);
				CreateInstantElement(instantDetails.buildingStatus == Constants.ConstructionStatus.DOWNGRADING);
				
				// The queue button is offered only while the queue holds fewer than five items,
				// and only when there is something to queue: downgrade mode, or upgrade mode below
				// the maximum.
				if (townGameServer.Queue().BuildingQueue().Count < 5 && (!atMaxLevel || !isUpgrading))
				{
					SetQueueButton (upgradeButton, upgradeScript, isUpgrading, ok);
				} else 
				{
					upgradeScript.queueCostIcon.gameObject.SetActive(false);
					upgradeScript.queueCostlabel.text = string.Empty;
					upgradeButton.gameObject.SetActive(true);
					upgradeScript.queueBtn.gameObject.SetActive(false);
					
					// With room left in the queue, the user may still switch between upgrade and
					// downgrade.
					if (townGameServer.Queue().BuildingQueue().Count < 5)
					{
						upgradeScript.toggleButton.GetComponent<UIButton>().isEnabled = waitForQueueChange ? false : true;
					} else
					{
						upgradeScript.toggleButton.GetComponent<UIButton>().isEnabled = false;
					}
					upgradeButton.GetComponent<UIButton>().isEnabled = false;
				}
			} else if (townGameServer.Queue().BuildingQueue().Count > 0)
			{
				Log ("BaseBuildingDialog - Someone is building");
				
				ConstructQueue.BuildingQueueItem item = (ConstructQueue.BuildingQueueItem)townGameServer.Queue().BuildingQueue()[0];
				
				CreateInstantOtherElement(item.status == Constants.ConstructionStatus.DOWNGRADING);
				
				if (townGameServer.Queue().BuildingQueue().Count < 5 && (!atMaxLevel || !isUpgrading))
				{
					SetQueueButton (upgradeButton, upgradeScript, isUpgrading, ok);
				} else
				{
					upgradeButton.gameObject.SetActive(true);
					upgradeScript.queueBtn.gameObject.SetActive(false);
					upgradeScript.queueCostIcon.gameObject.SetActive(false);
					upgradeScript.queueCostlabel.text = string.Empty;
					if (townGameServer.Queue().BuildingQueue().Count < 5)
					{
						upgradeScript.toggleButton.GetComponent<UIButton>().isEnabled = waitForQueueChange ? false : true;
					} else
					{
						upgradeScript.toggleButton.GetComponent<UIButton>().isEnabled = false;
					}
					
					upgradeButton.GetComponent<UIButton>().isEnabled = false;
				}
			// NOTHING
			} else
			{
				upgradeButton.gameObject.SetActive(true);
				upgradeScript.queueBtn.gameObject.SetActive(false);
				upgradeScript.queueCostIcon.gameObject.SetActive(false);
				upgradeScript.queueCostlabel.text = string.Empty;
				
				if (instantElement != null)
				{
					instantElement.gameObject.SetActive(false);
				}
			}
			
			// Only upgrade mode shows the maximum-level state. Downgrading stays possible at the
			// top level.
			upgradeScript.AtMaxLevel(atMaxLevel && isUpgrading);
			
			
			
			// Any reason left by CheckIfOkToUpgrade is shown in the error colour.
			if (requirementsLabel.text != string.Empty)
			{
				requirementsLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
			}
		}
	}
	
	/// <summary>
	/// Returns whether the shown action can be performed now. It colours lacking resources, writes
	/// the reason to requirementsLabel and enables or disables both buttons. Later checks overwrite
	/// earlier messages: a missing builders house replaces a resource message, and a food shortfall
	/// replaces both.
	/// </summary>
	private bool CheckIfOkToUpgrade(UpgradeDialogScript upgradeScript, bool isUpgrading)
	{
		bool ok = true;
		// NOT ENOUGH RESOURCES
		
		if (isUpgrading)
		{
		
			// Lumber, stone and iron are compared against the town's current stock.
			if(upgradeCost.cost_lumber > townGameServer.townData.lumber)
			{
	    		upgradeScript.costWoodLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
	    		ok = false;
	  		} else
	  		{
	  			upgradeScript.costWoodLabel.GetComponent<UIFontStyle>().DisableSetColor();
	  		}
	  
	  		if(upgradeCost.cost_stone > townGameServer.townData.stone)
	  		{
	  		  	upgradeScript.costStoneLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
	  		  	ok = false;
	  		}  else
	  		{
	  			upgradeScript.costStoneLabel.GetComponent<UIFontStyle>().DisableSetColor();
	  		}
	  
	  		if(upgradeCost.cost_iron > townGameServer.townData.iron)
	  		{
	    		upgradeScript.costIronLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
	    		ok = false;
	  		} else
	  		{
	  			upgradeScript.costIronLabel.GetComponent<UIFontStyle>().DisableSetColor();
	  		}
  		} else
  		{
  			// Downgrades take no resource check here, so all four cost labels lose the error
  			// colour.
  			upgradeScript.costIronLabel.GetComponent<UIFontStyle>().DisableSetColor();
	  		upgradeScript.costStoneLabel.GetComponent<UIFontStyle>().DisableSetColor();
	  		upgradeScript.costWoodLabel.GetComponent<UIFontStyle>().DisableSetColor();
	  		upgradeScript.costFoodLabel.GetComponent<UIFontStyle>().DisableSetColor();
  		}
  		
	  	if (!ok && !atMaxLevel)
	  	{
	  		// If any cost exceeds the storage maximum, waiting cannot help, so the capacity
	  		// message is shown instead of a time estimate.
	  		if (townGameServer.townData.iron_max < upgradeCost.cost_iron || townGameServer.townData.lumber_max < upgradeCost.cost_lumber || townGameServer.townData.stone_max < upgradeCost.cost_stone)
	  		{
	  			requirementsLabel.text = Language.Get("%%DESCR_NOT_ENOUGH_WAREHOUSE_CAP");
	  		} else
	  		{
		  		requirementsLabel.text	= string.Format(Language.Get("%%TIME_WHEN_ENOUGH_RESOURCE"), CommonUtils.TimeNeededUntillEnoughResource(upgradeCost, townGameServer.townData));
	  		}
	  	}
	  	
	  	// Applies in both modes whenever the building is not at its maximum.
	  	if (!townGameServer.HasBuildersHouse() && !atMaxLevel)
	  	{
	  		ok = false;
	    	requirementsLabel.text = Language.Get("%%ERR_NO_BUILDERS_HOUSE");
	  	}
	  	
	  	
	  	// Food is checked against the town's food delta, not its stock, and only for a nonzero
	  	// upgrade cost. The long cast keeps the comparison valid when the delta is negative.
	  	if ((long)upgradeCost.cost_food > townGameServer.townData.food_delta && upgradeCost.cost_food > 0 && !atMaxLevel && isUpgrading)
	  	{
	    	upgradeScript.costFoodLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
	    	
	    	ok = false;
	    	requirementsLabel.text = Language.Get("%%ERR_NO_FOOD");
	  	} else 
	  	{
	  		upgradeScript.costFoodLabel.GetComponent<UIFontStyle>().DisableSetColor();
	  	}
	  
	  	// NOT ENOUGH RESOURCES END ->
	  
	  	if (townGameServer.Queue().BuildingQueue().Count >= 5)
		{
	    	ok = false;
	    }
	  	
	  	if (!ok)
	  	{
	  		LogWarning ("NOT OK TO UPGRADE");
	  		// If the queue button is hidden, the plain button is shown so the disabled state stays
	  		// visible.
	  		if (!upgradeScript.queueBtn.gameObject.activeSelf)
  			{
				upgradeButton.gameObject.SetActive(true);	
  			}
  			
	  		upgradeScript.queueBtn.GetComponent<UIButton>().isEnabled = false;
	  		upgradeButton.GetComponent<UIButton>().isEnabled = false;
	  	} else if (!atMaxLevel)
	  	{
	  		LogWarning ("OK TO UPGRADE");
	  		// Both buttons stay disabled until waitForQueueChange is cleared by the queue event.
	  		upgradeScript.queueBtn.GetComponent<UIButton>().isEnabled = waitForQueueChange ? false : true;
	  		upgradeButton.GetComponent<UIButton>().isEnabled = waitForQueueChange ? false : true;
	  	}
	  	return ok;
	}
	
	/// <summary>
	/// Swaps the plain button for the queue button and decides whether queuing is allowed. A
	/// conflicting entry for this block, such as a queued downgrade or finished build when
	/// upgrading, blocks it, and so does lacking moonstones.
	/// </summary>
	private void SetQueueButton(ButtonInitScript upgradeButton, UpgradeDialogScript upgradeScript, bool isUpgrade, bool canUpgrade)
	{
		// if TRUE eg. the only thing needed is moon stones
		bool okToHave = true;
	
		bool toDowngrade = false;
		
		upgradeScript.queueBtn.gameObject.SetActive(true);
		upgradeButton.gameObject.SetActive(false);
		
		if (isUpgrade)
		{
			for (int i = 0; i < townGameServer.Queue().BuildingQueue().Count; i++)
			{
				ConstructQueue.BuildingQueueItem item = (ConstructQueue.BuildingQueueItem)townGameServer.Queue().BuildingQueue()[i];
					if (item.blockIdNumber == blockId)
					{
						if (item.status == Constants.ConstructionQueItemStatus.DOWNGRADING || item.status == Constants.ConstructionQueItemStatus.FINISHED_BUILD)
						{
							okToHave = false;
						}
					}
			}
		} else
		{
			for (int i = 0; i < townGameServer.Queue().BuildingQueue().Count; i++)
			{
				ConstructQueue.BuildingQueueItem item = (ConstructQueue.BuildingQueueItem)townGameServer.Queue().BuildingQueue()[i];
					if (item.blockIdNumber == blockId)
					{
						if (item.status == Constants.ConstructionQueItemStatus.UPGRADING || item.status == Constants.ConstructionQueItemStatus.FINISHED_DOWNGRADE)
						{
							okToHave = false; 
						} else if (upgradeCostLevel <= Constants.BuildingLevel.MIN) // if building at lvl 1
						{
							toDowngrade = true;
							okToHave = false;
						}
					}
			}
		}	
		
		if (okToHave)
		{
			upgradeScript.queueBtn.GetComponent<UIButton>().isEnabled = waitForQueueChange ? false : true;
			
			
			upgradeScript.queueCostIcon.gameObject.SetActive(true);
			// The moonstone price for queuing is compared with the player's virtualMoney. If it
			// cannot be paid, the button is disabled and the price turns red.
			int moonStoneCost = townGameServer.MoonStoneCostToQueue();
			upgradeScript.queueCostlabel.text = moonStoneCost.ToString();
			
			if (moonStoneCost > gameEngine.PlayerDetails().virtualMoney)
			{
				upgradeScript.queueCostlabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
				upgradeScript.queueBtn.GetComponent<UIButton>().isEnabled = false;
			}
			
		} else
		{
			// theres building in queue or you cant keep moonstones
			upgradeScript.queueBtn.GetComponent<UIButton>().isEnabled = false;
			
			upgradeScript.queuErrorlabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
			if (isUpgrade)
			{
				upgradeScript.queuErrorlabel.text = Language.Get("%%DESCR_QUEUE_ERROR_UPGRADE"); //"Add building to queue has moonstone cost\nBuilding is already in queue";
			} else if (!toDowngrade)
			{
				upgradeScript.queuErrorlabel.text = Language.Get("%%DESCR_QUEUE_ERROR_DOWNGRADE"); //"Add building to queue has moonstone cost\nBuilding is already in queue";
			}
		}
		
		// Even a free queue slot is refused when the upgrade or downgrade itself fails the
		// resource checks.
		if (!canUpgrade)
		{
			upgradeScript.queueBtn.GetComponent<UIButton>().isEnabled = false;
		}
	}
	
	/// <summary>
	/// Shows the instant-finish element for this building's own construction. Ruins never get it.
	/// It starts the per-second countdown and routes the instant button to FinishBuilding with this
	/// block's id.
	/// </summary>
	private void CreateInstantElement(bool isDowngrading)
	{
		if (buildingType == Constants.Buildings.RUINS)
		{
			instantElement.gameObject.SetActive(false);
		} else
		{
			instantElement.gameObject.SetActive(true);
			
			
			// For a level 3 building, the header names level 2 when downgrading and level 4 when
			// upgrading. Level 0 shows the constructing text.
			if (buildingLevel > 0)
			{
				if (isDowngrading)
				{
					instantElement.headerLabel.text = string.Format(Language.Get("%%NAME_DOWNGRADING"), (buildingLevel - 1));
				} else 
				{
					instantElement.headerLabel.text = string.Format(Language.Get("%%NAME_UPGRADING"), (buildingLevel + 1));
				}
			} else
			{
				instantElement.headerLabel.text = Language.Get("%%NAME_CONSTRUCTING");
			}
			
			// Initial price from the inherited instantCost. The SetRemainingTime call below
			// immediately replaces it with the price from the remaining time.
			instantElement.instantAmountLabel.text = "" + this.instantCost;
			
			if (this.instantCost > gameEngine.PlayerDetails().virtualMoney)
			{
				instantElement.instantAmountLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
				instantElement.instantButton.GetComponent<UIButton>().isEnabled = false; 
			} else
			{
				instantElement.instantAmountLabel.GetComponent<UIFontStyle>().DisableSetColor();
				instantElement.instantButton.GetComponent<UIButton>().isEnabled = true;
			}
			
			SetRemainingTime();
			
			// Removing the handler first keeps a single subscription however often the element is
			// rebuilt.
			gameEngine.gameTime.OneSecChanged -= SetRemainingTime;
			gameEngine.gameTime.OneSecChanged += SetRemainingTime;
			
			instantElement.instantButton.buttonId = blockId;
			instantElement.instantButton.buttonClickedEvent -= FinishBuilding;
			instantElement.instantButton.buttonClickedEvent += FinishBuilding;
			
			instantElement.instantButton.buttonLabel.text = (Language.Get("%%BTN_INSTANT"));
			
			// Subscribes the parameterless FinalizeDialog to town data changes only once.
			// OnDestroy removes it through the stored delegate.
			if (townDataChangedEvent == null)
			{
				townDataChangedEvent = FinalizeDialog;
				townGameServer.TownDataChanged += townDataChangedEvent;
			}
		}
	}
	
	/// <summary>
	/// Shows the instant-finish element for the building at the head of the queue, which may belong
	/// to another block. Its finish time goes into timeAtReadyOther, and the button carries that
	/// block's id.
	/// </summary>
	private void CreateInstantOtherElement(bool isDowngrading)
	{
		instantElement.gameObject.SetActive(true);
		ArrayList items = townGameServer.Queue().BuildingQueue();
		
		if (items.Count > 0)
		{
			ConstructQueue.BuildingQueueItem listItem = (ConstructQueue.BuildingQueueItem)items[0];
			BuildingDetails instantDetails = townGameServer.GetBuildingDetails((ushort)listItem.blockIdNumber);
			
			if (instantDetails.buildingType == Constants.Buildings.RUINS)
			{
				instantElement.gameObject.SetActive(false);
			} else
			{
				string name = definitions.BuildingName(instantDetails.buildingType);
					
				if (instantDetails.buildingType == Constants.Buildings.FORTIFICATION)
				{
					// Fortifications are named by level rather than by the generic building name.
					name = LanguageWrapper.GetWallname(instantDetails.buildingLevel);
				}
					
				if (isDowngrading)
				{
					instantElement.headerLabel.text = string.Format(Language.Get("%%BUILDERS_AT_WORK_SHORT_DOWNGRADE"), name.ToLower());
				} else if (instantDetails.buildingLevel > 0)
				{
					instantElement.headerLabel.text = string.Format(Language.Get("%%BUILDERS_AT_WORK_SHORT"), name.ToLower());
				} else
				{
					instantElement.headerLabel.text = string.Format(Language.Get("%%BUILDERS_AT_WORK_SHORT_CONSTRUCTING"), name.ToLower());
				}
				
				// Here the price comes from CostToFinish on the other building's details. The
				// countdown then recomputes it each second.
				instantElement.instantAmountLabel.text = "" + instantDetails.CostToFinish();
					
				if (instantDetails.CostToFinish() > gameEngine.PlayerDetails().virtualMoney)
				{
					instantElement.instantAmountLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), false);
					instantElement.instantButton.GetComponent<UIButton>().isEnabled = false; 
				} else
				{
					instantElement.instantAmountLabel.GetComponent<UIFontStyle>().DisableSetColor();
					instantElement.instantButton.GetComponent<UIButton>().isEnabled = true;
				}
				
				timeAtReadyOther	= instantDetails.timeAtReadyTicks;
					
				SetRemainingTime();
				
				gameEngine.gameTime.OneSecChanged -= SetRemainingTime;
				gameEngine.gameTime.OneSecChanged += SetRemainingTime;
				
				instantElement.instantButton.buttonId = instantDetails.blockId;
				instantElement.instantButton.buttonClickedEvent -= FinishBuilding;
				instantElement.instantButton.buttonClickedEvent += FinishBuilding;
				
				instantElement.instantButton.buttonLabel.text = (Language.Get("%%BTN_INSTANT"));
				
				if (townDataChangedEvent == null)
				{
					townDataChangedEvent = FinalizeDialog;
					townGameServer.TownDataChanged += townDataChangedEvent;
				}
							
			}
		}
	}
	
	/// <summary>
	/// Instant-finishes this dialog's own block, ignoring the button id, then refreshes the dialog.
	/// </summary>
	private void FinishOwnBuilding(int btn)
	{
		Log("BaseBuildingDialogScriptV2::FinishOwnBuilding - button pressed " + btn);
		buildingCostElement.GetComponent<UpgradeDialogScript>().queuErrorlabel.text = string.Empty;
		townGameServer.InstantBuildingAt(blockId);
		FinalizeDialog();
	}
	
	/// <summary>
	/// btn is the block id stored in the instant button's buttonId, either this block or the head
	/// of the queue.
	/// </summary>
	private void FinishBuilding(int btn)
	{
		Log("BaseBuildingDialogV2::FinishBuilding - Instant finish building at " + btn);
		buildingCostElement.GetComponent<UpgradeDialogScript>().queuErrorlabel.text = string.Empty;
		townGameServer.InstantBuildingAt((ushort)btn);
		FinalizeDialog();
	}
	
	/// <summary>
	/// Sends the upgrade request and locks the buttons until the queue event clears
	/// waitForQueueChange. The request is marked as queued when the queue already holds items.
	/// </summary>
	protected void UpgradeBuilding(int buttonId)
	{
		Log("BaseBuildingDialogScriptV2::UpgradeBuilding");
		waitForQueueChange = true;
		
		// disable buttons
		
		buildingCostElement.GetComponent<UpgradeDialogScript>().queuErrorlabel.text = string.Empty;
		// even if button is disabled lets just turn it off
		if (upgradeButton.gameObject.activeSelf)
		{
			upgradeButton.GetComponent<UIButton>().isEnabled = false;
		}
		
		if (buildingCostElement.GetComponent<UpgradeDialogScript>().queueBtn.gameObject.activeSelf)
		{
			buildingCostElement.GetComponent<UpgradeDialogScript>().queueBtn.GetComponent<UIButton>().isEnabled = false;
		}
		
		buildingCostElement.GetComponent<UpgradeDialogScript>().queuErrorlabel.text = string.Empty;
		if (townGameServer.Queue().BuildingQueue().Count > 0)
		{
			buildingCostElement.GetComponent<UpgradeDialogScript>().queuErrorlabel.GetComponent<UIFontStyle>().DisableSetColor();
		}
		
		// The second argument is true whenever something is already queued, so the request is
		// appended behind it.
		townGameServer.UpgradeBuildingAt(blockId, (townGameServer.Queue().BuildingQueue().Count > 0));
		
		// Ensures town data changes trigger a refresh after the request, without adding a second
		// subscription.
		if(townDataChangedEvent == null)
		{
			townDataChangedEvent = FinalizeDialog;
			townGameServer.TownDataChanged += townDataChangedEvent;
		}
	}
	
	/// <summary>
	/// Mirrors UpgradeBuilding for downgrades. It also disables the separate downgrade button and
	/// asks the server to update town resources afterwards.
	/// </summary>
	protected void DowngradeBuilding(int btn)
	{
		LogError ("BaseBuildingDialogScriptV2::DowngradeBuilding");
		
		downgradeButton.GetComponent<UIButton>().isEnabled = false;
		
		buildingCostElement.GetComponent<UpgradeDialogScript>().queuErrorlabel.text = string.Empty;
		waitForQueueChange = true;
		
		// disable buttons
		
		// even if button is disabled lets just turn it off
		if (upgradeButton.gameObject.activeSelf)
		{
			upgradeButton.GetComponent<UIButton>().isEnabled = false;
		}
		
		if (buildingCostElement.GetComponent<UpgradeDialogScript>().queueBtn.gameObject.activeSelf)
		{
			buildingCostElement.GetComponent<UpgradeDialogScript>().queueBtn.GetComponent<UIButton>().isEnabled = false;
		}
		
		buildingCostElement.GetComponent<UpgradeDialogScript>().queuErrorlabel.text = string.Empty;
		if (townGameServer.Queue().BuildingQueue().Count > 0)
		{
			buildingCostElement.GetComponent<UpgradeDialogScript>().queuErrorlabel.GetComponent<UIFontStyle>().DisableSetColor();
		}
		
		townGameServer.DowngradeBuildingAt(blockId, (townGameServer.Queue().BuildingQueue().Count > 0));
		
		townGameServer.UpdateTownResources();
	}
	
	/// <summary>
	/// Per-second handler. It formats the remaining time of whichever countdown is active,
	/// preferring another building's, and refreshes the instant price. With no countdown it returns
	/// without touching the labels.
	/// </summary>
	private void SetRemainingTime()
	{
		TimeSpan span;
		
		if (timeAtReadyOther > 0)
		{
			span	= System.TimeSpan.FromSeconds(gameEngine.RemainingTime(timeAtReadyOther));
		} else if (timeAtReady > 0)
		{
			span	= System.TimeSpan.FromSeconds(gameEngine.RemainingTime(timeAtReady));
		} else
		{
			return;
		}
		
		DateTime currentFinish = gameEngine.GameTime().GetCurrentGameTime() + span;
		
		
		// Only the seconds component is tested, and a negative value resets the whole span to
		// zero.
		if (span.Seconds < 0)
		{
			span	= System.TimeSpan.FromSeconds(0);
		}
		
		// Days are folded into hours: 1 day 2 h 3 min 4 s is formatted as 26, 3, 4.
		string stringForm 		= String.Format(LanguageWrapper.GetShortTimeFormatHHMMSS(), span.Hours + span.Days * 24, span.Minutes, span.Seconds);
		
		instantElement.timeRemainingLabel.text = stringForm;
	
		RefreshInstantCost();
	}
	
	/// <summary>
	/// Flips between upgrade and downgrade mode and lays the dialog out again. The arrow, button
	/// wiring, costs and checks all follow isUpgrading.
	/// </summary>
	public void ToggleUpgrade()
	{
		Log("BaseBuildingDialogScriptV2::ToggleUpgrade - Switching to " + !isUpgrading);
		isUpgrading = !isUpgrading;
		FinalizeDialog();
	}
	
	/// <summary>
	/// Stops the zoom camera's rotation and detaches the click handler from every card in the grid,
	/// so the grid cannot open a second detail dialog. OnEnable attaches the handlers again.
	/// </summary>
	private void ShowHeroDetails(int id, string level)
	{
		LogError("BaseBuildingDialogScriptV2 - Show hero details: " + id);
		
		ZoomInBehaviour behaviour = GameObject.FindGameObjectWithTag(GameConstants.ObjectTags.ZoomInCamera).GetComponent<ZoomInBehaviour>();
		
		behaviour.StopRotateAndZoomMore(true);
		
		for (int i = 0, imax = actionGrid.transform.GetChild(0).transform.GetChildCount(); i < imax; i++)
		{
			Transform therea = actionGrid.transform.GetChild(0).transform.GetChild(i);
			HeroCardScript card = therea.GetComponent<HeroCardScript>();
			card.button.buttonClickedActionEvent 		-= ShowHeroDetails;
		}
		
		// The first argument says whether the hero comes from the tavern. The grid itself is
		// handed to the detail dialog.
		townUIManager.LaunchHeroDetailDialog((buildingType == Constants.Buildings.TAVERN), id, level, actionGrid);
		
	}
	
	/// <summary>
	/// Runs each time the dialog is shown. It resumes camera rotation, makes the action grid
	/// visible and reparents it under this dialog, then either re-attaches hero click handlers or
	/// slides barracks card contents back into place.
	/// </summary>
	private void OnEnable()
	{
		LogError ("BaseBuildingBehaviourV2 enabled");
		GameObject.FindGameObjectWithTag(GameConstants.ObjectTags.ZoomInCamera).GetComponent<ZoomInBehaviour>().ContinueRotation();
		// reposition actionGrid
		actionGrid.SetActive(true);
		
		actionGrid.GetComponent<UIPanel>().enabled = true;
        actionGrid.GetComponent<UIPanel>().alpha = 1f;
        actionGrid.GetComponent<UIPanel>().gameObject.SetActive(true);
		
		actionGrid.GetComponent<UIDraggablePanel>().enabled = true;
		actionGrid.GetComponent<UIDraggablePanel>().gameObject.SetActive(true);
		
		// The grid may have been handed to the hero detail dialog, so it is taken back here.
		actionGrid.transform.parent = transform;
		
		if (!CommonUtils.IsClassBarracks(buildingType))
		{
			for (int i = 0, imax = actionGrid.transform.GetChild(0).transform.GetChildCount(); i < imax; i++)
			{
				Transform therea = actionGrid.transform.GetChild(0).transform.GetChild(i);
				HeroCardScript card = therea.GetComponent<HeroCardScript>();
				
				if (card != null)
				{
					card.button.buttonClickedActionEvent 		-= ShowHeroDetails;
					card.button.buttonClickedActionEvent 		+= ShowHeroDetails;
				}
			}
		} else
		{
			for (int i = 0, imax = actionGrid.transform.GetChild(0).transform.GetChildCount(); i < imax; i++)
			{
				Transform therea = actionGrid.transform.GetChild(0).transform.GetChild(i);
				HeroCardScript card = therea.GetComponent<HeroCardScript>();
				GameObject ourLittle = null;
				
				if (card != null)
				{
					ourLittle = card.containerItem;
				} else
				{
					UnitCardScript uCard = therea.GetComponent<UnitCardScript>();
					if (uCard != null)
					{
						ourLittle = uCard.containerItem;
					}
				}
				if (ourLittle != null)
				{
					// Barracks card contents are tweened to their local origin over half a second.
					iTween.MoveTo(ourLittle, iTween.Hash("position", Vector3.zero, "time", 0.5f, "islocal", true));
				}
			}
		}
	}
	
	/// <summary>
	/// Lets other scripts add their own item to heroGridItem. The new instance is returned to the
	/// caller.
	/// </summary>
	public GameObject AddCustomHeroElement(GameObject customElement)
	{
		return NGUITools.AddChild(heroGridItem.gameObject, customElement);
	}
	
	/// <summary>
	/// Lets other scripts add their own item to customElementGrid. The new instance is returned to
	/// the caller.
	/// </summary>
	public GameObject AddCustomGridItem(GameObject customElement)
	{
		return NGUITools.AddChild(customElementGrid.gameObject, customElement);
	}
	
	private bool IsCoalitionHouse()
	{
		return (buildingType == Constants.Buildings.THE_COALITION);
	}
	
	private bool IsMarketplace()
	{
		return (buildingType == Constants.Buildings.MARKETPLACE);
	}
	
	/// <summary>
	/// Maps a barracks building id to its localized plural class name, using "Heroes" as the
	/// fallback text. The generic barracks and any other id give an empty string.
	/// </summary>
	private string GetClassBarrackUnitName(ushort type)
	{
		string unitName = string.Empty;
		
		switch ((GameEngineLib.EnumBuildingIds)type)
		{
		case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_HEALER:
			unitName = Language.Get("%%CLASS_HEALER_MULTIPLE", "Heroes");
			break;
		
		case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_HORSEMAN:
			unitName = Language.Get("%%CLASS_HORSEMAN_MULTIPLE", "Heroes");
			break;
		
		case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_ROGUE:
			unitName = Language.Get("%%CLASS_ROGUE_MULTIPLE", "Heroes");
			break;
		
		case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_SPEARMAN:
			unitName = Language.Get("%%CLASS_SPEARMAN_MULTIPLE", "Heroes");
			break;
		
		case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_SWORDMAN:
			unitName = Language.Get("%%CLASS_SWORDMAN_MULTIPLE", "Heroes");
			break;
		
		case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_AXEMAN:
			unitName = Language.Get("%%CLASS_AXEMAN_MULTIPLE", "Heroes");
			break;
		
		case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_BARRACKS_ARCHER:
			unitName = Language.Get("%%CLASS_ARCHER_MULTIPLE", "Heroes");
			break;
			
		case GameEngineLib.EnumBuildingIds.g_TOWN_BUILDING_BARRACKS:
			unitName = string.Empty;
			break;
		default:
			break;
		}
		return unitName;
	}
	
	/// <summary>
	/// Moves the action grid below the dialog and hides the main dialog and its close collider. A
	/// second call does nothing until ResetActionGridPosition runs.
	/// </summary>
	public void SetActionGridToBottom()
	{
		LogError ("BaseBuildingDialogScriptV2::SetActionGridToBottom");
		if (!actionGridOnBottom)
		{
			actionGrid.gameObject.SetActive(true);
			actionGridOnBottom = true;
			// Only y changes: the grid is placed 50 units below the marker's local y.
			actionGrid.transform.localPosition = new Vector3(actionGrid.transform.localPosition.x, actinGridBottomPosition.transform.localPosition.y - 50, actionGrid.transform.localPosition.z);
			// deactivate main dialog
			mainDialog.SetActive(false);
			mainDialogCloseCollider.SetActive(false);
		} else
		{
			LogError ("BaseBuildingDialogScriptV2::SetActionGridToBottom - already in bottom");
		}
	}
	
	/// <summary>
	/// Hides the grid, the dialog and its close collider without changing actionGridOnBottom.
	/// </summary>
	public void HideMainDialogElements()
	{
		actionGrid.gameObject.SetActive(false);
		mainDialog.SetActive(false);
		mainDialogCloseCollider.SetActive(false);
	}
	
	/// <summary>
	/// Re-sorts the hero or unit cards and scrolls the draggable panel back to its start.
	/// </summary>
	public void RepositionActionGrid()
	{
		LogError ("BaseBuildingDialogScriptV2::RepositionActionGrid");
		actionGrid.transform.GetChild(0).GetComponent<UIGrid>().Reposition();
		actionGrid.GetComponent<UIDraggablePanel>().ResetPosition();
	}
	
	/// <summary>
	/// Undoes SetActionGridToBottom: it restores the grid's original y, shows the main dialog and
	/// its collider, and removes the player and coalition cards. It does nothing unless the grid is
	/// at the bottom.
	/// </summary>
	public void ResetActionGridPosition()
	{
		LogError ("BaseBuildingDialogScriptV2::ResetActionGridPosition");
		if (actionGridOnBottom)
		{
			actionGridOnBottom = false;
			actionGrid.transform.localPosition = new Vector3(actionGrid.transform.localPosition.x, actionGridOriginalPosition.transform.localPosition.y, actionGrid.transform.localPosition.z);
			mainDialog.SetActive(true);
			mainDialogCloseCollider.SetActive(true);
			
			gameEngine.uiManager.RemovePlayerCard();
			gameEngine.uiManager.RemoveCoalitionCard();
		}
	}
}
