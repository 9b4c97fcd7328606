/*
 * Holds the sprite and amount label for one caravan grid icon.
 */
using UnityEngine;

public class CaravanUnitIconScript : MonoBehaviour {
	public UISprite icon;
	public UILabel amount;
}
