/*
 * Opens and closes world-map NGUI dialogs under the UI root's center panel and tracks them in a
 * list obtained from the UIManager. Start must run first, because it wires the UI root panels into
 * the UIManager and caches the list, the map engine and the panels. The city and world-tile
 * dialogs write or read the UIManager's current coordinates and recentre the map camera. They also
 * copy the coordinates into the on-screen inputs, which requests world tiles for that spot.
 */
using UnityEngine;
using System.Collections;

public class WorldUIManager : GameBaseObject 
{
	public GameObject mapTownDialog;
	public GameObject worldTileDialog;
	public GameObject p2pMessageDialog;
	
	private UIManager uiManager;
	private ArrayList dialogList;
	
	private GameObject centerPanel;
	private GameObject rightPanel;
	private WorldMapEngine worldEngine;
	private UIRootPanels uiPanels;
	
	/// <summary>
	/// This is the one city dialog. While it is non-null, LaunchCityDialog returns it instead of
	/// creating another.
	/// </summary>
	private GameObject cityDialogInstance;
	
	//--------------------------
	
	void Start()
	{
		GameObject uiRoot = GameObject.FindGameObjectWithTag("UIRoot");
		uiPanels = uiRoot.GetComponent <UIRootPanels>();
		
		uiManager = GameEngine.Instance().uiManager;
		uiManager.uiRootPanels = uiPanels;
		
		worldEngine = GetComponent<WorldMapEngine>();
		
		dialogList = uiManager.DialogList();
		
		//Set the reference panel
		centerPanel = uiPanels.centerPanel;
		rightPanel = uiPanels.rightPanel;
	}
	//-----------------------------------------------------------------------------------------
	
	public GameObject LaunchCityDialog(ushort x, ushort y)
	{
		Log("WorldMapUIManager::LaunchCityDialog - x: " + x + ", y: " + y);
		
		uiManager._current_x = x;
		uiManager._current_y = y;
	
		SetCorrectCoordinatesToGUI(x, y);	
		
		// Only when no city dialog exists is the first tracked dialog removed before a new one is
		// made.
		if(dialogList.Count > 0 && cityDialogInstance == null) 
			uiManager.RemoveGuiObject(dialogList[0] as GameObject);

		worldEngine.MoveCameraToLocation(x, y, false);

		if(cityDialogInstance == null)
		{
			cityDialogInstance = NGUITools.AddChild(centerPanel,  mapTownDialog);
			dialogList.Add(cityDialogInstance);			
		}
		return cityDialogInstance;
	}
	//-----------------------------------------------------------------------------------------
	
	public void LaunchWorldTileDialog()
	{
		Log("WorldMapUIManager::LaunchWorldTileDialog");

		// This acts as a toggle. If any dialog is tracked, the first is removed and nothing opens;
		// otherwise a tile dialog opens at the stored coordinates.
		if(dialogList.Count > 0) 
			uiManager.RemoveGuiObject(dialogList[0] as GameObject);
		else
		{	
			worldEngine.MoveCameraToLocation((ushort)uiManager._current_x, (ushort)uiManager._current_y, false);
			
			dialogList.Add(NGUITools.AddChild(centerPanel,  worldTileDialog));
	
			SetCorrectCoordinatesToGUI((ushort)uiManager._current_x, (ushort)uiManager._current_y);
		}
	}
	//-----------------------------------------------------------------------------------------
	
	public PlayerToPlayerDialog LaunchPlayerToPlayerMessageDialog()
	{
		Log("WorldMapUIManager::LaunchWorldTileDialog");
		GameObject newButton = NGUITools.AddChild(centerPanel,  p2pMessageDialog);

		dialogList.Add(newButton);
		
		return newButton.GetComponent<PlayerToPlayerDialog>();
	}
	//-----------------------------------------------------------------------------------------
	
	public void SetCorrectCoordinatesToGUI(int x, int y)
	{	
		// Both inputs are looked up by object name on every call, so these named objects must
		// exist.
		UIInput xCoord = GameObject.Find("Coordinate_input_x").GetComponent <UIInput>();
		UIInput yCoord = GameObject.Find("Coordinate_input_y").GetComponent <UIInput>();		
		
		xCoord.text = x.ToString();
		yCoord.text = y.ToString();
		
		GameEngine.Instance().CheckAndGetWorldTiles(new Vector2(x, y), false);
	}
	//-----------------------------------------------------------------------------------------
	
	public void CloseAllDialogs()
	{
		if(dialogList.Count > 0) 
			uiManager.RemoveCurrentDialog(true);
		
	}
	//-----------------------------------------------------------------------------------------
	
	
	public void CloseWorldMapdDialog()
	{
		if (cityDialogInstance != null)
		{
			// It is removed through the UIManager only if it is still tracked, and then the object
			// is destroyed.
			if(dialogList.Contains(cityDialogInstance)) 
				uiManager.RemoveGuiObject(cityDialogInstance);
			
			if(cityDialogInstance != null) Destroy(cityDialogInstance);
		}
	}

	//-----------------------------------------------------------------------------------------

}
