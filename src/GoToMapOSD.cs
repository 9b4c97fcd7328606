/*
 * Button that leaves the town for the world map. A click or an engine go-to-map request starts a
 * transition fade, and only when the fade-out finishes is the map loaded and the current dialog
 * closed. Visibility follows the showGoToMapOSD flag.
 */
using UnityEngine;
public class GoToMapOSD : OSD 
{
	bool clicked;
	
	void Start () {
		GuiCoreInit();
		GuiTownViewInit();
		gameEngine.goToMapRequestedEvent += OnClick;
		gUIStateManager.GUIViewChanged += Refresh;
		
		Refresh();
	}
	
	void OnDestroy()
	{
		if (gUIStateManager != null) {
			gUIStateManager.GUIViewChanged -= Refresh;
		}
		if (gameEngine != null) {
			gameEngine.goToMapRequestedEvent -= OnClick;
		}
	}

	void Update () {

	}

	void OnClick() {
		gameEngine.currentTransitionChanger.fadeOutCompletedEvent += HandlefadeOutCompletedEvent;
		gameEngine.RequestTransition(true);

	}

	void HandlefadeOutCompletedEvent ()
	{
		// Unsubscribed first, so each request loads the map once.
		gameEngine.currentTransitionChanger.fadeOutCompletedEvent -= HandlefadeOutCompletedEvent;
		gameEngine.LoadWorldMap ();
		UIManager uiManager = gameEngine.uiManager;
		uiManager.RemoveCurrentDialog(true);
	}

	private void Refresh () {
		if (gUIStateManager.showGoToMapOSD) {
			visibility = true;
		} else {
			visibility = false;
		}
		thisObject.SetActive (visibility);
	}
}
