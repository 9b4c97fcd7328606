/*
 * Popup for a countryside tile. On Start it initialises the world dialog, gives the move button id
 * 1 and its label, and shows the title with the uiManager's current coordinates.
 */
using UnityEngine;

public class WorldTileDialogScript : WorldDialogBase {
	
	private const int moveArmyId	= 1;
	
	public UILabel myLabel;
	public UILabel myXYLabel;

	public UIButton moveArmyButton;
	
	// Use this for initialization
	void Start () {
		InitWorldDialog();

		ButtonInitScript moveBtnScript = moveArmyButton.gameObject.GetComponent<ButtonInitScript>();
		moveBtnScript.buttonId = moveArmyId;
		moveBtnScript.buttonLabel.text = Language.Get("%%MENUITEM_SEND_UNITS");

		myLabel.text = Language.Get("%%TITLE_COUNTRYSIDE");
		myXYLabel.text = "[" + uiManager._current_x + ", " + uiManager._current_y + "]";
	}
}
