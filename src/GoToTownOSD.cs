/*
 * Shows a world-view button whose visibility follows gUIStateManager.showGoToTownOSD and is
 * rechecked on every GUI view change. Clicking it requests a fade transition. Only when the
 * fade-out completes does the view switch to the player's own town, load that town view and remove
 * the current dialog.
 */
using UnityEngine;

public class GoToTownOSD : OSD
{
	
	bool clicked;
	
	// Use this for initialization
	void Start () 
	{
		GuiCoreInit();
		GuiWorldViewInit();
		gUIStateManager.GUIViewChanged += new GUIStateManager.GUIViewChangedEventHandler (Refresh);
		Refresh();
	}
	
	void OnDestroy ()
	{
		if (gUIStateManager != null)
		{
			gUIStateManager.GUIViewChanged -= new GUIStateManager.GUIViewChangedEventHandler (Refresh);
		}
	}
	
	void OnClick()
	{
		gameEngine.currentTransitionChanger.fadeOutCompletedEvent += HandlefadeOutCompletedEvent;
		gameEngine.RequestTransition(true);
	}
	
	void HandlefadeOutCompletedEvent ()
	{
		// The handler removes itself first, so each click loads the town only once.
		gameEngine.currentTransitionChanger.fadeOutCompletedEvent -= HandlefadeOutCompletedEvent;
		gameEngine.SetCurrentTownCoordinates(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
		gameEngine.GetCapitalDetails();
		gameEngine.LoadTownView();
		clicked = true;
		UIManager uim = gameEngine.uiManager;  
		uim.RemoveCurrentDialog(true);
	}

	void Refresh()
	{
		if(gUIStateManager.showGoToTownOSD) {
			visibility = true;
		} else {
			visibility = false;
		}
		thisObject.SetActive(visibility);
	}
}
