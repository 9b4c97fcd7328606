using UnityEngine;

/// <summary>
/// Base of the UI scripts (Popup, Dialog, OSD and the server boxes). GuiCoreInit finds the engine
/// and its view-state manager; visibility starts as the object's own shown state, and subclasses
/// show or hide thisObject through it.
/// </summary>
public class GUICore : GameBaseObject
{
	protected GameEngine 		gameEngine;
	protected GUIStateManager 	gUIStateManager;
	protected GameObject 		thisObject;
	protected bool 				visibility;

	protected void GuiCoreInit()
	{
		gameEngine 		= GameEngine.Instance();
		gUIStateManager = gameEngine.GetComponent<GUIStateManager>();
		thisObject 		= gameObject;
		visibility 		= thisObject.activeSelf;
	}
}
