/*
 * Draws immediate-mode GUI pieces for the world map. One is a tile menu titled with clickedX and
 * clickedY, and another is a capital-city button that loads the town view through the game engine.
 * The last is a coordinate box whose text fields write back into xCoordinateText and
 * yCoordinateText. Start must run first so the gameEngine reference the button uses is set.
 */
using UnityEngine;

public class WorldMapOSD : GameBaseObject
{
	public int clickedX;
	public int clickedY;


	public bool	worldTileMenu;

	public string	xCoordinateText = string.Empty;
	public string	yCoordinateText = string.Empty;
	
	GameEngine gameEngine;
	WorldMapEngine worldMapEngine;

	// Grid space between labels
	int xGridSpace = 100;
	int yGridSpace = 20;
	
	//-----------------------------------------------------------------------------------------
	
	void Start()
	{
		// This needs an object tagged GameEngine in the scene, because without one the
		// GetComponent call is made on null.
		gameEngine = GameObject.FindGameObjectWithTag("GameEngine").GetComponent<GameEngine>() as GameEngine;
		worldMapEngine = GetComponent<WorldMapEngine>();
	}

	//-----------------------------------------------------------------------------------------

	void OnGUI()
	{
	}

	//-----------------------------------------------------------------------------------------
	
	private void WorldTileMenuOSD()
	{	
		int oStart = 0, yButtonStart = 30, xButtonStart = 320;
		
		// The group sits 410 pixels from the right edge and an eighth of the way down, so on a
		// 1920x1080 screen it starts at (1510, 135).
		GUI.BeginGroup(new Rect((Screen.width - 410), (Screen.height/8), 400, 680));
		GUI.Box(new Rect(10, 0, 400, 680), string.Empty);
		
		// The += runs before the label is placed, so oStart becomes 20 and the label sits 20
		// pixels down in the group.
		GUI.Label( new Rect(20, oStart += yGridSpace, xButtonStart, 60), string.Format("World tile menu at (" + clickedX + "," + clickedY + ")"));
				
		GUI.EndGroup();
	}
	
	//-----------------------------------------------------------------------------------------
	
	
	private void QuickSwitchToCapital()
	{
		if(GUI.Button (new Rect(625, 60, 75, 50), "Capital City"))
		{
			Log("Going back to capital city");
			// The capital details are requested before the town view loads.
			gameEngine.GetCapitalDetails();
			gameEngine.LoadTownView();
		}
	}

	//-----------------------------------------------------------------------------------------
	
	
	private void CoordinateOSD()
	{
		int oStart = 0, coordinateYOffset = 0;

		GUI.BeginGroup(new Rect(400, 5, 300, 100));
		GUI.Box(new Rect(0, 0, 300, 50), string.Empty);
		
		
		GUI.Label( new Rect(10, 5, 200, 30), string.Format(
			"Coordinates:     xx/yy"
		));
		
		
		GUI.Label( new Rect(185, 5, 55, 20), string.Format(
			"x:"
		));
		
		// The limit of 5 caps each field at five characters. Typed text persists because the
		// returned string replaces the stored one each time this is drawn.
		xCoordinateText = GUI.TextField(new Rect(200, 5, 95, 20), xCoordinateText, 5);
		
		
		GUI.Label( new Rect(185, 25, 55, 20), string.Format(
			"y:"
		));
		yCoordinateText = GUI.TextField(new Rect(200, 25, 95, 20), yCoordinateText, 5);
		
		GUI.EndGroup();
	}




}
