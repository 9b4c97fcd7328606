/*
 * Holds the labels and buttons of the hero spec panel. LocalizeLabels switches the captions
 * between recruit mode and owned-hero mode. In recruit mode the cost caption shows gold needed,
 * the experience caption is blank, the available-heroes title is set and the main button reads
 * Hire. Otherwise the experience caption is shown, the cost caption is blank and the button reads
 * Release. The boost and experience labels may be unassigned and are null-checked, while the other
 * labels are required.
 */
using UnityEngine;

public class HeroDetailsScriptV2 : MonoBehaviour
{
	public UILabel heroClass;
	public UILabel heroDescription;
	public UILabel heroLevel;
	public UILabel heroName;
	public UILabel heroAvailableTitle;
	public UILabel specClass;
	public UILabel speclevel;
	public UILabel specTitle;
	public ButtonInitScript recruitBtn;

	//hero specs labels
	public UILabel attackLabel;
	public UILabel defenseLabel;
	public UILabel boostLabel;
	public UILabel healthLabel;
	public UILabel lootLabel;
	public UILabel speedLabel;
	public UILabel upkeepLabel;
	public UILabel xpLabel;
	public UILabel costLabel;

	//hero specs values
	public UILabel attackValue;
	public UILabel defenseValue;
	public UILabel boostValue;
	public UILabel healthValue;
	public UILabel lootValue;
	public UILabel speedValue;
	public UILabel upkeepValue;
	public UILabel xpValue;
	public UILabel costValue;
	public UILabel recruitRequirements;
	public UIButton recruitButton;

	//hp specific
	public ButtonInitScript wakeButtonScript;
	public ButtonInitScript healButtonScript;
	public UIButton wakeButton;
	public UILabel heroStatus;
	public UILabel awakeCost;
	public UISprite manaIcon;
	public UISprite moonIcon;

	public ButtonInitScript renameButton;

	void Start()
	{
	}

	public void LocalizeLabels(bool isRecruit)
	{
		specTitle.text = Language.Get("%%TITLE_HERO_SPECS");
		attackLabel.text = Language.Get("%%NAME_OFFENSEPOWER");
		defenseLabel.text = Language.Get("%%NAME_DEFENSEPOWER");
		if(boostLabel != null)
		{
			boostLabel.text = Language.Get("%%NAME_HEROBOOST");
		}
		healthLabel.text = Language.Get("%%PREFIX_HITPOINTS");
		lootLabel.text = Language.Get("%%TITLE_LOOT_CAPACITY");
		speedLabel.text = Language.Get("%%NAME_SPEED");
		upkeepLabel.text = Language.Get("%%NAME_FOOD");
		if(isRecruit)
		{
			costLabel.text = Language.Get("%%NAME_GOLD_NEED");
			if(xpLabel != null)
			{
				// In recruit mode the experience caption is blanked rather than hidden.
				xpLabel.text = string.Empty;
			}
		}
		else
		{
			if(xpLabel != null)
			{
				xpLabel.text = Language.Get("%%PREFIX_EXPERIENCE");
			}
			costLabel.text = string.Empty;
		}

		renameButton.buttonLabel.text = Language.Get("%%BTN_RENAME");

		if(isRecruit)
		{
			// The available-heroes title is only set in recruit mode and is left untouched
			// otherwise.
			heroAvailableTitle.text = Language.Get("%%TITLE_AVAILABLE_HEROES");
			recruitBtn.buttonLabel.text = Language.Get("%%BTN_HIRE");
		}
		else 
		{
			recruitBtn.buttonLabel.text = Language.Get("%%BTN_RELEASE");
		}
	}
}
