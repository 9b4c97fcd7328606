/*
 * Shows a popup for a clicked map tile. Activate stores the tile and screen coordinates and the
 * hit collider, then calls Refresh, which places the popup and fills its labels. The text is
 * chosen by whether the collider is named "CityTower(Clone)", which marks a village; any other
 * collider counts as countryside. OnClick listens on NGUI's generic event handler, so it receives
 * every click. A click on the move-here button either opens the village's town view or launches
 * the army selector. Any click that hits a collider hides the popup and removes it. Activate must
 * run before Refresh or a button click, because both read _collider.
 */
using UnityEngine;

public class MapInfoPopupOSD : Popup {

	public UILabel labelTownStatus;
	public UIButton buttonMoveHere;
	public UILabel labelMoveHere;

	/// <summary>
	/// Screen-space shifts added to the click point so the popup is placed beside it.
	/// </summary>
	public int scrOffsetX = -30; // Popup should respect Mini-Map
	public int scrOffsetY = 60;

	int mapx;
	int mapy;
	int scrx;
	int scry;

	Collider _collider;

	// Use this for initialization
	void Start () {
		Debug.Log("Let's initialize MapInfoPopup!!");
		if(labelTownStatus == null)
		{
			Debug.LogError("labelTownStatus not assigned. Check the inspector!!", this);
		}	
		
		if(buttonMoveHere == null)
		{
			Debug.LogError("buttonMoveHere not assigned. Check the inspector!!", this);
		}

		if(labelMoveHere == null)
		{
			Debug.LogError("labelMoveHere not assigned. Check the inspector!!", this);
		}

		GuiCoreInit();
		
		if(gUIStateManager.state == ViewStates.viewStates.worldView)
		{
			GuiWorldViewInit(); 
		} else { 
			GuiTownViewInit();
			// Outside the world view, each town data change refreshes the popup using the
			// coordinates it already holds.
			townGameServer.TownDataChanged += Refresh;
		}

		visibility = true;
		thisObject.SetActive(visibility);

		UIEventListener.Get(UICamera.genericEventHandler).onClick += OnClick;
	}

	void OnDestroy ()
	{
		UIEventListener.Get(UICamera.genericEventHandler).onClick -= OnClick;

		// Mirrors Start: the town data handler was only added outside the world view, where
		// townGameServer was set.
		if(townGameServer != null) {
			townGameServer.TownDataChanged -= Refresh;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	void SetText(int x, int y)
	{
			if(_collider.name == "CityTower(Clone)") {
				labelMoveHere.text = Language.Get ("%%MENUITEM_SHOW_VILLAGE");
				labelTownStatus.text = Language.Get ("%%TITLE_VILLAGE") + " ("+x+"|"+y+")";
				labelTownStatus.text  += "\n" + Language.Get ("%%TITLE_POPULATION") + ": " + "!50!";
			} else {
				labelMoveHere.text = Language.Get ("%%MENUITEM_SEND_UNITS");
				labelTownStatus.text = Language.Get ("%%TITLE_COUNTRYSIDE") + " ("+x+"|"+y+")";
			}
	}
	void OnClick(GameObject obj) {

				// A click that hits no collider leaves the popup open.
				if(UICamera.lastHit.collider == null)
                {
                        return;
                }
		
		Log("Click: " + UICamera.lastHit.collider.name + "/" + buttonMoveHere.name);

		if(UICamera.lastHit.collider.name == buttonMoveHere.name) {
			if(_collider.name == "CityTower(Clone)") {
				visibility = false;
				thisObject.SetActive(visibility);
				gameEngine.GetTownDetails((ushort)mapx, (ushort)mapy, true);
				gameEngine.LoadTownView();
			} else {
			// The popup is removed right after this, but the army selector keeps a reference to
			// ArmySelectedForMove through this subscription.
			ArmyListSelectorOSD als = uiManager.LaunchArmySelector();
				als.armySelectedEvent += ArmySelectedForMove;
			}
		} 

		visibility = false;
		thisObject.SetActive(visibility);
		uiManager.RemoveGuiObject(gameObject);
	}

	void ArmySelectedForMove (int armyId)
	{
		Log("MapInfoPopupOSD::ArmySelectedForMove - " + armyId);

		uiManager.RemoveGuiObject(gameObject);
	}

	void Refresh() {
		visibility = true;

		// Unity UI hack: Evil NGUI position computing way
		transform.localPosition = new Vector3(scrx - Screen.width/2+scrOffsetX, scry - Screen.height/2+scrOffsetY, 0);

		SetText(mapx, mapy);
	}

	/// <summary>
	/// The screen coordinates must be in pixels measured from the bottom-left corner, as Refresh
	/// expects.
	/// </summary>
	public void Activate(int map_x, int map_y, int scr_x, int scr_y, Collider col) {

		mapx = map_x;
		mapy = map_y;

		scrx = scr_x;
		scry = scr_y;

		_collider = col;

		Refresh();
	}
}
