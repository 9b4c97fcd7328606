/*
 * Card for a single hero, holding its labels, stat sliders, buttons, and a basic and a detailed
 * view. SwitchElements flips which view is visible. It takes an int only to fit a button click
 * handler and ignores it. isSelectedForAttack records the checkbox state through CheckBoxChanged.
 */
using UnityEngine;

public class HeroItemScript : GameBaseObject
{
	public UILabel heroNameLabel;
	public UILabel heroDescriptionLabel;
	public UILabel heroLevelLabel;
	public UILabel classLabel;
	public UILabel timeToDestinationLabel;
	public UILabel arrivalLabel;
	public UILabel timeToDestinationValue;
	public UILabel arrivalValue;
	public UILabel costGoldLabel;
	public UILabel costGold;
	public GameObject costGoldIcon;
	public UILabel upkeepCostLabel;
	public UILabel upkeep;
	public UILabel hp;
	public UILabel hpLabel;


	public UISlider offenceSlider;

	public UISlider defenceSlider;

	public UISlicedSprite heroCardBackground;

	public ButtonInitScript heroRecruitButton;

	public UISlicedSprite heroIcon;
	
	public ButtonInitScript heroCardButton;
	
	public GameObject heroBasicElement;
	public GameObject heroDetailsElement;

	public byte classId = 0;
	public byte heroLevel;
	public HeroDetails heroDetails;

	public bool isSelectedForAttack = false;

	public void SwitchElements(int ignore)
	{
		// Each view is toggled independently, so both views must start in opposite states for only
		// one to be visible at a time.
		heroBasicElement.SetActive(!heroBasicElement.activeSelf);
		heroDetailsElement.SetActive(!heroDetailsElement.activeSelf);
	}

	private void CheckBoxChanged(bool isChecked)
	{
		isSelectedForAttack = isChecked;
	}
}
