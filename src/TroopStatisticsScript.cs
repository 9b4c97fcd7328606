using UnityEngine;

/// <summary>
/// Holds the labels, troop icon and attack and defence icon objects of a troop statistics panel,
/// which UnitPlateScript creates hidden.
/// </summary>
public class TroopStatisticsScript : MonoBehaviour {

	public UILabel titleLabel;
	public UILabel bsValue;
	public UILabel carryValue;
	public UILabel speedLabel;
	public UILabel timeValue;
	public UISprite troopIcon;
	public GameObject attackIcon;
	public GameObject defenseIcon;

}
