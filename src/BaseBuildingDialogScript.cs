/*
 * Shows a popup for one town building, picked by blockId, and sends its upgrade, downgrade and
 * instant-build actions to the town game server. Awake checks the references set in the editor,
 * sets up the GUI base state, and wires the downgrade button and a close collider the size of the
 * screen. Start then lays out the element table and pins its buttons to the right edge. Derived
 * dialogs add rows through AddCustomElement. The instant-other row follows the building queue
 * through a TownDataChanged subscription, which OnDestroy removes.
 */
using UnityEngine;
using System.Collections;
public class BaseBuildingDialogScript : Popup {

	
	public UILabel mainLabel;
	public UILabel descriptionLabel;
	public ButtonInitScript closeCollider; //should disable close button on base template
	
	public 	UITable	dialogElementsList; //public so that derived dialogs can find the table
	public 	UISlicedSprite	descriptionBackground; 
	public	UISlicedSprite	dialogBackground;
	public	ButtonInitScript downgradeButton;
	public 	GameObject 	UpgradeDialogPrefab; //requires access to a prefab; defined in editor at prefab level
	public 	GameObject 	InstantDialogPrefab; //^^
	public	GameObject	InstantOtherPrefab;
	
	public	GameObject	mainDialogElements;

	
	public	string			buildingName = string.Empty;
	public	string			descriptionText = string.Empty;
	public	string			upgradeDescription = string.Empty;
	private	string			rndLabelText = string.Empty;
	public 	string			extraInfoLabelText = string.Empty;
	
	
	public 	ushort	blockId;
	public	ushort	buildingLevel;
	public	ushort	buildingType;
	public	uint	timeAtReady;
	public	uint	instantCost;
	
	public	BuildingProductionBase	buildingProduct;
	public	BuildingProductionBase	buildingProductQueue;
	
	/// <summary>
	/// Non-null only while the instant-other row exists, so it doubles as a flag for that row being
	/// shown.
	/// </summary>
	protected TownGameServer.TownDataUpdatedEventHandler townDataChangedEvent;
	protected Definitions			definitions;
	protected	ConstructionCosts.BuildingCost upgradeCost;
//===================================================================================
//===================================================================================
	private ButtonInitScript upgrButton; //control availability of upgrade button depending on queue and instant event
	private GameObject instantOtherElement; //instant element shown while the building queue is not empty

	public delegate GameObject ShowCustomDialog(int dialogId);
	public event ShowCustomDialog customDialogEvent;
//===================================================================================
	private void Awake() {
		Log("BaseBuildingDialogScript::Awake - Using template dialog");
		BaseDialogInit();
	}
//===================================================================================
	private void Start() {
		dialogElementsList.Reposition();
		RepositionButtons();
	}
//===================================================================================
protected virtual void BaseDialogInit() {
	// These checks only log and let setup go on, so a missing reference shows up later as a
	// failure where it is used.
	if( mainLabel == null ) {
		LogWarning("BaseBuildingDialogScript::BaseDialogInit - Main label is NULL!");
	}
	
	if( mainDialogElements == null ) {
		LogWarning("BaseBuildingDialogScript::BaseDialogInit - mainDialogElements is null!");
	}
	
	if( closeCollider == null ) {
		LogWarning("BaseBuildingDialogScript::BaseDialogInit - CloseCollider is null!");
	}
	
	if( dialogElementsList == null ) {
		LogWarning("BaseBuildingDialogScript::BaseDialogInit - Element table is null!");
	}
	
	// Both base GUI inits run before gameEngine is read on the next step.
	GuiCoreInit();
	GuiTownViewInit();
	definitions = gameEngine.GetComponent<Definitions>();
	
	// This button is used without a null check, so every prefab of this dialog needs it set.
	downgradeButton.buttonLabel.text = Language.Get("%%BTN_DOWNGRADE");
	downgradeButton.buttonClickedEvent += DowngradeBuilding;
	
	if( closeCollider != null ) {	//close on area click default. can be edited to support focus area
		// The collider's scale is set to the screen's pixel size so it covers the whole view, and
		// any click that reaches it closes the dialog.
		closeCollider.gameObject.collider.transform.localScale = new Vector3(Screen.width, Screen.height, -1); //should be replaced with more appropriate logic later
		closeCollider.buttonClickedEvent += CloseButtonClicked;
	}
}

	private void OnDestroy() {
		// Without this step the server event would keep a delegate to a destroyed dialog and call
		// it on the next town update.
		if (townDataChangedEvent != null) {
			townGameServer.TownDataChanged -= townDataChangedEvent;
			townDataChangedEvent = null;
		} //unregister delegate before destroying the dialog
	}

//===================================================================================

	public GameObject AddCustomElement(GameObject customElement) {
		// The new row is parented under the table but not placed, so callers need
		// dialogElementsList.Reposition to lay it out.
		return NGUITools.AddChild (dialogElementsList.gameObject, customElement);
	}

//===================================================================================
	public void HideMainDialog() {
		mainDialogElements.SetActive(false);
	}
//===================================================================================
	public void ShowMainDialog() {
		mainDialogElements.SetActive(true);
	}
//===================================================================================
	public virtual void FinalizeDialog() {
		Log("BaseBuildingDialogScript::FinalizeDialog");
	}

//===================================================================================
	private void InitInstantOtherElement() {
	Log("BaseBuildingDialogScript::InitUpgradeElements");
		int queueSize = townGameServer.Queue().BuildingQueue().Count;
		if(queueSize > 0) {
			// When the handler already exists, repeated updates with a non-empty queue change
			// nothing, so only one row is ever created.
			if(townDataChangedEvent == null) {
				townDataChangedEvent = new TownGameServer.TownDataUpdatedEventHandler(InitInstantOtherElement);
				townGameServer.TownDataChanged += townDataChangedEvent;
				instantOtherElement = NGUITools.AddChild (dialogElementsList.gameObject, InstantOtherPrefab);
				instantOtherElement.GetComponent<NewBuildingInstant>().InitInstantBlock();
				// While the queue is busy, the upgrade button is shown only if OkToBuild allows
				// it.
				upgrButton.gameObject.SetActive(townGameServer.OkToBuild()); //toggle upgr button here based on instant >visual completion
			}
		} else {
			// When the queue drains, the subscription is removed and the row destroyed, then the
			// table is laid out again to close the gap.
			if(townDataChangedEvent != null) { //handle removal of the element
				townGameServer.TownDataChanged -= townDataChangedEvent;
				townDataChangedEvent = null;
				DestroyImmediate(instantOtherElement);
				dialogElementsList.Reposition();
			}
			// With an empty queue the upgrade button is always shown, even if no row was ever
			// added.
			upgrButton.gameObject.SetActive(true);
		}
	}
//===================================================================================
	private void RepositionButtons() {
	Log("BaseBuildingDialogScript::RepositionButtons");
		// Takes the buttons that are children of the table at this moment, so buttons added after
		// Start keep their own anchors.
		UIButton[] buttons = dialogElementsList.GetComponentsInChildren<UIButton>(); //get all the UIButton components of the dialogElementsList
	
		foreach (UIButton button in buttons) { //iterate all of the UIButtons>>
			UIAnchor buttonAnchor = button.GetComponent<UIAnchor>(); //anchor has to be added if non-existent
		
			if (buttonAnchor == null) {
				buttonAnchor = button.gameObject.AddComponent<UIAnchor>();
			}
			buttonAnchor.widgetContainer = dialogBackground; //anchor to background instead of central slice
			buttonAnchor.side = UIAnchor.Side.Right; //make sure all of them are on the right edge
			// X offset −0.12 moves each button left by 12% of the background width from its right
			// edge; the Y offset is 0.
			buttonAnchor.relativeOffset = new Vector2(-0.12f, 0.00f); //make them look nice ^_^
		}
	}
	
//======================================
	protected void InstantBuild(int buttonId) {
		Log("BaseBuildingDialogScript::InstantBuild - button pressed " + buttonId );
		townGameServer.InstantBuildingAt(blockId);
		CloseDialog();
	}

//======================================
	protected void UpgradeBuilding(int buttonId) {

		LogError("BaseBuildingDialogScript::UpgradeBuilding");
		// The second argument is true when the building queue has at least one entry, e.g. false
		// with a count of 0.
		townGameServer.UpgradeBuildingAt(blockId, (townGameServer.Queue().BuildingQueue().Count > 0 ) ); //build first block of pattern or whatever
		// Refreshes town resources after the request, presumably so their display shows the cost.
		townGameServer.UpdateTownResources();
	}

	protected void DowngradeBuilding(int btn) {
		LogError("BaseBuildingDialogScript::DowngradeBuilding");

		// Same queue test as the upgrade path; unlike instant build, the dialog stays open.
		townGameServer.DowngradeBuildingAt(blockId, (townGameServer.Queue().BuildingQueue().Count>0));
		townGameServer.UpdateTownResources();
	}

//======================================
	protected void CloseButtonClicked(int buttonId) {
		Log("BaseBuildingDialogScript::CloseButtonClicked");
		CloseDialog();
	}
	
//======================================
	public override void CloseDialog() {
		Log("BaseBuildingDialogScript::CloseDialog - Default implementation");
		// The dialog is hidden and removed from the UI manager only when a manager exists;
		// otherwise it stays visible and an error is logged.
		if(townUIManager != null) {
		visibility = false;
		thisObject.SetActive(visibility);
			townUIManager.RemoveGuiObject();
		} else {
			LogError("BaseBuildingDialogScript::CloseDialog - townUIManager was null");
		}
	}
//======================================
	protected bool CanDowngrade() {
		// Asks the server for the current details of blockId each time, rather than using the
		// fields cached on this dialog.
		return townGameServer.GetBuildingDetails(blockId).CanDowngrade();	
	}
//======================================
}
