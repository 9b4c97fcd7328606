using UnityEngine;

public class CoalitionInviteItem : GameBaseObject
{
	public UILabel playerNameLabel;
	public UISprite backgroundSprite;
	public uint userId;
	public bool isInvited;
	public string inviteReportId;
	public ButtonInitScript removeBtn;
}
