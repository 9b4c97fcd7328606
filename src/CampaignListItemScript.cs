/*
 * Holds one tab row's button, name label, progress slider and background sprite; the dialog marks
 * the selected tab through the background's alpha.
 */
using UnityEngine;

public class CampaignListItemScript : GameBaseObject {
	public ButtonInitScript button;
	public UILabel campaignNameLabel;
	public UISlider campaignProgressSlider;
	public UISprite background;
}
