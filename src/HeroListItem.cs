/*
 * Shows one hero entry in a selectable list. Selecting it shows a marker, dims the hero icon to
 * half alpha, and adds the hero to an optional unit plate; deselecting restores the icon and
 * removes the hero.
 */
using UnityEngine;
using GameEngineLib;

public class HeroListItem : GameBaseObject {
	public UILabel heroNameLabel;
	public UILabel heroClassLabel;
	public UISprite heroIcon;
	public UILabel heroLevelLabel;
	public UILabel heroStatusLabel;
	
	public ButtonInitScript heroButton;
	
	public bool selected = false;
	
	public HeroDetails heroDetails;
	public UISprite selectedIcon;
	
	public UnitPlateScript unitPlate;
	
	public void SetSelected(bool isSelected) {
		LogError ("HeroItem - SetSelected " + isSelected);
		selected = isSelected;
		 selectedIcon.gameObject.SetActive(selected);
		if (selected) {
			heroIcon.alpha = 0.5f;
		}
		else {
			heroIcon.alpha = 1f;	
		}
		LogError ("HeroItem - SetSelected - END " + isSelected);
		// The unit plate is optional; without one, only the visuals change.
		if (unitPlate != null) {
			if (selected) {
				unitPlate.AddHero();
			}
			else {
				unitPlate.RemoveHero();	
			}
		}
	}
}
