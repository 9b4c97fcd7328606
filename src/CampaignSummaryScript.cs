/*
 * Shows the current campaign's total points and one card per campaign town. Start fills the grid
 * and then sets the header text. Each card shows its town's points and three stacked sliders, and
 * has a row of dividers marking claim levels. Clicking a card opens a context menu for that town's
 * owner and map position. The number of slider steps comes from the campaign's valuePerTown and
 * pointCost.
 */
using UnityEngine;

public class CampaignSummaryScript : SubDialog {

	public UIGrid townGrid;
	public UILabel campaignPointsLabel;

	public GameObject townCardPrefab;
	public GameObject dividerPrefab;

	private MessageContextMenuScript contextMenu;

	void Start() {
		GuiCoreInit();
		Init();
		PopulateTownGrid();
		Localize();
	}

	void Localize() {
		dialogHeader.text = Language.Get("%%TITLE_CAMPAIGN_STATUS");
	}

	void PopulateTownGrid() {
		// The grid is cleared first, so filling it again does not duplicate the cards.
		CommonUtils.ClearUIGrid(townGrid);

		campaignPointsLabel.text = string.Format(Language.Get("%%DESCR_CAMPAIGN_TOTAL_POINTS"), gameEngine.Campaings().currentCampaignPoints);

		CampaignData cd = gameEngine.Campaings().CurrentCampaign();
		// Example: valuePerTown 50 and pointCost 10 give 5 levels, so each level is 0.2 of a
		// slider. With no current campaign there is one level and the step is 1.
		float dividerCountAsFloat = 1;
		if (cd != null) {
			dividerCountAsFloat = (float)cd.valuePerTown / (float)cd.pointCost;
		}
		float stepValue = 1f / dividerCountAsFloat;
		string indexLeadingString = "000";
		foreach(CampaignTownData data in gameEngine.Campaings().CampaignTowns()) {
			CampaignTownScript campaignTown = NGUITools.AddChild(townGrid.gameObject, townCardPrefab).GetComponent<CampaignTownScript>();
			campaignTown.townNameLabel.text = data.townInfo.name + " ("+ data.townX + ", "+data.townY+")";
			campaignTown.townOwnerLabel.text = data.townInfo.owner_name;
			campaignTown.pointsClaimed.text = string.Format(Language.Get("%%DESCR_CAMPAIGN_POINTS_CLAIMED"), data.claimedPoints);
			// The points to claim are the claimable level squared, so level 3 shows 9.
			campaignTown.pointsToClaim.text = string.Format(Language.Get("%%DESCR_CAMPAIGN_POINTS_TO_CLAIM"), (data.claimableLevel * data.claimableLevel));
			campaignTown.button.buttonId = data.townIndex;
			campaignTown.button.buttonClickedEvent += ShowTownOnMap;

			if (data.campaignBuildingLevel > 1) {
				// The sliders stack. Example: step 0.2, 2 claimed, 1 claimable and 50 percent
				// progress give done 0.4, available 0.6 and progress 0.7. Towns whose campaign
				// building level is 1 or lower hide the sliders.
				campaignTown.doneSlider.sliderValue = stepValue * data.claimedCount;
				campaignTown.availableSlider.sliderValue = campaignTown.doneSlider.sliderValue + (stepValue * data.claimableLevel);
				campaignTown.progressSlider.sliderValue = campaignTown.availableSlider.sliderValue + (stepValue * (data.progressNextLevel/100f));
				// The name is "000" followed by 255 minus the levels used, so a town with more
				// claimed and claimable levels gets a smaller number.
				campaignTown.name = indexLeadingString + (255 - (data.claimedCount + data.claimableLevel));
			} else {
				campaignTown.sliderElement.SetActive(false);
			}
			LogError("Slider init values [step value: "+stepValue+" claimed: "+data.claimedCount+", available: "+data.claimableLevel+", progress: "+ data.progressNextLevel+"]");
			LogError("Slider values [claimed: "+ campaignTown.doneSlider.sliderValue+", available: "+ campaignTown.availableSlider.sliderValue +", progress: "+ campaignTown.progressSlider.sliderValue +"]");

			// The loop compares an int with a float, so it runs up to the whole part of the level
			// count: 5 levels give 5 dividers and 2.5 give 2. Dividers above the claimed count
			// show (i - claimed) squared; with 2 claimed, divider 4 shows 4. Claimed dividers are
			// blanked and hidden.
			for (int i=1;i<=dividerCountAsFloat;i++) {
				DividerElement divider = NGUITools.AddChild(campaignTown.dividerList.gameObject, dividerPrefab).GetComponent<DividerElement>();
				if (i>data.claimedCount) {
					divider.points.text = string.Empty+ ((i-data.claimedCount)*(i-data.claimedCount));
				} else {
					divider.points.text = string.Empty;
					divider.divider.alpha = 0;
				}
				// The name is int.MaxValue minus i, so the divider names get smaller as i grows.
				divider.name = string.Empty + (int.MaxValue-i);
			}
			campaignTown.dividerList.Reposition();
		}
		townGrid.Reposition();
	}

	/// <summary>
	/// The context menu is created on the first click and then reused; its items are cleared before
	/// the three entries for the clicked town are added.
	/// </summary>
	void ShowTownOnMap(int index) {
		LogError("Show campaign town on map: index "+ index);
		if (contextMenu == null) {
			contextMenu = uiManager.LaunchMessageContext();
		}
		
		contextMenu.ClearItems();
		
		CampaignTownData data = gameEngine.Campaings().CampaignTownByIndex(index);
		contextMenu.AddCustomItem(data.townInfo.ownerPlayerId, new Vector2(data.townX, data.townY), Language.Get("%%CONTEXT_MENU_SHOW_ON_MAP"), MessageContextMenuScript.ItemTypes.ShowOnMap);
		contextMenu.AddCustomItem(data.townInfo.ownerPlayerId, new Vector2(data.townX, data.townY), Language.Get("%%MENUITEM_SEND_RESOURCES"), MessageContextMenuScript.ItemTypes.SendResources, data.townInfo);
		contextMenu.AddCustomItem(data.townInfo.ownerPlayerId, new Vector2(data.townX, data.townY), Language.Get("%%TITLE_MENUITEM_SEND_TROOPS"), MessageContextMenuScript.ItemTypes.SendTroops, data.townInfo);
	}
}
