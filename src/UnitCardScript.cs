/*
 * Unit card widget that holds labels for unit counts by state, plus its class label, icon,
 * container and button, for other code to fill.
 */
using UnityEngine;

public class UnitCardScript : MonoBehaviour
{
	public UILabel unitsInBattle;

	public UILabel unitsIdle;

	public UILabel unitsTraining;

	public UILabel unitsInjured;

	public UILabel labelClass;

	public UISprite icon;

	public GameObject containerItem;

	public ButtonInitScript button;
}
