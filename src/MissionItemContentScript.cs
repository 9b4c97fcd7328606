/*
 * Holds the labels, per-resource reward labels, reward grid and claim button of the mission detail
 * pane, which list items fill in when selected.
 */
using UnityEngine;

/* This is special reward script for missions dialog   - for overall mission list item layout, see MissionList ItemScriptV2  */

public class MissionItemContentScript : GameBaseObject {

	public ButtonInitScript 		claimButton;
	/// <summary>
	/// List items take this on selection and pulse its scale in their LateUpdate.
	/// </summary>
	public Transform				missionsFilter;
	public UILabel 					longLabel;
	public UILabel 					summaryLabel;
	public UILabel					rewardLabel;
	public UILabel					rewIron;
	public UILabel					rewMana;
	public UILabel					rewMoney;
	public UILabel					rewMoonstone;
	public UILabel					rewStone;
	public UILabel					rewWood;
	public UILabel					rewSpecial;
	public UIGrid					rewardGrid;

	/// <summary>
	/// Shows the localized empty-missions text and clears the summary and reward text. It hides the
	/// reward grid but leaves the claim button visible, relabelled OK.
	/// </summary>
	public void ShowDefaultContent() {
		longLabel.text = Language.Get("%%MISSION_empty_long", "Missions");
		summaryLabel.text = string.Empty;
		rewardLabel.text = string.Empty;
		rewardGrid.gameObject.SetActive(false);
		claimButton.gameObject.SetActive(true);
		claimButton.buttonLabel.text = Language.Get("%%BTN_OK");
	}



}
