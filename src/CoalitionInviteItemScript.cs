/*
 * Holds one invite row's widgets, coalition id and report id, which the invites page sets and
 * searches by.
 */
using UnityEngine;

public class CoalitionInviteItemScript : MonoBehaviour {

	public UISprite background;
	public ButtonInitScript acceptBtn;
	public ButtonInitScript rejectBtn;
	public ButtonInitScript senderButton;
	public ButtonInitScript coalitionButton;
	public UIButton acceptButton;
	public ushort coalitionId;
	public string reportId;


	void Start () {
	
	}

	void Update () {
	
	}
}
