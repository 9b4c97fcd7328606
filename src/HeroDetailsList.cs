/*
 * Fills the stat rows of the hero detail panel. Each stat has a localized caption label and a
 * value label. Health reads as current over maximum, for example "80/120". Experience reads as
 * current over the next level's cap. Loot capacity is passed in separately rather than read from
 * the hero, and the class label takes the class name looked up from the hero's class id in the
 * game definitions.
 */
using UnityEngine;

public class HeroDetailsList : MonoBehaviour
{
	public UILabel heroClassLabel;
	public UILabel healthLabel;
	public UILabel healthValueLabel;
	public UILabel expLabel;
	public UILabel expValueLabel;
	public UILabel speedLabel;
	public UILabel speedValueLabel;
	public UILabel moraleLabel;
	public UILabel moraleValueLabel;
	public UILabel attackLabel;
	public UILabel attackValueLabel;
	public UILabel defenseLabel;
	public UILabel defenseValueLabel;
	public UILabel troopsLabel;
	public UILabel troopsValueLabel;
	public UILabel troopsInjLabel;
	public UILabel troopsInjValueLabel;

	public void FillDetails(HeroDetails hero, uint lootMax)
	{
		healthValueLabel.text = hero.heroData.hitPoints + "/" + hero.heroData.hitPointsMax;
		expValueLabel.text = hero.heroData.experience + "/" + CommonUtils.GetHeroNextLevelCap(hero.heroData.level);
		speedValueLabel.text = hero.heroSpeed + string.Empty;
		// The loot maximum goes into the label named for morale.
		moraleValueLabel.text = lootMax + string.Empty;
		attackValueLabel.text = hero.heroData.offencePower + string.Empty;
		defenseValueLabel.text = hero.heroData.defencePower + string.Empty;

		healthLabel.text = Language.Get("%%PREFIX_HITPOINTS");
		expLabel.text = Language.Get("%%PREFIX_EXPERIENCE");
		speedLabel.text = Language.Get("%%NAME_SPEED");
		moraleLabel.text = Language.Get("%%TITLE_LOOT_CAPACITY");
		attackLabel.text = Language.Get("%%NAME_OFFENSEPOWER");
		defenseLabel.text = Language.Get("%%NAME_DEFENSEPOWER");
		troopsLabel.text = Language.Get("%%NAME_SOLDIERS");
		troopsInjLabel.text = Language.Get("%%NAME_INJURED");
		heroClassLabel.text =  GameEngine.Instance().GetComponent<Definitions>().HeroClass(hero.heroData.classId);
	}
}
