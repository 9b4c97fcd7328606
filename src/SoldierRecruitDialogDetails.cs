/*
 * Holds label references for a soldier recruit details popup; Start only runs the GUI core and
 * town-view setup and fills no labels.
 */
using UnityEngine;

public class SoldierRecruitDialogDetails : Popup
{
    public UILabel dialogHeader;
    public UILabel descriptionLabel;
    public UILabel unitCount;
    public UILabel injuredCount;
    public UILabel inTravelCount;
    public UILabel totalCount;
    public UILabel titleLabel;

	// Use this for initialization
	void Start ()
	{
        GuiCoreInit();
        GuiTownViewInit();
	}
}
