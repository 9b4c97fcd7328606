/*
 * Holds references to an inbox header's details button and three labels.
 */
using UnityEngine;

public class InboxHeaderScript : MonoBehaviour {
	
	public ButtonInitScript showDetailsButton;
	public UILabel reportHeader;
	public UILabel timeLabel;
	public UILabel shortDescription;
}
