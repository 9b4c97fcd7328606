/*
 * Fills the upgrade dialog. InitUpgradeDialog writes the four resource costs and a formatted build
 * or destruction time. It also picks the maintenance and time titles according to whether this is
 * an upgrade. AtMaxLevel(true) blanks those values and hides the cost icons and titles.
 * AtMaxLevel(false) only shows them again, so the values come back only through another
 * InitUpgradeDialog call.
 */
using UnityEngine;
using System;

public class UpgradeDialogScript : BaseDialogElement
{
	public UILabel upgradeHeaderLabel;
	public UILabel upgradeDescriptionLabel;
	public UILabel costIronLabel;
	public UILabel costWoodLabel;
	public UILabel costStoneLabel;
	public UILabel costFoodLabel;
	public UILabel timeToReadyLabel;
	public UISlicedSprite costIronIcon;
	public UISlicedSprite costWoodIcon;
	public UISlicedSprite costStoneIcon;
	public UISlicedSprite costFoodIcon;
	public UISlicedSprite timeToReadyIcon;

	public UISprite queueCostIcon;
	public UILabel queueCostlabel;
	public UILabel queuErrorlabel;

	public UILabel requirementsLabel;

	public ButtonInitScript okButton;
	public ButtonInitScript toggleButton;
	public ButtonInitScript queueBtn;
	
	public UILabel benefitLabel;
	public UILabel maxLevelLabel;
	public GameObject benefitElement;
	public GameObject upgradeElement;
	public UILabel currentBenDescr;
	public UILabel currentValue;
	public UILabel upgradeBenDescr;
	public UILabel upgradeValue;
	public UILabel maintenanceTitleLabel;
	public UILabel timeTitleLabel;
	
	public void InitUpgradeDialog(ConstructionCosts.BuildingCost upgradeCost, bool upgrading, uint time_to_ready)
	{
		Log("UpgradeDialogScript::InitUpgradeDialog");
		
		costIronLabel.text = upgradeCost.cost_iron+"";
		costWoodLabel.text = upgradeCost.cost_lumber+"";
		costStoneLabel.text = upgradeCost.cost_stone+"";
		costFoodLabel.text = upgradeCost.cost_food+"";
		
		// time_to_ready is unsigned, so the span is never negative.
		TimeSpan buildTiemSpan = TimeSpan.FromSeconds(time_to_ready);
		// Adding the span to tick 0 lets Hour, Minute and Second read the parts of a span shorter
		// than one day.
		DateTime localTime = new DateTime(0);
		localTime = localTime.Add(buildTiemSpan);
		string buildTimeStr = string.Empty;
		// A span of a day or more shows days, hours and minutes with no seconds. Under a day with
		// hours, it shows "h m s", for example 3725 s gives "1h 2m 5s". Otherwise it shows "m s",
		// for example 125 s gives "2m 5s".
		if(buildTiemSpan.Days>0)
		{
			buildTimeStr = string.Format("{0}d {1}h {2}m", buildTiemSpan.Days, buildTiemSpan.Hours, buildTiemSpan.Minutes);
		}
		else if(localTime.Hour>0)
		{
			buildTimeStr = string.Format("{0}h {1}m {2}s", localTime.Hour, localTime.Minute, localTime.Second);
		}
		else
		{
			buildTimeStr = string.Format("{0}m {1}s", localTime.Minute, localTime.Second);
		}
		
		// True picks the maintenance and build-time titles. False picks the released-maintenance
		// and destruction-time titles.
		if(upgrading)
		{
			maintenanceTitleLabel.text = Language.Get("%%TITLE_MAINTENANCE");
			timeTitleLabel.text = Language.Get("%%TITLE_BUILD_TIME");
		}
		else
		{
			maintenanceTitleLabel.text = Language.Get("%%TITLE_MAINTENANCE_RELEASED");
			timeTitleLabel.text = Language.Get("%%TITLE_DESTRUCTION_TIME");
		}
		timeToReadyLabel.text = buildTimeStr;
	}
	
	/// <summary>
	/// Only true clears the texts. False reactivates the icons and titles but keeps whatever texts
	/// were last set.
	/// </summary>
	public void AtMaxLevel(bool atMax)
	{
		if(atMax)
		{
			costIronLabel.text = string.Empty;
			costWoodLabel.text = string.Empty;
			costStoneLabel.text = string.Empty;
			costFoodLabel.text = string.Empty;
			timeToReadyLabel.text = string.Empty;
		}
		
		costIronIcon.gameObject.SetActive(!atMax);
		costWoodIcon.gameObject.SetActive(!atMax);
		costStoneIcon.gameObject.SetActive(!atMax);
		costFoodIcon.gameObject.SetActive(!atMax);
		timeToReadyIcon.gameObject.SetActive(!atMax);
		
		maintenanceTitleLabel.gameObject.SetActive(!atMax);
		timeTitleLabel.gameObject.SetActive(!atMax);
	}	
}
