/*
 * Keeps a stack of dialogs created under the object named BuildingPanel and hides the DialogPanel
 * object while dialogs launch. LaunchNewBuildingDialog and AddDialog push onto the stack,
 * LaunchBuildingDialog replaces whatever is open, and RemoveCurrentDialog pops the top and
 * re-shows the one beneath. When RemoveCurrentDialog or RemoveGuiObject empties the stack,
 * dialogClosedEvent fires and the main panel returns. dialogLaunchedEvent fires from
 * LaunchNewBuildingDialog, and from LaunchBuildingDialog only when nothing was open.
 */
using UnityEngine;
using System.Collections;

public class MissionUIManager : GameBaseObject {
	public GameObject newBuildingDialog;
	public GameObject dialogBackgroundPrefab;

	public UIPanel buildingPanel;
	/// <summary>
	/// Found by name in Start, so hiding or showing the OSD needs Start to have run.
	/// </summary>
	private GameObject mainPanel;
	/// <summary>
	/// Open dialogs in launch order; the last entry is the top.
	/// </summary>
	private ArrayList 	dialogList 	= new ArrayList();

	public delegate void DialogClosed();
	public event DialogClosed dialogClosedEvent;
	public delegate void DialogLaunched();
	public event DialogLaunched dialogLaunchedEvent;

	void Start() {
		mainPanel = GameObject.Find("DialogPanel");
	}
	/// <summary>
	/// Hides the main panel and raises dialogLaunchedEvent on every call, even with dialogs open.
	/// The new dialog goes on top without deactivating those below.
	/// </summary>
	public void LaunchNewBuildingDialog(ushort blockId) {
		HideMainOSD();
		GameObject buildingDialog = NGUITools.AddChild(GameObject.Find ("BuildingPanel"), newBuildingDialog);

		NewBuildingDialogScript buildingDialogScript = buildingDialog.GetComponent<NewBuildingDialogScript>();
		buildingDialogScript.blockId = blockId;
		dialogList.Add(buildingDialog);
		TriggerDialogLaunched();

		Log ("TownUIManager::LaunchBuildingDialog - buildingDialog is " + buildingDialog);
	}

	/// <summary>
	/// With an empty stack it hides the main panel and announces the launch. Otherwise it destroys
	/// every open dialog without raising either event, so the panel stays hidden and the new dialog
	/// becomes the only entry.
	/// </summary>
	public GameObject LaunchBuildingDialog(GameObject dialogPrefab) {
		if(dialogList.Count == 0) {
			HideMainOSD();
			TriggerDialogLaunched();
		} else {
			ClearDialogs();
		}
		GameObject dialogObject = NGUITools.AddChild(GameObject.Find ("BuildingPanel"), dialogPrefab);
		dialogList.Add(dialogObject);
		return dialogObject;
	}

	/// <summary>
	/// Destroys all dialogs, raises dialogClosedEvent and shows the main panel, even when nothing
	/// was open.
	/// </summary>
	public void RemoveGuiObject() {
		Log("TownUIManager::RemoveGuiObject");
		ClearDialogs();
		if(dialogClosedEvent != null) {
			dialogClosedEvent();
		}
		ShowMainOSD();
	}

	private void ClearDialogs() { // used by changing views, kind of a hack for now, we need to be compatible with scripts maybe that get activated twice
		while(dialogList.Count > 0) {
			GameObject dialogObject = (GameObject)dialogList[0];
			// Always takes index 0, so dialogs are destroyed oldest first until the list is empty.
			dialogList.Remove(dialogObject);
			Destroy (dialogObject);
		}
	}

	/// <summary>
	/// Deactivates the current top instead of destroying it, so RemoveCurrentDialog can re-show it
	/// later. It neither touches the main panel nor raises dialogLaunchedEvent.
	/// </summary>
	public GameObject AddDialog(GameObject dialogPrefab) {
		if(dialogList.Count > 0) {
			GameObject top = (GameObject)dialogList[dialogList.Count - 1];
			top.SetActive(false);
		}
		GameObject dialogObject = NGUITools.AddChild(GameObject.Find ("BuildingPanel"), dialogPrefab);
		dialogList.Add(dialogObject);
		return dialogObject;
	}
	
	public void RemoveCurrentDialog() {
		Log("TownUIManager::RemoveCurrentDialog");
		// listCount drops after the pop, so the second check sees the new size. With 3 open, the
		// third is destroyed and the second re-activated.
		int listCount = dialogList.Count;
		Log ("TownUIManager::RemoveCurrentDialog - count is " + listCount);
		// On an empty stack nothing is destroyed, yet the close event still fires and the main
		// panel is shown.
		if(listCount > 0) {
			GameObject dialog = (GameObject)dialogList[listCount - 1];
			dialogList.Remove(dialog);
			Destroy (dialog);
			listCount--;
		}
		// When dialogs remain, the new top is re-shown. When the stack is empty, the OSD returns
		// and any listener hears dialogClosedEvent.
		if(listCount > 0) {
			Log("TownUIManager::RemoveCurrentDialog - Still have " + listCount + " dialogs");
			GameObject dialog = (GameObject)dialogList[listCount - 1];
			dialog.SetActive(true);
		} else {
			if(dialogClosedEvent != null) {
				Log("TownUIManager::RemoveCurrentDialog - Close dialog");
				dialogClosedEvent();
			}
			ShowMainOSD();
		}
	}

	private void HideMainOSD() {
		mainPanel.SetActive (false);
	}
	private void ShowMainOSD() {
		mainPanel.SetActive (true);
	}

	/// <summary>
	/// Skips raising the event when nothing is subscribed.
	/// </summary>
	private void TriggerDialogLaunched() {
		if(dialogLaunchedEvent != null) {
			dialogLaunchedEvent();
		}
	}
}
