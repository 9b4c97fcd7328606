/*
 * Holds the four title and body label pairs that CampaignInfoDialogScript fills with a campaign's
 * description, rules, win condition and other information.
 */
using UnityEngine;

public class CampaignInfoContentScript : GameBaseObject {
	public UILabel campaignDescriptionTitle;
	public UILabel campaignDescription;
	public UILabel campaignRulesTitle;
	public UILabel campaignRules;
	public UILabel campaignWinTitle;
	public UILabel campaignWin;
	public UILabel campaignOtherTitle;
	public UILabel campaignOther;
	
	// Use this for initialization
	void Awake () {
	}

}
