/*
 * Holds the amount label and icon sprite of one mission reward entry.
 */
using UnityEngine;

public class MissionRewardItem : MonoBehaviour {
	public UILabel amount;
	public UISprite icon;
}
