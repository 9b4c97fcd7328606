/*
 * Holds the description label and the upgrade and show buttons of one row in the resource details
 * building list.
 */
using UnityEngine;

public class ResourceOverviewScript : MonoBehaviour {

	public UILabel description;
	public UIButton upgradeBtn;
	public UIButton showBtn;
	
	public ButtonInitScript showBtnClick;
	public ButtonInitScript upgradeBtnClick;
}
