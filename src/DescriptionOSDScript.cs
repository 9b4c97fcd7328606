/*
 * On start, logs a warning when the header or description label is unassigned. It then truncates
 * the local Y position to a whole number, leaving X and Z.
 */
using UnityEngine;

public class DescriptionOSDScript : GameBaseObject 
{
	public UILabel headerLabel;
	public UILabel descriptionLabel;
	public UILabel levelLabel;
	public UILabel rndLabel;
	
	void Start () 
	{
		if(headerLabel == null)
			LogWarning("DescriptionOSDScript::Start - Header label is NULL");
		if(descriptionLabel == null)
			LogWarning("DescriptionOSDScript::Start - Description label is NULL");

		Vector3 localPos = this.transform.localPosition;
		int newY = (int) localPos.y;
		this.transform.localPosition= new Vector3(localPos.x, (float)newY, localPos.z);
	}
}
