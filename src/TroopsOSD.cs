
/// <summary>
/// Shows the number of heroes in the HeroEngine list in labelTroops, and shows or hides its object
/// according to gUIStateManager.showTroopsOSD. Start runs GuiCoreInit and GuiTownViewInit before it
/// uses gUIStateManager, townGameServer and gameEngine. It subscribes Refresh to view and town-data
/// changes, and OnDestroy removes those same handlers.
/// </summary>
public class TroopsOSD : OSD {
	public UILabel labelTroops;

	// Troop Model
	private HeroEngine heroEngine;

	void Start ()
	{

		if (labelTroops == null) {
			UnityEngine.Debug.LogError("labelTroops not assigned. Check the inspector!!", this);
		}

		GuiCoreInit ();
		GuiTownViewInit ();

		gUIStateManager.GUIViewChanged += Refresh;
		townGameServer.TownDataChanged += Refresh;

		heroEngine = gameEngine.GetComponent<HeroEngine> ();

		Refresh ();
	}

	void OnDestroy() {
		gUIStateManager.GUIViewChanged -= Refresh;
		townGameServer.TownDataChanged -= Refresh;
	}
	
	// Update is called once per frame
	void Update () {

	}

	private void SetTroopsText() {
		int troopCount_ = heroEngine.HeroList().Count;

		labelTroops.text = string.Format("" + troopCount_);
	}

	private void Refresh() {
		if (gUIStateManager.showTroopsOSD) {
			visibility = true;
			SetTroopsText();
		} else {
			visibility = false;
		}
		
		thisObject.SetActive (visibility);
	}
}
