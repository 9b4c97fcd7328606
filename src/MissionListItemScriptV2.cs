using UnityEngine;

/// <summary>
/// One row in the mission list. On selection it copies its stored texts and rewards into the single
/// shared content panel.
/// </summary>
public class MissionListItemScriptV2 : GameBaseObject {

	public Transform				contentItem;
	public ButtonInitScript			claimButton;
	public ButtonInitScript 		thisButton;
	public string					shortLabel;
	public UILabel					shortLabel2;
	public string					longLabel;
	public string					summaryLabel;	// renamed to carouselLine1
	public UITable					listTable;
	public string					rewardLabel;
	public string					rewIron;
	public string					rewMana;
	public string					rewMoney;
	public string					rewMoonstone;
	public string					rewStone;
	public string					rewWood;
	public string					rewSpecial;
	public MissionBase				thisMission;				// used to decide which of the two checkmark textures to use
	private float					filterFlashTime = 0.50f;
	private Transform				missionsFilter;
	private bool					upScale = false;
	/// <summary>
	/// Mission "401" pulses the filter between these two scales.
	/// </summary>
	private Vector3					upScaleVector = new Vector3(1.2f, 1.2f, 1.2f);
	private Vector3					normalScaleVector = new Vector3(1.0f, 1.0f, 1.0f);
	public UISprite					doneSprite;						// replaces greenCheckmark, blackCheckmark, etc no texture loading for periodic refreshes

	private UIFontStyle				labelScript; 
	private UISlicedSprite			spriteScript;

	// Use this for initialization
	void Start () {
		thisButton.buttonClickedEvent += new ButtonInitScript.ButtonClicked(SelectItem2);
	}

	public void SelectItem() {
		SelectItem2(thisButton.buttonId);
	}

	/// <summary>
	/// Selection is exclusive: every row in the parent UITable is unselected first, and then this
	/// row is highlighted.
	/// </summary>
	private void SelectItem2(int buttonID) { // format is "SelectItem"
		// we should unselect all the other tables evah
		if(transform.parent == null) {
			LogError("MissionListItemScriptV2::SelectItem2 - parent null, can't select");
			return;
		}

		listTable = transform.parent.GetComponent<UITable>();	// weird that I need a UITable here now!
		foreach(Transform child in listTable.children) {
			if(child != null) {
				MissionListItemScriptV2 thisListItemScript = child.GetComponent<MissionListItemScriptV2>();
				if(thisListItemScript != null) {
					thisListItemScript.UnselectItem();
				}
			}
		}

		// rehighlight the "selected" button
		labelScript = shortLabel2.GetComponent<UIFontStyle>();
		spriteScript = thisButton.GetComponent<UISlicedSprite>();
		spriteScript.alpha = 0.5f;
		labelScript.selectLabel = UIFontStyle.LabelDetails.ParagItalicLightTight;
		labelScript.changeColorNow = true;

		MissionItemContentScript missionContentScript = contentItem.GetComponent<MissionItemContentScript>();
		missionsFilter = missionContentScript.missionsFilter;			// used to animate a missions "filter"
		// The claim button carries the mission id as a string, and ClaimItem matches it against
		// mission_fullid. Rows are named after that id.
		missionContentScript.claimButton.buttonIdStr = transform.name;		// was buttonID, changed to missionID to make easier to read
		missionContentScript.claimButton.buttonLabel.text = Language.Get("%%MISSION_CLAIM_BUTTON", "Buildings");	// stupid this is in many places.. call an object	
		missionContentScript.rewardLabel.text = rewardLabel;
		missionContentScript.longLabel.text = longLabel;
		missionContentScript.summaryLabel.text = summaryLabel;

		// Rewards are kept as strings, so a zero reward arrives as "0" and its parent icon is
		// hidden. Each branch sets the state explicitly because the panel is shared with the
		// previous selection.
		if (rewIron == "0") {
			missionContentScript.rewIron.transform.parent.gameObject.SetActive(false);
		} else {
			missionContentScript.rewIron.transform.parent.gameObject.SetActive(true);			// they might have been inactive by previous selection	
			missionContentScript.rewIron.text = rewIron;
		}
		if (rewMoney == "0") {
			missionContentScript.rewMoney.transform.parent.gameObject.SetActive(false);
		} 
		else {
			missionContentScript.rewMoney.transform.parent.gameObject.SetActive(true);			// they might have been inactive by previous selection	
			missionContentScript.rewMoney.text = rewMoney;
		}
		if (rewMoonstone == "0") {
			missionContentScript.rewMoonstone.transform.parent.gameObject.SetActive(false);
		} 
		else {
			missionContentScript.rewMoonstone.transform.parent.gameObject.SetActive(true);		// they might have been inactive by previous selection	
			missionContentScript.rewMoonstone.text = rewMoonstone;
		}
		if (rewStone == "0") {
			missionContentScript.rewStone.transform.parent.gameObject.SetActive(false);
		} 
		else {
			missionContentScript.rewStone.transform.parent.gameObject.SetActive(true);			// they might have been inactive by previous selection	
			missionContentScript.rewStone.text = rewStone;
		}
		if (rewWood == "0") {
			missionContentScript.rewWood.transform.parent.gameObject.SetActive(false);
		} 
		else {
			missionContentScript.rewWood.transform.parent.gameObject.SetActive(true);			// they might have been inactive by previous selection	
			missionContentScript.rewWood.text = rewWood;
		}
		if (rewSpecial == "0") {
			missionContentScript.rewSpecial.transform.parent.gameObject.SetActive(false);
		} 
		else {
			missionContentScript.rewSpecial.transform.parent.gameObject.SetActive(true);		// they might have been inactive by previous selection	
			missionContentScript.rewSpecial.text = rewSpecial;
		}

		// The grid is repositioned after hidden rewards change, so the visible ones close up
		// without gaps.
		UIGrid	uiGridScript = missionContentScript.GetComponentInChildren<UIGrid>();
		if(uiGridScript != null) {
			uiGridScript.Reposition();
		} else {
			LogError("MissionLIstItemScriptV2::SelectItem2 - uiGridScript null, may this cause all items to be selected???");
		}

		// add/remove checkmark
		if(thisMission.ReadyToClaim() == false) {
			LogError("MissionListItemsScriptV2::SelectItem2 - not ready to claim");
			missionContentScript.claimButton.gameObject.SetActive(false);
			shortLabel2.transform.localPosition = new Vector3(15,-15,-24);
			doneSprite.enabled = false;
		}
		else {
			LogError("MissionListItemsScriptV2::SelectItem2 - ready to claim");
			missionContentScript.claimButton.gameObject.SetActive(true);
			shortLabel2.transform.localPosition = new Vector3(44,-15,-24);
			doneSprite.enabled = true;
		}
	}
	public void UnselectItem() { // could flip sign below too and call list reposition ad nauseum!
		MissionListItemScriptV2 listItemScript = this;
		listItemScript.labelScript = listItemScript.shortLabel2.GetComponent<UIFontStyle>();
		listItemScript.spriteScript = listItemScript.thisButton.GetComponent<UISlicedSprite>();
		listItemScript.labelScript.selectLabel = UIFontStyle.LabelDetails.ParagItalicDarkTight;
		listItemScript.labelScript.changeColorNow = true;
		listItemScript.spriteScript.alpha = 0.0f;
		// Clearing the filter reference stops this row's LateUpdate from animating the shared
		// filter.
		listItemScript.missionsFilter = null;
	}

	void LateUpdate() {
		if(thisMission != null) {
			// Toggles between the two scales every 0.5 s, only while this row is selected and its
			// mission is "401". Otherwise the filter is held at normal scale.
			if(thisMission.mission_fullid == "401" && missionsFilter != null) {
				filterFlashTime -= Time.deltaTime;
				if(filterFlashTime <= 0.0f) {
					upScale = !upScale;		// flip to the opposite scale
					filterFlashTime = 0.5f;
				}
				if(upScale) {
					missionsFilter.localScale = upScaleVector;
				} else {
					missionsFilter.localScale = normalScaleVector;
				}
			} else if (missionsFilter != null)
				missionsFilter.localScale = normalScaleVector;
		}
	}
}
