/*
 * Drives one row in a list of shared missions. Selecting a row restyles every row in the parent
 * UITable as unselected, highlights this one, and hands its SharedMissionDetails to the
 * SharedMissionContent on contentGameObject. Whatever myDetails holds at that moment is what gets
 * passed.
 */
using UnityEngine;

public class SharedMissionItem : GameBaseObject
{
	public Transform contentGameObject;

	public ButtonInitScript claimButton;

	public ButtonInitScript thisButton;

	public string shortLabel;

	public UILabel missionNameLabel;

	public UILabel missionLevelLabel;

	public string longLabel;

	public UISlider progressSlider;

	public UITable listTable;

	private UIFontStyle labelScript;

	private UIFontStyle levelScript;

	private UISlicedSprite spriteScript;

	public UISprite doneSprite;

	public SharedMissionDetails myDetails;

	public void SelectItem()
	{
		SelectItem2(thisButton.buttonId);
	}

	/// <summary>
	/// Fetches the style components again on every call, so it works on rows that were never
	/// selected; alpha 0 hides the row's button background.
	/// </summary>
	public void UnSelectItem()
	{
		labelScript = missionNameLabel.GetComponent<UIFontStyle>();
		levelScript = missionLevelLabel.GetComponent<UIFontStyle>();
		spriteScript = thisButton.GetComponent<UISlicedSprite>();
		labelScript.selectLabel = UIFontStyle.LabelDetails.ParagItalicDarkTight;
		missionLevelLabel.color = UIFontStyle.DarkColor;
		labelScript.changeColorNow = true;
		spriteScript.alpha = 0f;
	}

	private void SelectItem2(int buttonID)
	{
		LogError("SharedMissionItem - SelectItem");
		// A row with no parent has no list to search, so selecting it does nothing.
		if (!(base.transform.parent == null))
		{
			listTable = base.transform.parent.GetComponent<UITable>();
			SharedMissionContent component = contentGameObject.GetComponent<SharedMissionContent>();
			// Every row, this one included, is reset first, so the highlight applied below is the
			// only one left.
			foreach (Transform child in listTable.children)
			{
				if (child != null)
				{
					SharedMissionItem component2 = child.GetComponent<SharedMissionItem>();
					if (component2 != null)
					{
						component2.UnSelectItem();
					}
				}
			}
			labelScript = missionNameLabel.GetComponent<UIFontStyle>();
			levelScript = missionLevelLabel.GetComponent<UIFontStyle>();
			spriteScript = thisButton.GetComponent<UISlicedSprite>();
			spriteScript.alpha = 0.5f;
			labelScript.selectLabel = UIFontStyle.LabelDetails.ParagItalicLightTight;
			labelScript.changeColorNow = true;
			missionLevelLabel.color = UIFontStyle.LightColor;
			component.SetMissionDetails(myDetails);
		}
	}

	private void Awake()
	{
	}
}
