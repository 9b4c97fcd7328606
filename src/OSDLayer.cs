/*
 * Draws an immediate-mode GUI overlay whose panels depend on the current view. OnGUI first applies
 * a set of visibility flags once per view-state change, then draws each enabled panel in a fixed
 * order, and draws an error dialog on top while the server reports an error id. Clicking a town
 * building calls InitBuildingOptions to record that building, and BuildingOptionsOSD then offers
 * upgrade or production choices for it. SetZoomInTarget records a camera zoom behaviour that
 * ZoomOut later reverses, which also closes the building panel.
 */
using UnityEngine;

public class OSDLayer : GameBaseObject {

	public GUISkin skin1;
	private int xGridSpace = 100;
	/// <summary>
	/// Vertical step between rows in the drawn panels; each control adds it to the running row
	/// before drawing, so the first label sits at y = 20.
	/// </summary>
	private int yGridSpace = 20;
	/// <summary>
	/// Public; WorldTileOSD prints clickedX and clickedY in its title.
	/// </summary>
	public int clickedX;
	public int clickedY;
	public bool showResourceOSD = true;
	public bool showCoordinateOSD = true;
	public bool showViewSwitchOSD = true;
	public bool showBuildingOptionsOSD = false;
	public bool showRDOSD = true;
	public bool showQuickLoginOSD = true;
	public bool showSlotsOSD = false;
	public bool showArmyUnits = true;
	public bool showOSDSelector = true;
	public bool showCountdownOSD = true;
	public bool showWorldTileOSD = false;

	public string xCoordinateText = string.Empty;
	public string yCoordinateText = string.Empty;
	public int buildingType;
	public int buildingSlot;
	public int buildingLevel;
	public int sameBuildingCount;
	/// <summary>
	/// Index into the building's product list, or -1 when nothing is chosen; any value of 0 or more
	/// takes priority over the upgrade screen in BuildingOptionsOSD.
	/// </summary>
	private int itemSelected = -1;
	/// <summary>
	/// Set to true only after GetBuildingCosts returned a cost, which upgradeCost then holds; the
	/// upgrade screen reads upgradeCost with no null check, so the two must change together.
	/// </summary>
	private bool upgrading = false;
	private ConstructionCosts.BuildingCost upgradeCost = null;
	public ViewStates.ViewState viewState;
	string serverStatus = string.Empty;
	private GameEngine gameEngine;
	private Definitions defs;
	private TownGameServer townGameServer;
	private LandscapeController landscape;
	private BuildingBehavior buildingBehavior;
	private ServerConnector server;
	private GameEngineLib.SharedConstants sharedConstants;
	private WorldMapEngine worldMapEngine;
	private bool loggedIn = false;
	private int currentServerSpeed = 1;
	private int barrackCount;
	private int towerCount;
	private ZoomInBehaviour zoomInTarget = null;
	private bool zoomingIn = false;

	/// <summary>
	/// Cached text for the current server.lastErrorId; empty means it has not been looked up yet.
	/// </summary>
	private string errorDefinition = string.Empty;

	/// <summary>
	/// Needs an object tagged GameEngine that carries Definitions and ServerConnector, plus a
	/// ViewState and a WorldMapEngine on this same object.
	/// </summary>
	void Awake () {
		gameEngine = GameObject.FindGameObjectWithTag ("GameEngine").GetComponent<GameEngine> ();
		defs = gameEngine.GetComponent<Definitions>();
		server = gameEngine.GetComponent<ServerConnector>();
		viewState = gameObject.GetComponent<ViewStates.ViewState>();
		worldMapEngine = GetComponent<WorldMapEngine>();			
	}	
	
	void Update(){
		serverStatus = gameEngine.serverConnectionStatus;
	}
	
	void OnGUI() {
		GUI.skin = skin1;

		// The flags are applied only on the frame a change is flagged, so code such as
		// InitBuildingOptions or ZoomOut can toggle panels afterwards without being overwritten
		// until the next change.
		if(viewState.stateChanged){
			switch(viewState.state){
				case ViewStates.viewStates.loginView:
					showResourceOSD = false;
					showCoordinateOSD = false;
					showViewSwitchOSD = false;
					showRDOSD = false;
					showQuickLoginOSD = false;
					showBuildingOptionsOSD = false;
					showSlotsOSD = false;
					showArmyUnits = false;
					showOSDSelector = false;
					showCountdownOSD = false;
					showWorldTileOSD = false;
					break;
				
				case ViewStates.viewStates.homeTownView:
					showResourceOSD = true;
					showCoordinateOSD = false;
					showViewSwitchOSD = true;
					showRDOSD = false;
					showQuickLoginOSD = false;
					showBuildingOptionsOSD = false;
					showSlotsOSD = false;
					showArmyUnits = true;
					showOSDSelector = true;
					showCountdownOSD = true;
					showWorldTileOSD = false;
					// The town views look up the Landscape components here because the building
					// panel and CountBuildingsInTown read landscape, and the upgrade button reads
					// townGameServer.
					townGameServer = GameObject.FindGameObjectWithTag ("Landscape").GetComponent<TownGameServer>();
					landscape = GameObject.FindGameObjectWithTag ("Landscape").GetComponent<LandscapeController>();
					break;
				
				case ViewStates.viewStates.otherTownView:
				    showResourceOSD = false;
				    showCoordinateOSD = false;
				    showViewSwitchOSD = true;
				    showRDOSD = false;
				    showQuickLoginOSD = false;
				    showBuildingOptionsOSD = false;
				    showSlotsOSD = false;
				    showArmyUnits = false;
				    showOSDSelector = true;
				    showCountdownOSD = true;
				    showWorldTileOSD = false;
			    	townGameServer = GameObject.FindGameObjectWithTag ("Landscape").GetComponent<TownGameServer>();
			    	landscape = GameObject.FindGameObjectWithTag ("Landscape").GetComponent<LandscapeController>();
				    break;
			    
			    // This case fetches no Landscape components and relies on the references found
			    // when a town view was last entered.
			    case ViewStates.viewStates.townBuildingView:
					Log("OSDLayer::ViewStateChanged - TownBuildingView");
					showResourceOSD = true;
					showCoordinateOSD = false;
					showViewSwitchOSD = false;
					showRDOSD = false;
					showQuickLoginOSD = false;
					showBuildingOptionsOSD = true;
					showSlotsOSD = false;
					showArmyUnits = false;
					showOSDSelector = true;
					showCountdownOSD = false;
					showWorldTileOSD = false;
					break;

				case ViewStates.viewStates.worldView :
					showResourceOSD = false;
					showCoordinateOSD = true;
					showViewSwitchOSD = true;
					showRDOSD = false;
					showQuickLoginOSD = false;
					showBuildingOptionsOSD = false;
					showSlotsOSD = false;
					showArmyUnits = false;
					showOSDSelector = true;
					showCountdownOSD = false;
					showWorldTileOSD = false;
					break;

				default:
					break;
			}
			viewState.stateChanged = false;
		}

		// Later GUI calls are drawn over earlier ones, so the error dialog, drawn last, covers
		// every panel.
		if(showOSDSelector){
			OSDSelector();
		}
		
		if(showQuickLoginOSD){
			QuickLoginOSD();
		}
		
		if(showResourceOSD){
			ResourceOSD();
		}

		if(showCoordinateOSD){
			CoordinateOSD();
		}

		if(showViewSwitchOSD){
			ViewSwitchOSD();
		}

		if(showBuildingOptionsOSD){
			BuildingOptionsOSD();
		}
		
		if (showSlotsOSD){
			SlotsOSD();
		}
		
		if(showArmyUnits){
			ArmyOSD();
		}
		
		if(showCountdownOSD){
			CountdownOSD();
		}

		if(showWorldTileOSD){
			WorldTileOSD();
		}
		
		// The definition is looked up once per error and reused on later frames. For example, with
		// lastErrorId 5 the first frame fetches the text and every later frame redraws it until OK
		// is pressed.
		if(server.lastErrorId > 0 ){
			if(errorDefinition == string.Empty){
				errorDefinition = defs.ErrorDefinition(server.lastErrorId);
			}
			ErrorDialog();
		}
	}

	private void ErrorDialog(){
		// The group's top-left corner, not its centre, is placed at the screen centre.
		GUI.BeginGroup(new Rect(Screen.width/2, Screen.height/2,300,100));
		GUI.Box(new Rect(0,0,300,50), string.Empty);
		GUI.Label(new Rect(10,5,200,30),string.Format("Error : " + server.lastErrorId + ", " + errorDefinition));
		if( GUI.Button(new Rect(100,25,35,20),"OK")){ 
			// Setting the id to 0 stops OnGUI from drawing the dialog. Clearing the text makes the
			// next error look up its own definition.
			server.lastErrorId = 0;
			errorDefinition = string.Empty;
		}
		GUI.EndGroup();
	}


	
	private void CoordinateOSD(){
	}

	private void OSDSelector(){
	}
	
	private void SlotsOSD(){
	}
	
	private void CountdownOSD(){
	}
	
	private void ArmyOSD(){	
	}
	
	private void ResourceOSD(){
	}
	
	private void ViewSwitchOSD(){
	}
	
	private void QuickLoginOSD(){
	}
	
	/// <summary>
	/// Copies the clicked block's slot, level and type into the fields the panel shows, then counts
	/// buildings of type 2 and type 1 into barrackCount and towerCount. BuildingOptionsOSD fetches
	/// the building for buildingSlot again on every draw.
	/// </summary>
	public void InitBuildingOptions( BuildingBehavior slotInfo ){
		buildingBehavior = slotInfo;
		buildingSlot = buildingBehavior.blockIdNumber;
		buildingLevel = buildingBehavior.BuildingLevel();
		buildingType = buildingBehavior.BuildingType();
		barrackCount = CountBuildingsInTown( 2 );
		towerCount = CountBuildingsInTown( 1 );
		showBuildingOptionsOSD = true;
	}


	/// <summary>
	/// Counts the buildings in town for one type, and stores it into sameBuildingCount
	/// </summary>
	/// <param name="type">BuildingType</param>
	private int CountBuildingsInTown( int type ){
		// Scans every block from 0 to BuildingCount() - 1 and compares its type. For example,
		// blocks of types 2, 1 and 2 give 2 for type 2. The result also stays in
		// sameBuildingCount, so after InitBuildingOptions that field holds the type 1 count.
		sameBuildingCount = 0;
		
		landscape = GameObject.FindGameObjectWithTag("Landscape").GetComponent<LandscapeController>();
		
		int count = landscape.BuildingCount();
		
		for(int i = 0; i < count; i++){
			buildingBehavior = landscape.BuildingBlockAt(i).GetComponent<BuildingBehavior>();
			if( buildingBehavior.BuildingType() == type ){
				sameBuildingCount++;
			}
		}
		return sameBuildingCount;
	}

	/// <summary>
	/// Shows one of three screens. A selected product has priority, then the upgrade confirmation,
	/// then the default list. Row positions build up as controls are added: on the upgrade screen
	/// the header is at 20, name 40, description 60, cost title 130, the five resources at 150 to
	/// 230, build time 270, Upgrade 330 and Cancel 380, which ends at 420 inside the 620-high box.
	/// </summary>
	private void BuildingOptionsOSD(){
		bool upgradePressed = false;
		
		// Row counter
		int row = 0;

		int yHeight = 40;
		int buttonWidth = 320;

		if( zoomingIn ){
			// User should not be able to click anything if we're zooming
			return;
		}

		// The group is anchored 360 px from the right edge and one eighth of the way down the
		// screen; every rectangle inside it is relative to the group.
		GUI.BeginGroup(new Rect(Screen.width - 360, Screen.height/8, 350, 630));
		
		// The Box
		GUI.Box( new Rect(10, 0, 340, 620), string.Empty );

		GUI.Label( new Rect(20, row+=yGridSpace, 320, 60), string.Format("Block ID:  {0} Level: {1} Type: {2}", buildingSlot, buildingLevel, buildingType));
		
		// The building is allready built
		buildingBehavior = landscape.BuildingBlockAt( buildingSlot ).GetComponent<BuildingBehavior>();
		
		// This needs landscape to be set and a block to exist at buildingSlot on every frame the
		// panel is open.
		BuildingDetails bd = buildingBehavior.Details();
		
		if(itemSelected >= 0){
			ConstructionCosts.BuildingCost cost = bd.productions.productList[itemSelected].neededResources;
			
			// A product without a cost cannot be shown, so the selection is dropped and the view
			// zooms out.
			if(cost == null){
				Log("No needed resources!");
				ZoomOut();
				itemSelected = -1;
			}else{
				int spacer = 50;
				GUI.Label( new Rect(20, row+=yGridSpace, 320, 60), string.Format(bd.productions.productList[itemSelected].name));
				GUI.Label( new Rect(20, row+=yGridSpace, 320, 60), string.Format("Description:  " + bd.productions.productList[itemSelected].details ));

				GUI.Label( new Rect(spacer, row+=(yGridSpace+50), 320, 60), string.Format("Building costs: "));
				GUI.Label( new Rect(spacer, row+=yGridSpace, 320, 60), string.Format("Gold: " + cost.cost_gold));
				GUI.Label( new Rect(spacer, row+=yGridSpace, 320, 60), string.Format("Food: " + cost.cost_food));
				GUI.Label( new Rect(spacer, row+=yGridSpace, 320, 60), string.Format("Iron: " + cost.cost_iron));
				GUI.Label( new Rect(spacer, row+=yGridSpace, 320, 60), string.Format("Lumber: " + cost.cost_lumber));
				GUI.Label( new Rect(spacer, row+=yGridSpace, 320, 60), string.Format("Stone: " + cost.cost_stone));
				
				GUI.Label( new Rect(spacer, row+=(yGridSpace+20), 320, 60), string.Format("Time to build: " + cost.time_to_ready));
				// Build zooms out, which closes the panel only when a zoom target is set, and
				// clears the selection. Cancel below only clears the selection and returns to the
				// default screen.
				if( GUI.Button( new Rect(20, row+=(yGridSpace+yHeight), buttonWidth, yHeight), "Build" ) ){
					ZoomOut();
					itemSelected = -1;
				}

				if( GUI.Button( new Rect(20, row+=(yGridSpace+yHeight-10), buttonWidth, yHeight), "Cancel" ) ){
					itemSelected = -1;
				}
			}
			
		}else if( upgrading ){
			int spacer = 50;
			GUI.Label( new Rect(20, row+=yGridSpace, 320, 60), string.Format(bd.buildingName));
			GUI.Label( new Rect(20, row+=yGridSpace, 320, 60), string.Format("Description:  " + bd.description ));

			GUI.Label( new Rect(spacer, row+=(yGridSpace+50), 320, 60), string.Format("Upgrade to level " + (buildingLevel+1) + " costs: "));
			GUI.Label( new Rect(spacer, row+=yGridSpace, 320, 60), string.Format("Gold: " + upgradeCost.cost_gold));
			GUI.Label( new Rect(spacer, row+=yGridSpace, 320, 60), string.Format("Food: " + upgradeCost.cost_food));
			GUI.Label( new Rect(spacer, row+=yGridSpace, 320, 60), string.Format("Iron: " + upgradeCost.cost_iron));
			GUI.Label( new Rect(spacer, row+=yGridSpace, 320, 60), string.Format("Lumber: " + upgradeCost.cost_lumber));
			GUI.Label( new Rect(spacer, row+=yGridSpace, 320, 60), string.Format("Stone: " + upgradeCost.cost_stone));
			
			GUI.Label( new Rect(spacer, row+=(yGridSpace+20), 320, 60), string.Format("Time to build: " + upgradeCost.time_to_ready));
			
			// The upgrade is only flagged here and started after the branches, once the panel has
			// finished drawing this frame.
			if( GUI.Button( new Rect(20, row+=(yGridSpace+yHeight), buttonWidth, yHeight), "Upgrade" ) ){
				upgradePressed = true;
				upgradeCost = null;
				upgrading = false;
				ZoomOut();
			}
			if( GUI.Button( new Rect(20, row+=(yGridSpace+yHeight - 10), buttonWidth, yHeight), "Cancel" ) ){
				upgrading = false;
			}
			
		}else{
			
			GUI.Label( new Rect(20, row+=yGridSpace, 320, 60), string.Format(bd.buildingName));
			GUI.Label( new Rect(20, row+=yGridSpace, 320, 60), string.Format("Description:  " + bd.description ));
		
			// Upgrading existing
			if( buildingType > 0 && buildingLevel > 0 ){
				if( GUI.Button( new Rect(20, row+=(yGridSpace+yHeight-10), buttonWidth, yHeight), "Upgrade to level " + (buildingLevel + 1) ) ){
					upgradeCost = townGameServer.GetBuildingCosts( (ushort) buildingType, (ushort)(buildingLevel+1) );
					if( upgradeCost != null){
						upgrading = true;
					}else{
						LogError("Upgrade cost not found!");
						ZoomOut();
					}
				}
			}

			// Available buildables list
			
			BuildingDetails.GuiButtons[] buttons = new BuildingDetails.GuiButtons[0];
			// Enabled entries are drawn as buttons whose index becomes itemSelected, and disabled
			// ones as plain labels.
			for(int i = 0; i < buttons.Length; i++ ){
				
				if( buttons[i].enabled ){
					if( GUI.Button( new Rect(20, row+=(yGridSpace+yHeight-10), buttonWidth, yHeight), buttons[i].labelText ) ){
						
						itemSelected = i;
						Log("Selected item is " + itemSelected);
					}
				}else{
					GUI.Label( new Rect(20, row+=(yGridSpace+yHeight), buttonWidth, yHeight), buttons[i].labelText );
				}
			}
			
			// Cancel hides the panel directly, because ZoomOut hides it only when a zoom target is
			// set.
			if( GUI.Button( new Rect(20, row+=(yGridSpace+yHeight), buttonWidth, yHeight), "Cancel" ) ){
				Log("Building start procedure canceled");
				showBuildingOptionsOSD = false;
				ZoomOut();
			}

		}
		
		// Does the upgrading now
		if(upgradePressed){
			// Start the upgrading in server & server gui
			buildingBehavior.InitBuilding();
			Log("Building started, build: ID: " + buildingBehavior.BuildingType());
			// This is hidden here for the same reason: ZoomOut may have had no target.
			showBuildingOptionsOSD = false;
		}
	
		// Every path that called BeginGroup reaches this line; the zooming early return happens
		// before BeginGroup, so the groups stay balanced.
		GUI.EndGroup();
	}

	private void WorldTileOSD(){
		
		// Row counter
		int row = 0;
		
		
		GUI.BeginGroup(new Rect(Screen.width - 410, Screen.height/8, 400, 680));
		
		// The Box
		GUI.Box( new Rect(10, 0, 400, 680), string.Empty );
		
		GUI.Label( new Rect(20, row+=yGridSpace, 320, 60), string.Format("World tile menu at (" + clickedX + "," + clickedY + ")"));
		
		GUI.EndGroup();
	}

	/// <summary>
	/// Without a target this does nothing. With one, it hides the building panel, zooms the target
	/// out, disables it and drops the reference, so a second call has no effect.
	/// </summary>
	public void ZoomOut(){
		if( zoomInTarget != null ){
			// Close OSD
			showBuildingOptionsOSD = false;
			
			zoomInTarget.ZoomOut();
			zoomInTarget.enabled = false;
			zoomInTarget = null;
		}
	}


	/// <summary>
	/// Replacing a target does not zoom the previous one out.
	/// </summary>
	public void SetZoomInTarget( ZoomInBehaviour target ){
		zoomInTarget = target;
	}
}
