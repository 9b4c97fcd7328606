/*
 * Action panel for one hero, driven by heroDetails, which must be assigned before Start because
 * Refresh reads it right away. Refresh shows the awake action for a dead hero and the
 * instant-awake action for a resurrecting hero, then re-lays out the grid. Release opens a
 * confirmation dialog, and the hero is only released if the user accepts.
 */
using UnityEngine;

public class HeroDetailsActions : Popup
{
	public GameObject heroNameDialog;
	public UILabel renameHeroButton;

	public UILabel releaseHeroButton;

	public GameObject awakeHero;
	public GameObject awakeInstant;

	public HeroActionsElement awakeActionElement;
	public HeroActionsElement awakeInstantElement;

	public GameObject heroReleaseConfirmationDialog;

	public HeroDetails heroDetails;

	// Use this for initialization
	void Start()
	{
		GuiCoreInit();
		GuiTownViewInit();

		Refresh();
	}

	public void Refresh()
	{
		LogError("HeroDetailsActions::Refresh");
		// The dead and resurrecting checks are independent blocks. For a dead hero, the second
		// block's else branch hides the instant-awake controls.
		if(heroDetails.status == (uint)HeroDetails.StatusTypes.Status_Dead)
		{
			Log("HeroDetailsActions::Refresh - Hero is dead");
			awakeHero.SetActive(true);
			awakeHero.GetComponentInChildren<UILabel>().text = Language.Get("%%BTN_AWAKE");
			awakeActionElement.gameObject.SetActive(true);
			awakeActionElement.mainLabel.text = Language.Get("%%STR_HERO_AWAKE_DESC");
			GameEngineLib.SharedConstantsSpellAttributes spellElement = new GameEngineLib.SharedConstantsSpellAttributes();
			ushort cost = spellElement.SpellAttributes[(ushort)GameEngineConstants.SpellId.HeroResurrect, (ushort)GameEngineConstants.SpellAttribute.MpCost];
			// The cost is the resurrect spell's MP cost multiplied by the hero level. For example,
			// a cost of 10 at level 5 shows 50.
			awakeActionElement.costLabel.text = (cost * heroDetails.heroData.level) + string.Empty;
		}
		else
		{
			Log("HeroDetailsActions::Refresh - Hero is NOT dead");
			awakeHero.SetActive(false);
			awakeActionElement.gameObject.SetActive(false);
		}
		
		if(heroDetails.status == (uint)HeroDetails.StatusTypes.Status_Resurrecting)
		{
			Log("HeroDetailsActions::Refresh - Hero is awaking");
			awakeInstant.SetActive(true);
			// Forces the normal awake button off in case an earlier state had shown it.
			awakeHero.SetActive(false);
			awakeInstant.GetComponentInChildren<UILabel>().text = Language.Get("%%BTN_AWAKE_INSTANT");
			awakeActionElement.gameObject.SetActive(false);
			awakeInstantElement.gameObject.SetActive(true);
			awakeInstantElement.mainLabel.text = Language.Get("%%STR_HERO_AWAKE_INSTANT_DESC");
		}
		else
		{
			Log("HeroDetailsActions::Refresh - Hero is NOT awaking");
			awakeInstant.SetActive(false);
			awakeInstantElement.gameObject.SetActive(false);
		}
		
		renameHeroButton.text = Language.Get("%%BTN_RENAME");
		releaseHeroButton.text = Language.Get("%%BTN_RELEASE");
		
		// Buttons were just shown or hidden, so the grid is laid out again to close the gaps.
		this.GetComponent<UIGrid>().Reposition();
	}

	public void ReleaseHero()
	{
		Log("HeroDetailsActions::ReleaseHero");
		HeroReleaseConfirmationDialog dialog = townUIManager.AddDialog(heroReleaseConfirmationDialog, false).GetComponent<HeroReleaseConfirmationDialog>();
		dialog.description.text = string.Format(Language.Get("%%HERO_RELEASE_CONFIRMATION_DESCRIPTION"), heroDetails.heroName);
		dialog.GetComponent<DialogCore>().SetDialogTitle(Language.Get("%%HERO_RELEASE_DIALOG_TITLE"));
		// The answer comes back through HeroReleaseAccepted.
		dialog.heroDisbandAccepted += HeroReleaseAccepted;
	}
	
	void HeroReleaseAccepted(bool accepted)
	{
		Log("HeroDetailsActions::HeroReleaseAccepted: " + accepted);
		// The confirmation dialog is removed before acting on the answer, whichever way the user
		// chose.
		townUIManager.RemoveCurrentDialog();
		if(accepted)
		{
			HeroEngine heroEngine = gameEngine.GetComponent<HeroEngine>();
			heroEngine.ReleaseHero(heroDetails);
			
			// After releasing, the current GUI object is also removed, because the hero it showed
			// has been released.
			townUIManager.RemoveGuiObject();
		}
		else
		{
			Log("HeroDetailsActions::HeroReleaseRejected");
		}
	}
}
