/*
 * Label holders for the troop summary table. The header row carries column captions, and value
 * rows carry one class's counts and strengths, or the totals.
 */
using UnityEngine;

public class UnitHeaderListItem : MonoBehaviour
{
	public UILabel heroCountLabel;
	public UILabel heroWoundedLabel;
	public UILabel activeLabel;
	public UILabel injuredLabel;
	public UILabel trainingLabel;
	public UILabel battleStrengthLabel;
	public UILabel defenseStrengthLabel;
	public UISlicedSprite background;
	public UILabel heroesHeader;
	public UILabel unitsHeader;
	public UILabel powersLabel;
}

/// <summary>
/// Used both for the totals row and for each class row. The summary fills the class name, counts,
/// strengths, icon and background.
/// </summary>
public class UnitValueListItem : MonoBehaviour
{
	public UILabel className;
	public UILabel heroCountLabel;
	public UILabel heroWoundedLabel;
	public UILabel activeLabel;
	public UILabel injuredLabel;
	public UILabel trainingLabel;
	public UILabel battleStrength;
	public UILabel defenseStrength;
	public UISprite classIcon;
	/// <summary>
	/// The button's click reports its buttonId, which the summary sets to the class index.
	/// </summary>
	public ButtonInitScript quickLick;
	public UISlicedSprite background;
}
