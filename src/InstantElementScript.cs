/*
 * Holds references to a header label, a time-remaining label, an amount label and an instant
 * button; it has no logic.
 */
using UnityEngine;

public class InstantElementScript : MonoBehaviour 
{
	public UILabel headerLabel;
	public UILabel timeRemainingLabel;
	public UILabel instantAmountLabel;
	
	public ButtonInitScript instantButton;

}
