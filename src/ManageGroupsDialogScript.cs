/*
 * On Start, runs the GUI core and town-view setup and sets the localized title of the
 * manage-groups dialog.
 */
using UnityEngine;
using GameEngineLib;

public class ManageGroupsDialogScript : Popup
{
    public UILabel dialogLabel;
    public UILabel totalGroupsLabel;

	// Use this for initialization
	void Start ()
	{
        GuiCoreInit();
        GuiTownViewInit();

        dialogLabel.text = Language.Get("%%NAME_MANAGE_GROUPS");

        HeroEngine heroEngine = gameEngine.GetComponent<HeroEngine>();
	}
}
