/*
 * Base for world-map popups: it holds the selection-indicator prefab and instance, and
 * InitWorldDialog runs the core GUI setup, then the world-view setup.
 */
using UnityEngine;

public class WorldDialogBase : Popup {
	
	public UnityEngine.GameObject selectedIndicatorPrefab;
	protected UnityEngine.GameObject selectedIndicatorInstance;

	public WorldDialogBase() {
	}

	public void InitWorldDialog() {

		GuiCoreInit();
		GuiWorldViewInit();

	}


	public void OnDestroy() {
		Log("WorldDialogBase - OnDestroy");
	}
}
