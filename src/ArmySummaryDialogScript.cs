/*
 * Builds the troop summary table: a header row, a totals row, then one row for each hero class
 * index from 1 to 7, each showing active, injured and training soldiers, hero and wounded-hero
 * counts, and attack and defense strength. It also fills a wall bonus panel and a hint about how
 * fast injured soldiers heal. The table is rebuilt on Start and again whenever the hero engine
 * raises heroDataUpdated. Awake must run first, because it fetches the hero engine that the
 * rebuild reads. Clicking a class row's button zooms the town view onto a barracks for that class.
 */
using UnityEngine;
using System.Collections;

public class ArmySummaryDialogScript : SubDialog
{
	public GameObject topHeaderElement;
	public GameObject unitHeaderPrefab;
	public GameObject unitSummaryListItemPrefab;
	public GameObject unitListItemPrefab;
	public GameObject heroHeaderPrefab;
	public GameObject heroListItemPrefab;
	public GameObject bonusElement;
	public UITable summaryTable;
	public string backTitleString = string.Empty;
	/// <summary>
	/// Fetched in Awake and used by every rebuild. It is also the source the handler is subscribed
	/// to, so OnDestroy can unsubscribe from it.
	/// </summary>
	private HeroEngine heroEngine = null;

	// Use this for initialization
	void Awake ()
	{
		GuiCoreInit();
		GuiTownViewInit();
		heroEngine = GameEngine.Instance().GetComponent<HeroEngine>();
		// Any hero data change rebuilds the whole table rather than patching single rows.
		heroEngine.heroDataUpdated += HandleHeroEngineheroDataUpdated;
	}

	void HandleHeroEngineheroDataUpdated (HeroDetails details)
	{
		SetupSummaryList();
	}

	void OnDestroy ()
	{
		if (heroEngine != null) {
			heroEngine.heroDataUpdated -= HandleHeroEngineheroDataUpdated;
		}
	}
	
	void Start ()
	{
		SetupSummaryList();
		SetupBonusElement();
	}

	public void SetupBonusElement()
	{
		BonusElementScript bonusElemScript = bonusElement.GetComponent<BonusElementScript>();

		// Building details for id 1 are only used when they cast to WallDetails. A null result or
		// any other type hides the whole bonus panel.
		WallDetails wd = townGameServer.GetBuildingDetails(1) as WallDetails;
		if(wd != null)
		{
			bonusElemScript.wallName.text = LanguageWrapper.GetWallname(wd.buildingLevel);
			bonusElemScript.wallLevel.text = " " + Language.Get("%%NAME_LEVEL") + " " + wd.buildingLevel;
			// The percentage is cast to uint, which drops any fraction. For example, 12.7 shows as
			// "12%".
			bonusElemScript.wallBonus.text = Language.Get("%%PROD_WALL_CURRENT") + ": " + (uint)GameEngine.Instance().buildingProducts.WallAtLevel(wd.buildingLevel) + "%";
		}
		else
		{
			bonusElement.SetActive(false);
		}
	}
	
	public void SetupSummaryList()
	{
		Log("ArmySummaryDialogScrip::SetupSummaryList");

		dialogHeader.text = Language.Get("%%HEADER_TROOPS_SUMMARY");

		int cellCount = 0;

		// Old rows are hidden at once because Destroy only takes effect at the end of the frame.
		for(int i = 0; i < summaryTable.transform.childCount; i++)
		{
			summaryTable.transform.GetChild(i).gameObject.SetActive(false);
			Destroy(summaryTable.transform.GetChild(i).gameObject);
		}
		// Unparenting the rows that are still pending destruction keeps them out of the child
		// list, so Reposition and the rows added below only see the new set.
		summaryTable.transform.DetachChildren();
		summaryTable.Reposition();

		GameObject unitHeaderItem = (GameObject) NGUITools.AddChild(summaryTable.gameObject,unitHeaderPrefab);
		UnitHeaderListItem unitHeaderItemScript = unitHeaderItem.GetComponent<UnitHeaderListItem>();
		// Rows are named from a running counter, giving names such as "000" and "001" in creation
		// order.
		unitHeaderItem.name = "00" + cellCount.ToString();
		cellCount++;

		unitHeaderItemScript.heroCountLabel.text = Language.Get("%%HEADER_COUNT");
		unitHeaderItemScript.heroWoundedLabel.text = Language.Get("%%HEADER_WOUNDED");
		unitHeaderItemScript.battleStrengthLabel.text = Language.Get("%%HEADER_ATTACK");
		unitHeaderItemScript.defenseStrengthLabel.text = Language.Get("%%HEADER_DEFENSE");
		unitHeaderItemScript.activeLabel.text = Language.Get("%%HEADER_UNITS_ACTIVE");
		unitHeaderItemScript.injuredLabel.text = Language.Get("%%HEADER_WOUNDED");
		unitHeaderItemScript.trainingLabel.text = Language.Get("%%HEADER_UNITS_TRAINING");
		unitHeaderItemScript.heroesHeader.text = Language.Get("%%UNIT_HEADER_HEROES");
		unitHeaderItemScript.unitsHeader.text = Language.Get("%%UNIT_HEADER_SOLDIERS");
		unitHeaderItemScript.powersLabel.text = Language.Get("%%HEADER_POWERS");
		unitHeaderItemScript.background.color = UIFontStyle.SpriteHeaderColor;


		// The totals row is created before the class rows, so it sits second, but its labels are
		// only filled after the loop has summed every class.
		GameObject unitSummaryItemGO = (GameObject) NGUITools.AddChild(summaryTable.gameObject,unitSummaryListItemPrefab);
		
		UnitValueListItem unitSummaryValueItemScript = unitSummaryItemGO.GetComponent<UnitValueListItem>();
		unitSummaryValueItemScript.className.text = Language.Get("%%HEADER_SUMMARY");
		unitSummaryItemGO.name = "00" + cellCount.ToString();
		cellCount++;

		uint totalHeroCount = 0;
		uint totalActive = 0;
		uint totalInjured = 0;
		uint totalTraining = 0;
		uint totalPower = 0;
		uint totalHeroWounded = 0;
		uint totalRecoveryCount = 0;

		uint totalDefense = 0;

		// Get idle soldiers of each hero class
		for(int i = 0; i < 9; i++)
		{
			// Only indexes 1 through 7 produce rows, which gives seven class rows. Indexes 0 and 8
			// are skipped.
			if(i > 0 &&  i < 8)
			{
				uint idleSoldierCount = heroEngine.GetCurrentIdleSoldiersByClass(i);
				uint injuredSoldierCount = heroEngine.GetInjuredHeadcountByClass(i);
				// Injured soldiers who are still traveling count as injured for this class,
				// alongside those at home.
				injuredSoldierCount += heroEngine.GetTravelingInjuredSoldiersByClass(i);
				uint travelingCount = heroEngine.GetTravelingSoldiersByClass(i);
				uint trainingCount = townGameServer.GetCurrentRecruitHeadcountByClass(i);
				uint heroCount = 0;
				uint heroWounded = 0;
				GetHeroCountByClassId(i, out heroCount, out heroWounded);
				uint battleStrength = 0;
				uint defenseStrength = 0;
				heroEngine.GetCurrentArmyPowersByClassId(ref battleStrength, ref defenseStrength, i, true, true);

				// Active means idle plus traveling soldiers. Injured and training soldiers are
				// shown separately.
				uint totalActiveSoldiers = idleSoldierCount + travelingCount;
				totalActive += totalActiveSoldiers;
				totalInjured += injuredSoldierCount;
				totalTraining += trainingCount;
				totalHeroCount += heroCount;
				totalHeroWounded += heroWounded;
				// The recovery amount is computed per class and then summed, so the 4-soldier
				// floor applies to each class separately.
				totalRecoveryCount += CalculateRecoveryRate(injuredSoldierCount);

				totalPower += battleStrength;
				totalDefense += defenseStrength;

				GameObject valueListItemGO = NGUITools.AddChild(summaryTable.gameObject,unitListItemPrefab);
				valueListItemGO.name = "00" + cellCount.ToString();
				cellCount++;
				
				UnitValueListItem unitValueListItem = valueListItemGO.GetComponent<UnitValueListItem>();
				unitValueListItem.className.text = defs.HeroClass(i);
				unitValueListItem.activeLabel.text = totalActiveSoldiers.ToString();
				unitValueListItem.injuredLabel.text = injuredSoldierCount.ToString();
				unitValueListItem.heroCountLabel.text = heroCount.ToString();
				unitValueListItem.trainingLabel.text = trainingCount.ToString();
				unitValueListItem.battleStrength.text = battleStrength.ToString();
				unitValueListItem.defenseStrength.text = defenseStrength.ToString();
				unitValueListItem.heroWoundedLabel.text = heroWounded.ToString();
				unitValueListItem.classIcon.spriteName = defs.HeroUnitIconSmallName(i);
				// The row's button carries the class index, which LaunchClassBarracksDialog
				// receives as its classId.
				unitValueListItem.quickLick.buttonId = i;
				unitValueListItem.quickLick.buttonClickedEvent += LaunchClassBarracksDialog;

				// Classes 2, 4 and 6 get the even color, and classes 1, 3, 5 and 7 get the odd
				// color.
				if(i % 2 == 0)
				{
					unitValueListItem.background.color = UIFontStyle.SpriteListItemEvenColor;
				}
				else
				{
					unitValueListItem.background.color = UIFontStyle.SpriteListItemOddColor;
				}
			}
		}

		unitSummaryValueItemScript.activeLabel.text = totalActive.ToString();
		unitSummaryValueItemScript.injuredLabel.text = totalInjured.ToString();
		unitSummaryValueItemScript.heroCountLabel.text = totalHeroCount.ToString();
		unitSummaryValueItemScript.trainingLabel.text = totalTraining.ToString();
		unitSummaryValueItemScript.battleStrength.text = totalPower.ToString();
		unitSummaryValueItemScript.heroWoundedLabel.text = totalHeroWounded.ToString();
		unitSummaryValueItemScript.defenseStrength.text = totalDefense.ToString();

		unitSummaryValueItemScript.background.color = UIFontStyle.SpriteHighlightColor;

		BonusElementScript bonusElemScript = bonusElement.GetComponent<BonusElementScript>();
		Log("ArmySummaryDialogScript::SetupSummaryList - injured soldiers count: " + totalInjured);
		Log("ArmySummaryDialogScript::SetupSummaryList - total recovery count: " + totalRecoveryCount);
		// The healing hint is only shown when at least one soldier in any class is injured.
		if(totalInjured > 0)
		{
			bonusElemScript.injuredHelper.gameObject.SetActive(true);
			// The summed recovery count fills the first placeholder of the localized healing text.
			bonusElemScript.injuredHelper.text = string.Format(Language.Get("%%DESCR_INJURED_HEALING_TIME"), totalRecoveryCount);
		}
		else
		{
			bonusElemScript.injuredHelper.gameObject.SetActive(false);
		}

		summaryTable.Reposition();
	}

	/// <summary>
	/// Counts only player heroes of the given class, along with how many of them are wounded. Both
	/// outputs are reset to zero first, so an empty hero list yields 0 and 0.
	/// </summary>
	private void GetHeroCountByClassId(int classId, out uint heroCount, out uint heroWounded)
	{
		heroCount = 0;
		heroWounded = 0;
		foreach(HeroDetails detail in heroEngine.HeroList())
		{
			if(detail.isPlayerHero && detail.heroData.classId == classId)
			{
				heroCount++;
				if(detail.IsHeroWounded())
				{
					heroWounded++;
				}
			}
		}
	}

	/// <summary>
	/// Returns the injured count itself when it is below 4. Otherwise it takes 4% of the count,
	/// rounds it, and never returns less than 4. For example, 3 gives 3, 50 gives 2.0 raised to 4,
	/// 100 gives 4, and 250 gives 10.
	/// </summary>
	private uint CalculateRecoveryRate(uint injuredSoldiers)
	{
		float count = 0;
		if(injuredSoldiers < 4)
		{
			count = injuredSoldiers;
		}
		else
		{
			count = (float)injuredSoldiers * 0.04f;
			LogError("Recovery count for " + injuredSoldiers + " injured soldiers is " + count);
			if(count < 4f)
			{
				count = 4f;
			}
		}
		uint rate = (uint)Mathf.RoundToInt(count);
		Log("Returning recovery rate: " + rate);
		return rate;
	}

	private void LaunchClassBarracksDialog(int classId)
	{
		Log("LaunchClassBrracksDialog - Class ID: " + classId);
		// Maps the class to its barracks building type and looks up every building of that type in
		// the town.
		int barracksType = townGameServer.GetBarracksTypeByClassId(classId);
		ArrayList barracksBuildings = townGameServer.FindBuildings(barracksType);
		// Only the first barracks found is zoomed into, and only if one exists. The quick zoom
		// call after this block runs in either case.
		if(barracksBuildings.Count > 0)
		{
			townUIManager.RemoveGuiObject();
			BuildingBehavior barracksBehavior = (BuildingBehavior)barracksBuildings[0];
			barracksBehavior.ZoomIn();
		}
		GameEngine.Instance().QuickZoomInComing();
	}
}
