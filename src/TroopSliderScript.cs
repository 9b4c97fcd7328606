/*
 * Popup for choosing how many of a unit's idle troops to send. ShowSlider copies the unit plate's
 * idle and selected counts and positions the slider. The buttons and the slider change the count,
 * and Refresh keeps the label, the available count, the slider and the plate's selectedTroops in
 * step. CloseSlider writes the count back, restores the plate's depth, hides the popup and raises
 * troopSelectionDone. ShowSlider must run before any other method, since they all use the plate it
 * stores.
 */
using UnityEngine;

public class TroopSliderScript : Popup {
	public delegate void TroopsSelected();
	public event TroopsSelected troopSelectionDone;

	public UIPanel heroPanel;
	public UIPanel attackPanel;
	public UIPanel unitsPanel;
	public UILabel unitName;
	public UILabel unitAttack;
	public UILabel unitLoot;
	public UILabel unitSpeed;

	private UILabel unitLabel;
	private uint currentMaxCount;
	private UnitPlateScript targetUnitScript;
	private Transform sliderElement;
	
	public UISlider unitSlider;

	private float stepValue;
	private uint currentUnitCount;

	public bool isVisible;

	public UILabel allBtnLabel;
	public UILabel noneBtnLabel;

	void Awake() {
		GuiCoreInit();
		if (gUIStateManager.state == ViewStates.viewStates.worldView) {
			GuiWorldViewInit();
		} else {
			GuiTownViewInit();
		}
	}

	void OnDestroy() {
		isVisible = false;
	}

	public void ShowSlider(UnitPlateScript targetUnit) {
		isVisible = true;
		transform.localPosition = new Vector3(targetUnit.transform.localPosition.x, targetUnit.transform.localPosition.y, transform.localPosition.z);
		unitLabel = targetUnit.unitsLabel;
		currentMaxCount = (uint)targetUnit.idleTroops;
		currentUnitCount = (uint)targetUnit.selectedTroops;
		targetUnitScript = targetUnit;
	
		sliderElement = unitLabel.transform.parent;
		// The plate's slider element is moved to the popup's z and put back to 0 in CloseSlider.
		sliderElement.localPosition = new Vector3(sliderElement.localPosition.x, sliderElement.localPosition.y, transform.localPosition.z);

		// Example: 8 idle troops give a step of 0.125, so 3 selected troops put the slider at
		// 0.375.
		stepValue = 1f / (float)currentMaxCount;
		unitSlider.sliderValue = (currentUnitCount > 0) ? stepValue * currentUnitCount : 0f;

		unitName.text = targetUnit.className;
		unitAttack.text = targetUnit.attackPower + string.Empty;
		unitLoot.text = targetUnit.loot + string.Empty;
		unitSpeed.text = targetUnit.speed + string.Empty;
		
		gameObject.SetActive(true);
	}

	public void CloseSlider() {
		isVisible = false;
		targetUnitScript.selectedTroops = currentUnitCount;
		unitLabel.text = currentUnitCount + string.Empty;
		// The available count is the idle troops minus the selected ones.
		targetUnitScript.availableCountLabel.text = string.Empty + (currentMaxCount - currentUnitCount); 
		sliderElement.localPosition = new Vector3(sliderElement.localPosition.x, sliderElement.localPosition.y, 0f);
		gameObject.SetActive(false);

		// The event is raised only when it has subscribers.
		if (troopSelectionDone != null) {
			troopSelectionDone();
		}
	}

	public void SelectAll() {
		Log("TroopSliderScript::SelectAll");
		// Selecting all or none also closes the popup at once.
		currentUnitCount = currentMaxCount;
		Refresh();
		CloseSlider();
	}

	public void SelectNone() {
		Log("TroopSliderScript::SelectNone");
		currentUnitCount = 0;
		Refresh();
		CloseSlider();
	}

	public void IncreaseBtn() {
		Log("TroopSliderScript::IncreaseBtn - currentMaxCount "+currentMaxCount);
		currentUnitCount += 1;
		// The count is clamped so it never goes above the idle troops.
		if (currentUnitCount > currentMaxCount) {
			currentUnitCount = currentMaxCount;
		}
		Log("TroopSliderScript::IncreaseBtn - currentUnitCount "+currentUnitCount);
		Refresh();
		
	}

	public void DecreaseBtn() {
		Log("TroopSliderScript::DecreaseBtn");
		// The count is only lowered above zero, so the unsigned value cannot wrap.
		if (currentUnitCount > 0) {
			currentUnitCount -= 1;
		}
		Refresh();
	}

	public void SliderChanged() {
		Log("TroopSliderScript::SliderChanged - current soldier count "+(unitSlider.sliderValue / stepValue));
		if (currentMaxCount > 0) {
			// The slider position is rounded to whole troops: with a step of 0.125, a value of 0.4
			// gives 3.2, which rounds to 3. With no idle troops the count stays 0.
			currentUnitCount = (uint)Mathf.RoundToInt(unitSlider.sliderValue / stepValue);
		} else {
			currentUnitCount = 0;
		}
		Refresh();
	}

	private void Refresh() {
		unitLabel.text = currentUnitCount + string.Empty;
		targetUnitScript.availableCountLabel.text = string.Empty + (currentMaxCount - currentUnitCount);
		// A full selection is set to exactly 1, and a count of zero or no troops at all sets 0;
		// any other count sets count times step.
		if (currentUnitCount > 0 && currentUnitCount < currentMaxCount) {
			unitSlider.sliderValue = (stepValue * currentUnitCount);
		} else if (currentUnitCount == currentMaxCount && currentMaxCount > 0) {
			unitSlider.sliderValue = 1f;
		} else {
			unitSlider.sliderValue = 0f;
		}

		targetUnitScript.selectedTroops = currentUnitCount;
	}
}
