/*
 * Shows the name and owner of a town, its population and a city-browse control, and lets the
 * player step between their own cities. In a home or other town view it shows the town being
 * viewed, and in any other view it shows the player's own current town. The display is refreshed
 * on town data changes and on name updates for the displayed town. NextTown and PrevTown change
 * the label at once and schedule the real switch 0.4 s later, and each press cancels the pending
 * switch, so a quick run of presses ends in one switch to the last target. While a town UI dialog
 * is open, city browsing and the town list are blocked.
 */
using UnityEngine;

/// <summary>
/// Town title osd.
/// This script is attached to the TownTitleOSD game object to update its components to reflect the game state.
/// </summary>
public class TownTitleOSD : OSD {
	/// <summary>
	/// The assigned game object that displays the name of the town.
	/// </summary>
	public UILabel labelTownName;
	
	/// <summary>
	/// The assigned game object that displays the name of the player.
	/// </summary>
	public UILabel labelPlayerName;

    /// <summary>
    /// Filled only in town views and left empty in other views.
    /// </summary>
    public UILabel labelPopulation;

    /// <summary>
    /// Optional; each use checks it for null.
    /// </summary>
    public UISprite popIcon;

    /// <summary>
    /// Active only when the shown town belongs to the player and the player owns more than one
    /// city.
    /// </summary>
    public GameObject cityBrowseObject;
    /// <summary>
    /// Opened as a dialog when the title is clicked and the player owns more than one city.
    /// </summary>
    public GameObject townListPrefab;

    /// <summary>
    /// Set while a town UI dialog is open, which blocks NextTown, PrevTown and opening the town
    /// list.
    /// </summary>
    bool townsDisabled = false;

    /// <summary>
    /// The town chosen by NextTown or PrevTown and still waiting for its delayed switch; null means
    /// no step is pending, and it is cleared after each switch.
    /// </summary>
    TownInfo target = null;

    /// <summary>
    /// Decides which town SetName shows and which coordinates NameUpdated compares against.
    /// </summary>
    bool isTownView = true;

	private void Start()
	{
		if(labelTownName == null){
			LogError("TownTitleOSD::Start - labelTownName not assigned. Check the inspector!!");
		}
		
		if (labelPlayerName == null) {
			LogError ("TownTitleOSD::Start - labelPlayerName not assigned. Check the inspector!!");
		}
		
		GuiCoreInit();

        // Only the home and other town views count as town views; every other state takes the
        // world view path.
        isTownView = (gUIStateManager.state == ViewStates.viewStates.homeTownView 
            || gUIStateManager.state == ViewStates.viewStates.otherTownView);

        if (isTownView) {
			GuiTownViewInit();
			
			townGameServer.TownDataChanged				+= Refresh;

            // The dialog events come from the town server object, so they are hooked up only in
            // town views.
            townGameServer.GetComponent<TownUIManager>().dialogLaunchedEvent += DisableTowns;
            townGameServer.GetComponent<TownUIManager>().dialogClosedEvent += EnableTowns;
        }
		else {
			GuiWorldViewInit();
		}

        // Name updates are received in every view, unlike TownDataChanged.
        gameEngine.GetComponent<WorldTownEngine>().TownNameUpdated += NameUpdated;

        Refresh();
	}

    public void DisableTowns()
    {
        townsDisabled = true;
    }

    public void EnableTowns()
    {
        townsDisabled = false;
    }
	
	/// <summary>
	/// Raises the destroy event. Used to clear asynchronous events.
	/// </summary>
	private void OnDestroy()
	{
		// Each reference is checked so that teardown works whichever init path Start took.
		if (gUIStateManager != null) {
			gUIStateManager.GUIViewChanged 					-= Refresh;
		}
        if (townGameServer != null) {
            townGameServer.TownDataChanged 					-= Refresh;
        }
        if (gameEngine != null) {
            gameEngine.GetComponent<WorldTownEngine>().TownNameUpdated -= NameUpdated;
        }
	}

    private void OpenSettingsDialog(int buttonID)
    {
        Log("TownTitleOSD::OpenSettingsDialog");
    }
	
	private void NameUpdated(TownInfo info) {
		Log ("TownTitleOSD::NameUpdated - new name is " + info.name);

        // The view state is read again here, so the comparison below follows the current view.
        isTownView = (gUIStateManager.state == ViewStates.viewStates.homeTownView || gUIStateManager.state == ViewStates.viewStates.otherTownView);

        // Outside town views the labels follow the player's own current town, and inside them the
        // current town, which matches the town SetName would pick. Updates for any other town are
        // ignored.
        if (!isTownView) {

            if (info.townX == gameEngine.CurrentOwnX()
                && info.townY == gameEngine.CurrentOwnY()) {
                labelTownName.text = info.name;
                labelPlayerName.text = info.owner_name;
            }

        } else {

            if (info.townX == gameEngine.CurrentTownX()
                && info.townY == gameEngine.CurrentTownY()) {
                labelTownName.text = info.name;
                labelPlayerName.text = info.owner_name;
            }
        }
	}
	
	/// <summary>
	/// Sets the name.
	/// </summary>
	private void SetName() {
		// This placeholder is replaced in both branches below.
		TownInfo town = new TownInfo ();

        if (isTownView) {
            town = gameEngine.GetComponent<WorldTownEngine>().GetCurrentTown();
        } else {
            town = gameEngine.GetComponent<WorldTownEngine>().GetPlayerOwnedCurrentTown();
        }

		// Set the town name
		labelTownName.text = string.Format(town.name + "", 0, 0);
		
		// Player Name
		labelPlayerName.text = string.Format(town.owner_name + "", 0, 0);

        if (isTownView) {
            if (popIcon != null) {
                popIcon.gameObject.SetActive(true);
            }
            // Population comes from the town server's data, which this script reads only in town
            // views.
            labelPopulation.text = townGameServer.townData.population_count.ToString();
        } else {
            if (popIcon != null) {
                popIcon.gameObject.SetActive(false);
            }
            labelPopulation.text = string.Empty;
        }

        // If this is ours, we may have more than one city;
        if (town.ownerPlayerId == gameEngine.PlayerId()) {
            WorldTownEngine engine = gameEngine.GetComponent<WorldTownEngine>();
            // With exactly one owned city the browse control is hidden; with two or more it is
            // shown.
            cityBrowseObject.SetActive((engine.PlayerCities().Count > 1));
            
        } else {
            cityBrowseObject.SetActive(false);
        }
		
	}

    protected void Refresh()
    {
        Log("TownTitleOSD::Refresh");

        // Returns early when the base view references are missing, instead of dereferencing them.
        if (gUIStateManager == null || thisObject == null) {
            return;
        }

        if (gUIStateManager.showTitleOSD)
        {
            visibility = true;
            SetName();
        }
        else
        {
            visibility = false;
        }
        
        //Show / Hide GameObject
        thisObject.SetActive(visibility);
    }

    private void TownTitleClicked() {
        // In a non-town view with one city, a click centres the world map on the player's own town
        // and requests world tiles around it. With more than one city, in any view, it replaces
        // all dialogs with the town list unless browsing is blocked. In a town view with one city
        // the click does nothing.
        if (!isTownView && gameEngine.WorldTowns().PlayerCities().Count == 1) {
            WorldMapEngine engine = WorldMapEngine.Instance();
            if (engine != null) {
                engine.MoveCameraToLocation(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY(), false);
            }

            Vector2 origin = new Vector2(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
            gameEngine.CheckAndGetWorldTiles(origin, false);

        } else if (gameEngine.WorldTowns().PlayerCities().Count > 1 && !townsDisabled) {

            gameEngine.uiManager.ClearAllDialogs();
            gameEngine.uiManager.AddDialog(townListPrefab);
        }
    }

    public void NextTown() {
        this.LogError("TownTitle::NextTown");

        if (townsDisabled) {
            return;
        }

        // Both pending switches are cancelled, so only the most recent press schedules a switch.
        this.CancelInvoke("NextTownInvoke");
        this.CancelInvoke("PrevTownInvoke");

        TownInfo town = new TownInfo ();
        WorldTownEngine engine = gameEngine.GetComponent<WorldTownEngine>();
        // Starting from a pending target lets repeated presses chain: two Next presses within 0.4
        // s take two GetNextPlayerTownInfo steps but call SwitchCurrentTown once.
        if (target != null) {
            town = target;
        } else {
            town = engine.GetPlayerOwnedCurrentTown();
        }

        if (town.ownerPlayerId == gameEngine.PlayerId()) {
            target = engine.GetNextPlayerTownInfo(town);

            // When the step returns the same city index, no switch is scheduled and the label
            // stays as it is.
            if (town.playerCityIndex != target.playerCityIndex) {
                labelTownName.text = string.Format(target.name + "", 0, 0);

                this.Invoke("NextTownInvoke", 0.4f);
            }
        }
    }

    public void PrevTown() {
        this.LogError("TownTitle::PrevTown");

        if (townsDisabled) {
            return;
        }

        this.CancelInvoke("NextTownInvoke");
        this.CancelInvoke("PrevTownInvoke");

        TownInfo town = new TownInfo ();
        WorldTownEngine engine = gameEngine.GetComponent<WorldTownEngine>();
        if (target != null) {
            town = target;
        } else {
            town = engine.GetPlayerOwnedCurrentTown();
        }
        if (town.ownerPlayerId == gameEngine.PlayerId()) {
            // Mirrors NextTown, stepping backwards with GetPreviousPlayerTownInfo.
            target = engine.GetPreviousPlayerTownInfo(town);

            if (town.playerCityIndex != target.playerCityIndex) {
                labelTownName.text = string.Format(target.name + "", 0, 0);

                this.Invoke("PrevTownInvoke", 0.4f);
            }
        }
    }

    void NextTownInvoke() {
        this.LogError("TownTitleOSD::NextTownInvoke");

        TownInfo town = new TownInfo ();
        WorldTownEngine engine = gameEngine.GetComponent<WorldTownEngine>();
        // A pending target is switched to directly; without one, the method works out a single
        // step from the player's own current town.
        if (target != null) {
            engine.SwitchCurrentTown(target);
        } else {
            town = engine.GetPlayerOwnedCurrentTown();

            if (town.ownerPlayerId == gameEngine.PlayerId()) {
                target = engine.GetNextPlayerTownInfo(town);

                if (town.playerCityIndex != target.playerCityIndex) {
                    engine.SwitchCurrentTown(target);
                }
            }
        }
        // Clearing the target makes the next press start again from the engine's current own town.
        target = null;
    }

    void PrevTownInvoke() {
        this.LogError("TownTitleOSD::PrevTownInvoke");

        TownInfo town = new TownInfo ();
        WorldTownEngine engine = gameEngine.GetComponent<WorldTownEngine>();
        if (target != null) {
            engine.SwitchCurrentTown(target);
        } else {
            town = engine.GetPlayerOwnedCurrentTown();

            if (town.ownerPlayerId == gameEngine.PlayerId()) {
                target = engine.GetPreviousPlayerTownInfo(town);

                if (town.playerCityIndex != target.playerCityIndex) {
                    engine.SwitchCurrentTown(target);
                }
            }
        }
        target = null;
    }
}
