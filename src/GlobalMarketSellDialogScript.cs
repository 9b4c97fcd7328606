/*
 * Popup that sets up its GUI for the current view on start and opens the sell-item dialog on
 * request.
 */
using UnityEngine;

public class GlobalMarketSellDialogScript : Popup {

	public GameObject sellItemDialog;
		
	void Start () {
		GuiCoreInit();
		if (gUIStateManager.state == ViewStates.viewStates.worldView)
			GuiWorldViewInit();
		else {
			GuiTownViewInit();
		}
	}

	public void LaunchSellItem() {
		uiManager.AddDialog(sellItemDialog);
	}

}
