/*
 * Holds one campaign town card's labels, click button, three stacked sliders and divider grid,
 * which CampaignSummaryScript fills for each town.
 */
using UnityEngine;

public class CampaignTownScript	: MonoBehaviour {

	public UILabel townNameLabel;
	public UILabel townOwnerLabel;
	public UILabel townCoordinates;
	public ButtonInitScript button;
	public UILabel pointsClaimed;
	public UILabel pointsToClaim;

	public UISlider doneSlider;
	public UISlider availableSlider;
	public UISlider progressSlider;

	public GameObject sliderElement;
	public UIGrid dividerList;

}
