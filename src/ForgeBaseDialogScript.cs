/*
 * Displays a campaign town's claimable points and the resource cost of the next level, and lets
 * the player claim them. SetDialogDetails stores the given CampaignTownData and rebuilds every
 * label, the three stacked sliders and the grid of divider markers from it and the current
 * campaign. RefreshDetails reruns it with a fresh lookup of the same town whenever the town server
 * reports a resource change. ClaimPoints sends the claim, asks for updated resources and closes.
 * Closing only raises exitPressed, leaving the subscriber to remove the dialog.
 */
using UnityEngine;

public class ForgeBaseDialogScript : Popup 
{
	#region classvariables
	
	public	UILabel		dialogTitle			= null;
	public	UILabel		description			= null;
	public	UILabel		forgeClaimedPoints			= null;
	public	UILabel		costPerLevel		= null;
	public	UILabel		costPerLevelWood	= null;
	public	UILabel		costPerLevelStone	= null;
	public	UILabel		costPerLevelIron	= null;
	public	UISlider	doneSlider			= null;
	public	UISlider	availableSlider		= null;
	public	UISlider	progressSlider		= null;
	public	UILabel		forgeButtonLabel	= null;
	public	UILabel		forgeCountLabel		= null;
	public	UILabel		forgeCostForNext	= null;
	public	UILabel		forgePointsAtNext	= null;
	public	UILabel		costWood			= null;
	public	UILabel		costStone			= null;
	public	UILabel		costIron			= null;
	public 	UIGrid		dividerList			= null;
	public 	GameObject	dividerPrefab		= null;


	
	/// <summary>
	/// Set by SetDialogDetails. RefreshDetails reads its coordinates, so SetDialogDetails must have
	/// been called with a town first.
	/// </summary>
	private	CampaignTownData		currentTown	 = null;
	
	public delegate void ExitPressedEvent();
	/// <summary>
	/// Raised by CloseDialog through BackPressed; with no subscriber, closing has no effect.
	/// </summary>
	public event ExitPressedEvent exitPressed;
	
	#endregion
	#region mono behaviour functions

	private void Awake()
	{
		GuiCoreInit();
		Init();

		// Resource changes alter the remaining-cost figures, so they rerun the details through
		// RefreshDetails.
		townGameServer.TownResourceChanged += RefreshDetails;
	}
	
	private void OnDestroy()
	{
		townGameServer.TownResourceChanged -= RefreshDetails;
	}
	#endregion
	#region public methods

	public void RefreshDetails()
	{
		SetDialogDetails(gameEngine.Campaings().CampaignTownByCoordinates(currentTown.townX, currentTown.townY));
	}

	public void SetDialogDetails(CampaignTownData townData)
	{		
		currentTown	 = townData;

		CampaignData campaign = gameEngine.Campaings().CurrentCampaign();


		// currentTown is assigned before this check, so a null town also clears it.
		if(townData == null || campaign == null)
		{
			CloseDialog();
			return;
		}

		forgeClaimedPoints.text		= string.Format(Language.Get("%%DESCR_CAMPAIGN_POINTS_CLAIMED"), townData.claimedPoints);
		dialogTitle.text			= Language.Get("%%CAMP_FORGE_NAME");
		description.text			= Language.Get("%%CAMP_FORGE_DESCRIPTION");
		forgeButtonLabel.text		= Language.Get("%%BTN_CAMP_CLAIM");
		costPerLevel.text			= Language.Get("%%CAMP_POINTS_PER_LEVEL");
		costPerLevelWood.text 		= campaign.pointCost.ToString();
		costPerLevelStone.text 		= campaign.pointCost.ToString();
		costPerLevelIron.text 		= campaign.pointCost.ToString();

		// The number of level dividers in the bar. For example, valuePerTown 1000 and pointCost
		// 100 give 10.
		float dividerCost = (float)campaign.valuePerTown/(float)campaign.pointCost;
		// For a non-negative claimable level this is the next level: 0 gives 1, 3 gives 4.
		int nextLevel = currentTown.claimableLevel > 0?currentTown.claimableLevel+1:1;

		// Claimed plus claimable levels at or above the truncated divider count leaves nothing to
		// buy. With 7 claimed, 3 claimable and 10 dividers, 10 >= 10, so the maximum text shows
		// and the costs are blank.
		if((currentTown.claimableLevel + townData.claimedCount) >= (int)dividerCost)
		{
			forgeCostForNext.text	= Language.Get("%%CAMP_MAX_POINTS_AVAILABLE");
			costIron.text	= string.Empty;
			costWood.text	= string.Empty;
			costStone.text	= string.Empty;
		}else
		{
			// Each resource needs pointCost times nextLevel, for example 100 × 4 = 400.
			uint nextLevelCost = (uint)campaign.pointCost * (uint)nextLevel;

			// Shows only the shortfall. 250 lumber against 400 shows 150 in the accent colour,
			// while 500 lumber shows 0 in green; stone and iron below follow the same rule.
			if(townGameServer.townData.lumber < nextLevelCost)
			{
				costWood.text		= (nextLevelCost-townGameServer.townData.lumber)+string.Empty;
				costWood.GetComponent<UIFontStyle>().SetColor(UIFontStyle.AccentColor, true);

			}
			else
			{
				costWood.text		= "0";
				costWood.GetComponent<UIFontStyle>().SetColor(UIFontStyle.GreenFontColor(), true);
			}
			
			if(townGameServer.townData.stone < nextLevelCost)
			{
				costStone.text		= (nextLevelCost-townGameServer.townData.stone)+string.Empty;
				costStone.GetComponent<UIFontStyle>().SetColor(UIFontStyle.AccentColor, true);

			}
			else
			{
				costStone.text		= "0";
				costStone.GetComponent<UIFontStyle>().SetColor(UIFontStyle.GreenFontColor(), true);
			}
			
			if(townGameServer.townData.iron < nextLevelCost)
			{
				costIron.text		= (nextLevelCost-townGameServer.townData.iron)+string.Empty;
				costIron.GetComponent<UIFontStyle>().SetColor(UIFontStyle.AccentColor, true);

			}
			else
			{
				costIron.text		= "0";
				costIron.GetComponent<UIFontStyle>().SetColor(UIFontStyle.GreenFontColor(), true);
			}
			forgeCostForNext.text	= Language.Get("%%CAMP_COST_FOR_NEXT_LEVEL")+":";
		}
		forgeCountLabel.text		= (string.Empty+((currentTown.claimableLevel)*(currentTown.claimableLevel)));

		// The claim button is disabled when nothing is claimable or campaignBuildingLevel is not
		// 2. Otherwise its label shows the claimable level squared, so 3 gives 9.
		if(currentTown.claimableLevel == 0 || currentTown.campaignBuildingLevel != 2)
		{
			forgeCountLabel.transform.parent.GetComponent<UIButton>().isEnabled = false;
			forgeCountLabel.text 		= string.Empty;
		}
		else
		{
			forgeCountLabel.transform.parent.GetComponent<UIButton>().isEnabled = true;
			forgeCountLabel.text 		= (string.Empty+((currentTown.claimableLevel)*(currentTown.claimableLevel)));
		}

		

		// Each slider is a fraction of the full bar, with one divider worth 1/dividerCost. With 10
		// dividers, 7 claimed, 2 claimable and progressNextLevel 50, the sliders read 0.7, 0.9 and
		// 0.95.
		float dividerCharge = 1f/dividerCost;
		doneSlider.sliderValue		= dividerCharge*currentTown.claimedCount;
		availableSlider.sliderValue = doneSlider.sliderValue + (dividerCharge*(currentTown.claimableLevel));
		progressSlider.sliderValue	= availableSlider.sliderValue + (dividerCharge*(currentTown.progressNextLevel/100f));

		CommonUtils.ClearUIGrid(dividerList);
		// i is compared with the float cost, so a cost of 10.5 yields 10 dividers. Markers for
		// claimed levels are hidden. The rest show the square of how far they lie beyond the
		// claimed count, so 7 claimed and i = 9 gives 4.
		for(int i = 1; i <= dividerCost; i++)
		{
			GameObject newDivider	= NGUITools.AddChild(dividerList.gameObject, dividerPrefab);

			DividerElement element	= newDivider.GetComponent<DividerElement>();

			if(i > townData.claimedCount)
			{
				element.points.text		= string.Empty + ((i-townData.claimedCount)*(i-townData.claimedCount));
			}
			else
			{
				element.points.text		= string.Empty;
				element.divider.alpha	= 0.0f;
			}
				
			// Names fall as i rises and all have ten digits, so string order matches this reversed
			// numeric order. For example, i = 1 gives 2147483646.
			newDivider.name			= string.Empty+(int.MaxValue-i);
		}

		dividerList.Reposition();
	}

	public void ClaimPoints()
	{
		LogError("ClaimCity pressed");
		// The claim uses the player's current own town coordinates, not those of currentTown.
		gameEngine.Server().CampaignPointsClaim(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
		townGameServer.UpdateTownResources();
		CloseDialog();
	}

	public void CloseDialog()
	{
		BackPressed();
	}

	private void BackPressed()
	{
		if(exitPressed != null)
		{
			exitPressed();
		}

	}
	
	
	#endregion
}
