/*
 * Manages the town screen's dialog stack and the bottom on-screen display (OSD) panels. Dialogs
 * are created under the UI root panels and tracked in the list taken from the UI manager in Awake.
 * Stacking calls hide the current top dialog before pushing a new one, and RemoveCurrentDialog
 * pops the top and re-activates the one beneath. The OSD is hidden for dialogs, other camera
 * states or warcaster control, and shown again once these end. Start must run before any dialog is
 * launched, because it resolves the panels.
 */
using System.Collections;
using UnityEngine;

public class TownUIManager : GameBaseObject {

	public delegate void DialogClosed();
	public event DialogClosed dialogClosedEvent;
	
	public delegate void DialogLaunched();
	public event DialogLaunched dialogLaunchedEvent;
	
	public UIManager uiManagerInstance;
	
	//world map, building and action GUIs
	public GameObject newBuildingDialog;
	public GameObject buildingDialog;
	
	// Grid GUIs
	public GameObject heroDetailsDialog;
	public GameObject classBarrackDialog;
	public GameObject garrisonDialog;
	
	public UIPanel buildingPanel;
	
	/// <summary>
	/// Dialog stack: index 0 is the base dialog and the last element is the visible top.
	/// </summary>
	private ArrayList dialogList;
	public UIRootPanels uiRootPanels;
	
	// Resource bar popups
	private ResourcesOSDScript resourceDetails;
	private GlobalResourceOSD globalResourceDetails;

	public GameObject coalitionPageDialogPrefab;
	private GameObject coalitionPageInstance;

	/// <summary>
	/// Each subscription made here is undone in OnDestroy; the zoom camera is optional, so its
	/// handler is attached only when a tagged object exists.
	/// </summary>
	void Awake()
	{ 
		uiManagerInstance = GameEngine.Instance().uiManager;
		dialogList = uiManagerInstance.DialogList();
		
		GameObject zoomInCameraObject = GameObject.FindGameObjectWithTag("ZoomInCamera");
		if(zoomInCameraObject != null) {
			zoomInCameraObject.GetComponent<ZoomInBehaviour>().cameraStateChangedEvent += HandlecameraStateChangedEvent;
		}
		
		GameEngine.Instance().warcasterControlModeChangedEvent += WarcasterControlChanged;
	}

	/// <summary>
	/// Taking control of the warcaster hides the three top panels and the OSD; releasing control
	/// restores them.
	/// </summary>
	void WarcasterControlChanged() {
		if(!GameEngine.warcasterUnderControl) {
			uiRootPanels.topLeftPanel.SetActive(true);
			uiRootPanels.topPanel.SetActive(true);
			uiRootPanels.topRightPanel.SetActive(true);
			
			ShowMainOSD();
		} else {
			uiRootPanels.topLeftPanel.SetActive(false);
			uiRootPanels.topPanel.SetActive(false);
			uiRootPanels.topRightPanel.SetActive(false);
			
			HideMainOSD();
		}
		
	}
	
	void OnDestroy() {
		GameObject zoomInCameraObject = GameObject.FindGameObjectWithTag("ZoomInCamera");
		if(zoomInCameraObject != null) {
			zoomInCameraObject.GetComponent<ZoomInBehaviour>().cameraStateChangedEvent -= HandlecameraStateChangedEvent;
		}
		
		// The engine may already be gone during teardown.
		if(GameEngine.Instance() != null) {
			GameEngine.Instance().warcasterControlModeChangedEvent -= WarcasterControlChanged;
		}
	}
	
	void HandlecameraStateChangedEvent(ZoomInBehaviour.CameraState state)
	{
		LogError("TownUIManager::HandlecameraStateChangedEvent - state: " + state);
		// Any state other than TownView hides the OSD, as does TownView while the warcaster is
		// controlled.
		if(state == ZoomInBehaviour.CameraState.TownView && !GameEngine.warcasterUnderControl) {
			ShowMainOSD();
		} else {
			HideMainOSD();
		}
	}

	/// <summary>
	/// The panels are also handed to the UI manager, and the resource popups are found inside the
	/// top panels so that HideMainOSD can close them.
	/// </summary>
	void Start ()
	{
		GameObject uiRoot = GameObject.FindGameObjectWithTag("UIRoot");
		
		uiRootPanels = uiRoot.GetComponent<UIRootPanels>();
		uiManagerInstance.uiRootPanels = uiRootPanels;
		
		resourceDetails = uiRootPanels.topRightPanel.transform.GetComponentInChildren<ResourcesOSDScript>();
		globalResourceDetails = uiRootPanels.topLeftPanel.transform.GetComponentInChildren<GlobalResourceOSD>();
	}
	
	public GameObject LaunchNewBuildingDialog(ushort blockId)
	{
		// Unlike LaunchBuildingDialog, existing dialogs are neither cleared nor hidden; the new
		// one is appended on top.
		GameObject newBuilding = NGUITools.AddChild(uiRootPanels.centerPanel, newBuildingDialog);
		NewBuildingDialogScript newBuildingScript = newBuilding.GetComponent<NewBuildingDialogScript>();
		
		newBuildingScript.blockId = blockId;
		
		dialogList.Add(newBuilding);
		
		TriggerDialogLaunched();
		
		Log("TownUIManager::LaunchBuildingDialog - buildingDialog is " + newBuilding);
		return newBuilding;
	}
	
	public GameObject LaunchBuildingDialog(GameObject dialogPrefab, bool useDefault = true)
	{
		// Only got space for one dialog
		if(dialogList.Count > 0) {
			ClearDialogs();
		}
		
		TriggerDialogLaunched();
		
		GameObject dialog = null;
		
		// When useDefault is true, dialogPrefab is ignored and the shared building dialog prefab
		// is used.
		if(useDefault) {
			dialog = NGUITools.AddChild(uiRootPanels.centerPanel, buildingDialog);
		} else {
			dialog = NGUITools.AddChild(uiRootPanels.centerPanel, dialogPrefab);
		}
		dialogList.Add(dialog);
		
		return dialog;
	}
	
	// Removes all the dialogs.
	public void RemoveGuiObject()
	{
		Log("TownUIManager::RemoveGuiObject");
		
		ClearDialogs();
		
		if(dialogClosedEvent != null) {
			dialogClosedEvent();
		}
		
		ShowMainOSD();
	}
	
	/// <summary>
	/// Recursively removes and destroys index 0 until the list is empty; with three dialogs it
	/// recurses three times and stops on the fourth, empty call.
	/// </summary>
	void ClearDialogs()
	{
		if(dialogList.Count > 0) {
			GameObject goDialog = (GameObject)dialogList[0];
			dialogList.Remove(goDialog);
			Destroy(goDialog);
			ClearDialogs();
		}
	}
	
	/// <summary>
	/// Deactivates the current top first, so only the newest dialog is visible.
	/// </summary>
	public GameObject AddDialog(GameObject dialogPrefab, bool hideOsd = false)
	{
		if(dialogList.Count > 0) {
			GameObject goDialog = (GameObject)dialogList[dialogList.Count - 1];
			goDialog.SetActive(false);
		}
		
		if(hideOsd) {
			HideMainOSD();
		}
		
		GameObject dialog = NGUITools.AddChild(uiRootPanels.centerPanel, dialogPrefab);
		dialogList.Add(dialog);	
		
		return dialog;
	}
	
	/// <summary>
	/// Keeps at most one dialog after the base: [base, sub] becomes [base, newSub]. Unlike
	/// AddDialog, earlier dialogs stay active.
	/// </summary>
	public GameObject AddSubDialog(GameObject dialogPrefab, bool hideOsd = false)
	{
		if(dialogList.Count > 1) {
			// If we have a sub-dialog, it's going to be in slot 1 in the list.
			Destroy((GameObject)dialogList[1]);
			dialogList.RemoveAt(1);
		}
		
		if(hideOsd) {
			HideMainOSD();
		}
		
		GameObject dialog = NGUITools.AddChild(uiRootPanels.centerPanel, dialogPrefab);
		dialogList.Add(dialog);	
		
		return dialog;
	}
	
	public void RemoveCurrentDialog()
	{
		Log("TownUIManager::RemoveCurrentDialog");
		
		int dialogCount = dialogList.Count;
		
		Log("TownUIManager::RemoveCurrentDialog - count is " + dialogCount);		
		
		// The count is decremented so that the next step sees the new top.
		if(dialogCount > 0) {
			GameObject goDialog = (GameObject)dialogList[dialogCount-1];
			dialogList.Remove(goDialog);
			Destroy(goDialog);
			dialogCount --;
		}
		
		// The remaining top was deactivated when the popped dialog was pushed, so it is
		// re-activated, and a building dialog also gets its action grid position reset.
		if(dialogCount > 0) {
			LogError("TownUIManager::RemoveCurrentDialog - Still have " + dialogCount + " dialogs");
			
			GameObject goDialog = (GameObject)dialogList[dialogCount-1];
			if(goDialog != null) {
				LogError("TownUIManager::RemoveCurrentDialog - dialog not null");
				goDialog.SetActive(true);
				
				BaseBuildingDialogScriptV2 bbDialog = goDialog.GetComponent<BaseBuildingDialogScriptV2>();
				if(bbDialog != null) {
					LogError("TownUIManager::RemoveCurrentDialog - bbDialog not null");
					bbDialog.ResetActionGridPosition();
				}
				
			}
		} else {
			// ShowMainOSD sits inside the listener check, so it runs only when the event has
			// subscribers.
			if(dialogClosedEvent != null) {
				Log("TownUIManager::RemoveCurrentDialog - Close dialog");
				dialogClosedEvent();
				
				ShowMainOSD();
			}
		}
		
		
	}
	
	/// <summary>
	/// Each reference is null-checked because event handlers subscribed in Awake can call this
	/// before Start has set them.
	/// </summary>
	void HideMainOSD()
	{	
		LogError("TownUIManager::HideMainOSD");
		if(uiRootPanels != null) {
			uiRootPanels.bottomLeftPanel.SetActive(false);
			uiRootPanels.bottomRightPanel.SetActive(false);
		}
		
		if(resourceDetails != null) {
			resourceDetails.CloseColliderClick(0);
		}
		
		if(globalResourceDetails != null) {
			globalResourceDetails.CloseColliderClicked(0);
		}
	}
	
	void ShowMainOSD()
	{
		LogError("TownUIManager::ShowMainOSD");
		
		
		// While the warcaster is controlled, every request to show the OSD is ignored.
		if(GameEngine.warcasterUnderControl) {
			return;
		}
		
		uiRootPanels.bottomLeftPanel.SetActive(true);
		uiRootPanels.bottomRightPanel.SetActive(true);
	}
	
	void TriggerDialogLaunched()
	{
		if(dialogLaunchedEvent != null) {
			dialogLaunchedEvent();
		}
	}
	
	/// <summary>
	/// Uses the same push pattern as AddDialog, then configures the dialog with the grid, the
	/// recruit flag and the selected hero.
	/// </summary>
	public HeroRecruitDialogScript LaunchHeroDetailDialog(bool isRecruiting, int selectedHero, string level, GameObject grid)
	{
		if(dialogList.Count > 0) {
			GameObject goDialog = (GameObject)dialogList[dialogList.Count - 1];
			goDialog.SetActive(false);
		}
		
		GameObject dialog = NGUITools.AddChild(uiRootPanels.centerPanel, heroDetailsDialog);
		dialogList.Add(dialog);	
		
		HeroRecruitDialogScript hrds = dialog.GetComponent<HeroRecruitDialogScript>();
		
		hrds.SetGrid(grid, true);
		hrds.isHeroRecruit = isRecruiting;
		hrds.HeroSelected(selectedHero, level);
		
		return hrds;
	}
	
	public ClassBarrackDialogScript LaunchClassBarrackDialog(GameObject grid)
	{
		if(dialogList.Count > 0) {
			GameObject goDialog = (GameObject)dialogList[dialogList.Count - 1];
			goDialog.SetActive(false);
		}
		
		GameObject dialog = NGUITools.AddChild(uiRootPanels.centerPanel, classBarrackDialog);
		dialogList.Add(dialog);	
		
		ClassBarrackDialogScript cbds = dialog.GetComponent<ClassBarrackDialogScript>();
		
		cbds.SetGrid(grid);
		
		return cbds;
	}
	
	public GarrisonDialogScript LaunchGarrisonDialog(GameObject grid)
	{
		if(dialogList.Count > 0) {
			GameObject goDialog = (GameObject)dialogList[dialogList.Count - 1];
			goDialog.SetActive(false);
		}
		
		GameObject dialog = NGUITools.AddChild(uiRootPanels.centerPanel, garrisonDialog);
		dialogList.Add(dialog);	
		
		GarrisonDialogScript gds = dialog.GetComponent<GarrisonDialogScript>();
		
		gds.SetGrid(grid);
		
		return gds;
	}

	/// <summary>
	/// Only one coalition page exists at a time, parented to the left panel, and it joins the stack
	/// only when created. After it is destroyed, Unity's null comparison makes the field test null,
	/// so a new page is built.
	/// </summary>
	public CoalitionPageManager LaunchCoalitionPage()
	{
		if(coalitionPageInstance == null) {
			coalitionPageInstance = NGUITools.AddChild(uiRootPanels.leftPanel, coalitionPageDialogPrefab);
			dialogList.Add(coalitionPageInstance);
		}

		return coalitionPageInstance.GetComponent<CoalitionPageManager>();
	}

	/// <summary>
	/// Removes whatever dialog is on top of the stack.
	/// </summary>
	public void RemoveCoalitionPage()
	{
		RemoveCurrentDialog();
	}
}
