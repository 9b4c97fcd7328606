/*
 * Holds the button, label and background that the town list dialog fills for one row.
 */
using UnityEngine;

public class TownListItemScript : MonoBehaviour {
	public ButtonInitScript goToButton;
	public UILabel townNameLabel;
	public UISprite background;
}
