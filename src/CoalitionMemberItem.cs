using UnityEngine;

public class CoalitionMemberItem : GameBaseObject
{
	/// <summary>
	/// Lower values are higher rank; only Founder and Deputy1 have icons.
	/// </summary>
	public enum Hierarchy
	{
		Founder = 0,
		Deputy1 = 1,
		Deputy2 = 2,
		Member = 3
	}

	public delegate void CoalitionMemberItemCheckboxChanged(uint id, bool changed);
	public event CoalitionMemberItemCheckboxChanged coalitionMemberItemCheckboxChangedEvent;

	public UILabel rankNumberLabel;
	public UILabel playerNameLabel;
	public UILabel popLabel;
	public ushort popValue;
	public UISprite backgroundSprite;
	public string plName;
	public uint userId;
	public UISprite hierarchyIconFounder;
	public UISprite hierarchyIconDeputy1;
	public UISprite divider;
	public PresenceIconScript presence;
	public UICheckbox checkBox;
	public bool isInvited;
	public string inviteReportId;
	public ushort xCoord;
	public ushort yCoord;

	public Hierarchy state = Hierarchy.Member;

	public void SetIcon()
	{
		hierarchyIconFounder.gameObject.SetActive(state == Hierarchy.Founder);
		hierarchyIconDeputy1.gameObject.SetActive(state == Hierarchy.Deputy1);
	}

	void Awake()
	{
		// Forwards checkbox changes to listeners, together with this member's userId.
		checkBox.onStateChange += CheckBoxChanged;
	}

	void CheckBoxChanged(bool isChecked)
	{
		LogError("CoalitionMemberItem::CheckBoxChanged - isChecked: "+isChecked);

		if(coalitionMemberItemCheckboxChangedEvent!=null)
			coalitionMemberItemCheckboxChangedEvent.Invoke(userId, isChecked);
	}
}
