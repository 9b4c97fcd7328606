/*
 * Builds a favorites list and slides it on and off screen. Start adds one row for the player's
 * current town, if one is found, and one row for each hero the player owns. Each row's id string
 * is "town_" plus the town name or "hero_" plus the hero id, and the matching object is stored in
 * addedTowns or addedHeroes. FavClicked parses that id back, moves the world map camera to the
 * object's coordinates, fills the coordinate inputs and closes all dialogs. CloseDialog only
 * chooses a slide direction. Update moves the panel each frame and settles isOpened when the slide
 * ends.
 */
using System.Collections;
using UnityEngine;

public class FavoritesDialog : Popup
{

enum MoveStatus
{
	Idle, 
	Hiding, 
	Showing
}

/// <summary>
/// Idle only between slides, so CloseDialog ignores clicks while the panel is moving.
/// </summary>
MoveStatus moveStatus;
/// <summary>
/// Changed only when a slide finishes, so it describes where the panel last came to rest.
/// </summary>
bool isOpened;
public GameObject listRowPrefab;

/// <summary>
/// Swapped between "fav_open" and "fav_close" to show which way the next click will move the panel.
/// </summary>
public UISprite buttonIcon;

/*
	UI elements used:

	1. Close button

	2. Dialog name label

	3. dialogBase - The border
*/
public ButtonInitScript closeButton;

public UILabel myLabel;

public UIPanel dialogBase;
public ButtonInitScript closeCollider; // Fading background collider used to close the Dialog
public GameObject myTable;

public float scrollSpeed = 25.0f;

//in non NGUI scrolling units
float targetUpY = 700.0f;
float targetDownY = 300.0f;

/// <summary>
/// Hold the objects behind the rows so a clicked id string can be mapped back to coordinates.
/// </summary>
ArrayList addedHeroes = new ArrayList();
ArrayList addedTowns = new ArrayList();
float origPosition;
bool origPosSet;
bool isHidden;
public UIInput x_input;
public UIInput y_input;

int prevCount = -1;
float prevheight = -1.0f;


void Start ()
{
	Log("FavoritesDialog::Start");
	
	GuiCoreInit ();
	
	if (closeButton == null)
	{
		LogWarning ("FavoritesDialog::Start - Close button is NULL!");
	}
	
	if (gUIStateManager.state == ViewStates.viewStates.worldView)
	{
		GuiWorldViewInit (); 
	} 
	else 
	{ 
		GuiTownViewInit ();
	}

	myLabel.text = Language.Get ("%%TITLE_FAVORITES");
	
	GameEngine ge = GameEngine.Instance();
	HeroEngine he = ge.GetComponent<HeroEngine>();
	addedHeroes = new ArrayList();
	addedTowns = new ArrayList();
	WorldTownEngine wte = gameEngine.GetComponent<WorldTownEngine>();
	// Looks up the town at the player's own coordinates; no town row is added if none is found
	// there.
	TownInfo thisTown = wte.GetTownInfo(ge.CurrentOwnX(),ge.CurrentOwnY());
	if (thisTown != null)
	{
		GameObject row = NGUITools.AddChild(myTable, listRowPrefab);
		ButtonInitScript ais = row.GetComponent<ButtonInitScript>();
		ais.buttonIdStr = "town_" + thisTown.name;
		ais.buttonLabel.text = thisTown.name;
		ais.buttonClickedEventStr += new ButtonInitScript.ButtonClickedStr(FavClicked);
		addedTowns.Add(thisTown);
	}
	
	foreach(HeroDetails hd in he.HeroList())
	{
		if (hd.ownerId == gameEngine.PlayerId())
		{
			GameObject row = NGUITools.AddChild(myTable, listRowPrefab);
			ButtonInitScript ais = row.GetComponent<ButtonInitScript>();
			ais.buttonIdStr = "hero_" + hd.heroData.heroId;
			ais.buttonLabel.text = hd.heroName;
			ais.buttonClickedEventStr += new ButtonInitScript.ButtonClickedStr(FavClicked);
			addedHeroes.Add(hd);
		}
	}
	
	closeButton.buttonClickedEvent += new ButtonInitScript.ButtonClicked (CloseDialog);
	
	if (closeCollider != null)
	{
		// Scales the background collider to the screen size, so a click anywhere outside the
		// dialog closes it.
		closeCollider.collider.transform.localScale = new Vector3(Screen.width, Screen.height,-1);
		closeCollider.buttonClickedEvent += new ButtonInitScript.ButtonClicked (CloseDialog);
	}
	
	// Runs after every row has been added, so the table lays out the full list at once.
	myTable.GetComponent<UITable>().Reposition();
	isOpened = true;
	// isOpened is set just before this call, so the dialog starts by sliding up and hiding rather
	// than appearing open.
	CloseDialog(0);
}

void FavClicked( string buttonId)
{
	buttonIcon.spriteName = "fav_close";
	// The first five characters pick the branch; the rest of the id is the hero id or the town
	// name.
	if(buttonId.Substring(0,5) == "hero_") {
		string id = buttonId.Substring(5);
		Log("FavoritesDialog::FavClicked Hero clicked " + id);
		foreach(HeroDetails hd 	in addedHeroes)
		{
			if (hd.heroData.heroId.ToString() == id)
			{
				ushort xLoc =0;
				ushort yLoc=0;
				// An armyId of 300 is handled as the hero having no army, so the home town's
				// coordinates are used instead of the army's current location.
				if(hd.heroData.armyId != 300)
				{
					ArmyDetails ad = gameEngine.GetComponent<HeroEngine>().GetArmyDetailsById(hd.heroData.armyId);
					xLoc = (ushort)ad.current_location_x;
					yLoc = (ushort)ad.current_location_y;
				}
				else
				{
					xLoc = hd.heroData.homeTownX;
					yLoc = hd.heroData.homeTownY;
				}
				
				WorldMapEngine.Instance().MoveCameraToLocation(xLoc,yLoc, true);
                x_input.text = xLoc.ToString();
                y_input.text = yLoc.ToString();
                WorldMapEngine.Instance().GetComponent<WorldUIManager>().CloseAllDialogs ();
				break;
			} 
		}
	} 
	else if( buttonId.Substring(0,5) == "town_")
	{
		string id = buttonId.Substring(5);
		Log("FavoritesDialog::FavClicked Hero clicked " + id);
		// Towns are matched by name, and the loop breaks on the first match, so if two towns share
		// a name the first one added wins.
		foreach(TownInfo hd in addedTowns)
		{
			if(hd.name == id)
			{
				ushort xLoc = hd.townX  ;
				ushort yLoc = hd.townY ;
				
				WorldMapEngine.Instance().MoveCameraToLocation(xLoc,yLoc, true);
				LogError("FavoritesDialog - set x");
				// This branch finds the coordinate inputs by object name instead of using x_input
				// and y_input.
				UIInput ui_x = GameObject.Find("Coordinate_input_x").GetComponent<UIInput>();
				UIInput ui_y = GameObject.Find("Coordinate_input_y").GetComponent<UIInput>();
				ui_x.text = hd.townX.ToString();
				ui_y.text = hd.townY.ToString();
                WorldMapEngine.Instance().GetComponent<WorldUIManager>().CloseAllDialogs ();
				break;
			}
		}
	}
}
	

/// <summary>
/// buttonId is not read. Each call from Idle starts a slide in the opposite direction of the last
/// resting state.
/// </summary>
protected virtual void CloseDialog (int buttonId)
{

	Log ("FavoritesDialog::CloseDialog");

	if (moveStatus == MoveStatus.Idle && isOpened) 
	{
			moveStatus = MoveStatus.Hiding;
		buttonIcon.spriteName = "fav_open";
	}
	
	else if (moveStatus == MoveStatus.Idle && !isOpened) 
	{
		dialogBase.gameObject.SetActive(true);
		moveStatus = MoveStatus.Showing;
		buttonIcon.spriteName = "fav_close";
	}
	if(!isHidden)
		return;
}

void Update ()
{
	if(moveStatus == MoveStatus.Showing)
	{
		Transform dialogTransform = dialogBase.transform;
		// The distance moved per frame depends on frame time; with the default scrollSpeed of 25,
		// the 400-unit gap between targetDownY and targetUpY takes 16 seconds.
		dialogTransform.localPosition += -Vector3.up * (Time.deltaTime * scrollSpeed);
		
		// This test is one-sided, so a frame that overshoots below the target still snaps the
		// panel exactly onto targetDownY.
		if (dialogTransform.localPosition.y - targetDownY < 0.5)
		{
			moveStatus = MoveStatus.Idle;
			dialogTransform.localPosition = new Vector3 (dialogTransform.localPosition.x, 
			                                             targetDownY, 
			                                             dialogTransform.localPosition.z);
			isOpened = true;
		}
	}
	
	else if (moveStatus == MoveStatus.Hiding)
	{		
		Transform dialogTransform = dialogBase.transform;
		dialogTransform.localPosition += Vector3.up * (Time.deltaTime * scrollSpeed);
		
		if (targetUpY - dialogTransform.localPosition.y < 0.5)
		{
			moveStatus = MoveStatus.Idle;
			dialogTransform.localPosition = new Vector3 (dialogTransform.localPosition.x, 
			                                             targetUpY, 
			                                             dialogTransform.localPosition.z);
			isOpened = false;
			// The panel is deactivated once hidden, and CloseDialog reactivates it before it
			// starts showing again.
			dialogTransform.gameObject.SetActive(false);
		}
	}
}

void RePosition(int count, float height)
{
	--count;
}

}
