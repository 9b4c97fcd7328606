/*
 * Base for dialogs that picks and caches the scene objects and engine components they need. Init
 * reads gUIStateManager.state: worldView takes the world-map setup, and every other state takes
 * the town setup. Both setups fill gameServer, defs, gameTime and uiManager. Town setup also fills
 * townGameServer and townUIManager, while world setup fills worldMapClick, worldMapEngine and
 * worldUiManager, so the other view's fields keep whatever value they had. isWorldMap records
 * which setup ran. CloseDialog hands removal of the current dialog to the engine's UIManager.
 */
using UnityEngine;

public class Popup : GUICore
{
	protected TownUIManager 			townUIManager;
	protected TownGameServer			townGameServer;
	protected ServerConnector 			gameServer;
	protected Definitions 				defs;
	protected GameTime 					gameTime;
	protected WorldMapClick 			worldMapClick;
	protected ViewStates.viewStates 	UIstate;
	protected WorldMapEngine			worldMapEngine;
	protected UIManager					uiManager;
	protected WorldUIManager			worldUiManager;

	protected bool isWorldMap;

	public virtual void CloseDialog()
	{
		GameEngine.Instance().uiManager.RemoveCurrentDialog(true);
	}

	/// <summary>
	/// Subclasses must call this before using the references below.
	/// </summary>
	protected void Init()
	{
		if(gUIStateManager.state == ViewStates.viewStates.worldView)
		{
			GuiWorldViewInit();
		}
		else
		{
			GuiTownViewInit();
		}
	}

	protected void GuiTownViewInit()
	{
		isWorldMap 		= false;
		// townUIManager is read from the same object as TownGameServer, so the Landscape-tagged
		// object must carry both.
		townGameServer 	= GameObject.FindGameObjectWithTag("Landscape").GetComponent<TownGameServer>();
		townUIManager 	= townGameServer.GetComponent<TownUIManager>();
		
		gameServer 		= gameEngine.GetComponent<ServerConnector>();
		defs 			= gameEngine.GetComponent<Definitions>();
		gameTime 		= gameEngine.GetComponent<GameTime>();
		uiManager		= gameEngine.uiManager;

		// These checks only log, with this popup as context, and the method keeps going, so later
		// code can still meet null fields.
		if(townGameServer == null)
		{
			Debug.LogError("TownGameServer not found. Check the code!!", this);
		}
		if(gameServer == null)
		{
			Debug.LogError("ServerConnector not found. Check the code!!", this);
		}
		if(defs == null)
		{
			Debug.LogError("Definitions not found. Check the code!!", this);
		}
		if(gameTime == null)
		{
			Debug.LogError("GameTime not found. Check the code!!", this);
		}
		if(uiManager == null)
		{
			Debug.LogError("UIManager not found. Check the code!!", this);
		}
	}

	protected void GuiWorldViewInit()
	{
		isWorldMap = true;

		gameServer 		= gameEngine.GetComponent<ServerConnector>();
		defs 			= gameEngine.GetComponent<Definitions>();
		worldMapClick	= GameObject.Find("WorldMap").GetComponent<WorldMapClick>();
		worldMapEngine  = GameObject.Find("WorldMapEngine").GetComponent<WorldMapEngine>();
		gameTime 		= gameEngine.GetComponent<GameTime>();
		uiManager		= gameEngine.uiManager;
		// Read from the WorldMapEngine object, so worldMapEngine has to be found first.
		worldUiManager 	= worldMapEngine.GetComponent<WorldUIManager>();
		
		if(gameServer == null)
		{
			Debug.LogError("TownGameServer not found. Check the code!!", this);
		}
		if(defs == null)
		{
			Debug.LogError("Definitions not found. Check the code!!", this);
		}
		if(worldMapClick == null)
		{
			Debug.LogError("WorldMapClick not found. Check the code!!", this);
		}
		if(worldMapEngine == null)
		{
			Debug.LogError("WorldMapEngine not found. Check the code!!", this);
		}
		if(gameTime == null)
		{
			Debug.LogError("GameTime not found. Check the code!!", this);
		}
		if(uiManager == null)
		{
			Debug.LogError("UIManager not found. Check the code!!", this);
		}

	}
}
