/*
 * Builds the campaign info dialog from the first campaign the game engine lists. Initialize clears
 * the tab list, fills the description labels and creates two tabs, description and ranking. It
 * then selects the description tab. The click handler highlights the chosen tab, shows the
 * matching pane and, for the ranking tab, restarts the ranking list. Initialize has to run before
 * any tab click, because the tab items and the title label are only set there.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignInfoDialogScript : GameBaseObject {
	
	GameEngine gameEngine;

	public UITable campaignTable;
	public CampaignInfoContentScript campaignDescription;
	public CampaignInfoRank campaignRank;
	
	public GameObject campaignListItemPrefab;
	
	private enum SubFilter { description, ranking };
	private List<CampaignListItemScript> campaignItems = new List<CampaignListItemScript>();
	SubFilter selectedFilter = SubFilter.description;
	/// <summary>
	/// Starts at uint.MaxValue and is only set once Initialize finds a campaign; it then holds that
	/// campaign's id.
	/// </summary>
	private uint currentCampaign = uint.MaxValue;
	UILabel titleLabel;

	public GameObject scrollBarInfo;
	// Use this for initialization
	void Awake () {
		// Initialize also calls Awake when gameEngine is still null, so the engine is looked up
		// whichever of the two runs first.
		if (gameEngine == null) {
			gameEngine = GameEngine.Instance();
		}
	}

	public void Initialize(UILabel ttlLabel) {
		titleLabel = ttlLabel;
		LogError("CampaignInfoDialogScript::Initialize");
		if (gameEngine == null) {
			Awake();
		}
		// Both the item list and the table's children are cleared, so calling Initialize again
		// rebuilds the tabs instead of adding a second pair.
		campaignItems.Clear();
		CommonUtils.ClearUITable(campaignTable);
		LogError("CampaignInfoDialogScript::Initialize, campaign count: " + gameEngine.Campaings().CampaignsList().Count);

		if (gameEngine.Campaings().CampaignsList().Count > 0) {

			// Only the first campaign in the list is shown, even when the engine holds several.
			CampaignData campaignData = (CampaignData)gameEngine.Campaings().CampaignsList()[0];
			


			titleLabel.text = LanguageWrapper.GetCampaignName(campaignData.campaignType); 
			// Each title gets one trailing newline and each body two, which spaces the sections
			// inside the content pane.
			campaignDescription.campaignDescriptionTitle.text = Language.Get("%%TITLE_PLAYER_DESCRIPTION") + "\n";	
			campaignDescription.campaignDescription.text = LanguageWrapper.GetCampaignDescription(campaignData.campaignType) + "\n\n";	
			campaignDescription.campaignRulesTitle.text = Language.Get("%%TITLE_CAMPAIGN_RULES") + "\n";	
			campaignDescription.campaignRules.text = LanguageWrapper.GetCampaignRules(campaignData.campaignType) + "\n\n";						
			campaignDescription.campaignWinTitle.text = Language.Get("%%TITLE_CAMPAIGN_WIN_CONDITION") + "\n";	
			campaignDescription.campaignWin.text = LanguageWrapper.GetCampaignWinCondition(campaignData.campaignType) + "\n\n";		
			campaignDescription.campaignOtherTitle.text = Language.Get("%%TITLE_CAMPAIGN_OTHER_INFO") + "\n";	
			campaignDescription.campaignOther.text = LanguageWrapper.GetCampaignOtherInfo(campaignData.campaignType) + "\n\n";			 

			currentCampaign = campaignData.campaignId;

			// The tab button ids 0 and 1 are the values the click handler tests: 0 shows the
			// description pane and 1 shows the ranking pane.
			GameObject listItemObj = NGUITools.AddChild(campaignTable.gameObject, campaignListItemPrefab);
			CampaignListItemScript campaignItem = listItemObj.GetComponent<CampaignListItemScript>();
			campaignItem.name = "0";
			campaignItem.campaignNameLabel.text = Language.Get("%%TITLE_PLAYER_DESCRIPTION");
			campaignItem.button.buttonId = 0;
			campaignItem.button.buttonClickedEvent += HandleItembuttonbuttonClickedEvent;
			campaignItems.Add(campaignItem);

			listItemObj = NGUITools.AddChild(campaignTable.gameObject, campaignListItemPrefab);
			campaignItem = listItemObj.GetComponent<CampaignListItemScript>();
			campaignItem.name = "1";
			campaignItem.campaignNameLabel.text = Language.Get("%%TITLE_RANKING");
			campaignItem.button.buttonId = 1;
			campaignItem.button.buttonClickedEvent += HandleItembuttonbuttonClickedEvent;
			campaignItems.Add(campaignItem);
				
			campaignTable.Reposition();
			// Selecting tab 0 here highlights the description tab and hides the ranking pane when
			// the dialog opens.
			HandleItembuttonbuttonClickedEvent(0);
		} else {
			// With no campaigns no tabs are created, so the handler call below only sets the
			// visibility of the panes and shows this message.
			campaignDescription.campaignDescription.text = Language.Get("%%DESCR_CAMPAIGN_NO_CAMPCAIGN");
			HandleItembuttonbuttonClickedEvent(0);
		}
	}
	
	/// <summary>
	/// Highlights the tab whose buttonId equals id by making its background opaque and switching
	/// its label style, and dims every other tab. It then shows only the pane for that id.
	/// Selecting the ranking tab calls campaignRank.Initialize again each time, which clears the
	/// rows and requests fresh rank data.
	/// </summary>
	void HandleItembuttonbuttonClickedEvent (int id)
	{
		for (int i=0;i<campaignItems.Count;i++) {
			if (campaignItems[i].button.buttonId == id) {
				campaignItems[i].background.alpha = 1;		
				campaignItems[i].campaignNameLabel.GetComponent<UIFontStyle>().selectLabel = UIFontStyle.LabelDetails.ParagItalicLightTight;
				campaignItems[i].campaignNameLabel.GetComponent<UIFontStyle>().changeColorNow = true;
			} else {
				campaignItems[i].background.alpha = 0;
				campaignItems[i].campaignNameLabel.GetComponent<UIFontStyle>().selectLabel = UIFontStyle.LabelDetails.ParagItalicDarkTight;
				campaignItems[i].campaignNameLabel.GetComponent<UIFontStyle>().changeColorNow = true;
			}
		}

		// The scroll bar belongs to the description pane, so it is shown only for id 0.
		scrollBarInfo.SetActive((id==0)?true : false);
		campaignDescription.gameObject.SetActive((id==0)?true : false);		
		campaignRank.gameObject.SetActive((id==1)?true : false);		

		if (id == 1) {
			campaignRank.Initialize();
		} 
	}	
}
