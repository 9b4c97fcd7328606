/*
 * Drives one town tile on the world map. Init binds it to a TownInfo, or builds a placeholder one
 * for tiles without town data. It then sets the own, coalition and highlight indicators, swaps in
 * a mesh sized to the town, and subscribes to name, coalition-highlight and town-destroyed events.
 * A click opens the town dialog through WorldUIManager and asks GameEngine for fresh town data.
 * OnDestroy removes the handlers these paths added.
 */
using UnityEngine;

public class CityBehaviour : TileBehaviour
{
	#region ATTRIBUTES
	public UILabel cityNameLabel;
	public UILabel cityXYLabel;
	public GameObject cityMesh;

	bool cityIsVisible = false;
	
	public Transform cityInfoPanel;
	
	/// <summary>
	/// Set by Init; clicks, name updates and OnDestroy all read it, so Init must run first.
	/// </summary>
	TownInfo myInfo;
		
	bool fetchingInfo = false;
	
	public GameObject ownCityIndicator;
	public GameObject coalitionCityIndicator;
	public GameObject coalitionHighlightCityIndicator;
	
	WorldTownEngine townEngine;
	bool waitForUpdate = false;
	
	/// <summary>
	/// Dialog opened by the last click; TownDestroyed acts only while this is non-null.
	/// </summary>
	GameObject dialog = null;
	
	/// <summary>
	/// When true, the owner name goes into cityNameLabel and cityXYLabel is cleared; when false,
	/// the reverse. Only ChangeLabelToName changes it.
	/// </summary>
	bool useCityNameLabel = false;
	
	GameEngine gameEngine;
	#endregion
	
	#region MONOBEHAVIOUR_METHODS
	void Awake()
	{
		gameEngine = GameEngine.Instance();
	}
	#endregion
	
	#region CLICK_METHODS
	protected override void ObjectClicked()
	{
		waitForUpdate = true;
		
		GameObject dialogInstance = WorldMapEngine.Instance().GetComponent<WorldUIManager>().LaunchCityDialog(myInfo.townX, myInfo.townY);
		// LaunchCityDialog may return null; then the click does nothing else.
		if(dialogInstance != null)
		{
			dialogInstance.GetComponent<TownDialog>().targetDetails = myInfo;				
			// Removing before adding keeps a single subscription however many times the tile is
			// clicked.
			WorldMapEngine.Instance().TownEngine().townDestroyed -= TownDestroyed;
			WorldMapEngine.Instance().TownEngine().townDestroyed += TownDestroyed;
			
			LogError("CityBehaviour::ObjectClicked");
			GameEngine.Instance().GetTownData(myInfo.townX, myInfo.townY);
			
			// Kept so TownDestroyed can tell this dialog that the tile is now empty.
			dialog = dialogInstance;

			dialogInstance.GetComponent<TownDialog>().InitializeDialog();
		
		}
	}
		
	/// <summary>
	/// Lets WorldMapEngine.HandleTile open the dialog without a real click.
	/// </summary>
	public void LaunchCityDialog()
	{
		ObjectClicked();	
	}
	#endregion		
	#region WORLDTOWN_METHODS
	/// <summary>
	/// Called again on every tile refresh. A null info on a tile that already has myInfo changes
	/// nothing.
	/// </summary>
	public void Init(TownInfo info, uint owner = 0)
	{
		if(info != null)
		{
			if(useCityNameLabel)
			{
				cityNameLabel.text = info.owner_name;
				cityXYLabel.text = string.Empty;
			}
			else
			{
				if(cityXYLabel != null)
				{	
					cityXYLabel.text = info.owner_name;
					cityNameLabel.text = string.Empty; 
				}
				if(info != null)
				{
					// Searches each tile group for town_(x+1)_y, the tile one column to the right.
					// For a town at 10,5 it looks for town_11_5. If that tile's owner id is above
					// 9999, the tile is switched to its name label and the search stops.
					for(int n = 0; n < gameEngine.worldTilesPlaceholder.transform.childCount; ++n)
					{
						Transform cityChild = gameEngine.worldTilesPlaceholder.transform.GetChild(n).FindChild("town_"+(info.townX+1)+"_"+info.townY);
						if(cityChild != null)
						{
							CityBehaviour cb = cityChild.GetComponent<CityBehaviour>();
							if(cb.myInfo != null && cb.myInfo.ownerPlayerId > 9999)
							{
								cb.ChangeLabelToName(true);
								break;
							}
						}
					}
				}
				
				
								
			}
		}
		if(info != null)
		{
			// True when an earlier call, with data or a placeholder, already set myInfo.
			bool isUpdate = myInfo != null;
			// An owner change on a known tile is pushed to WorldTowns before myInfo is replaced.
			if(isUpdate && info.ownerPlayerId != myInfo.ownerPlayerId)
			{
				GameEngine.Instance().WorldTowns().RefreshTownInfo(info);
			}
			myInfo = info;
			// Both indicators are cleared first so a town that changed hands loses its old marker.
			// Own ownership wins over coalition membership.
			ownCityIndicator.SetActive(false);
			coalitionCityIndicator.SetActive(false);
			if(myInfo.ownerPlayerId == GameEngine.Instance().PlayerId())
			{
				ownCityIndicator.SetActive(true);
			}
			else if(myInfo.coalitionId == GameEngine.Instance().PlayerDetails().coalitionId && myInfo.coalitionId != 10000)
			{
				coalitionCityIndicator.SetActive(true);	
			}
			// Towns with coalitionId 10000 never show the highlight and do not subscribe to
			// highlight changes here.
			if(myInfo.coalitionId != 10000)
			{
				GameEngine.Instance().coalitionHightlightIdChangedEvent -= HandlecoalitionHightlightIdChangedEvent;
				GameEngine.Instance().coalitionHightlightIdChangedEvent += HandlecoalitionHightlightIdChangedEvent;
				if(myInfo.coalitionId == GameEngine.Instance().CoalitionHighlightId)
				{
					if(GameEngine.Instance().CoalitionHighlightId != 10000)
						coalitionHighlightCityIndicator.SetActive(true);
				}
				else
				{
					coalitionHighlightCityIndicator.SetActive(false);
				}
			}
			else
			{
				coalitionHighlightCityIndicator.SetActive(false);
			}
			// The mesh is chosen only on the first call with data and never for campaign towns, so
			// later size changes keep the first mesh.
			if(!info.isCampaignTown && !isUpdate)
			{
				GameObject city = WorldMapEngine.Instance().GetCityMesh(info.townSize);
				if(city != null)
				{
					Log("CityBehaviour - City mesh updated! Town size is " + info.townSize + ", mesh name is " + city.name);
					cityMesh.GetComponent<MeshFilter>().mesh = city.GetComponent<MeshFilter>().mesh;
				}
				else
				{
					LogError("CityBehavior - City mesh not found!");	
				}
			}
			info.TownNameUpdated -= UpdateTownDetails;
			info.TownNameUpdated += UpdateTownDetails;
			UIPanel uiP = this.gameObject.GetComponent<UIPanel>();
			if(uiP != null)
			{
				uiP.enabled = false;	
			}

		}
		else if(myInfo == null)
		{
			// Builds the placeholder from locationX and locationY, so callers must set those
			// before calling Init(null, ...), as HandleTile does.
			myInfo = new TownInfo();
			myInfo.townX = locationX;
			myInfo.townY = locationY;
			myInfo.ownerPlayerId = owner;
			myInfo.isNpc = true;
			UIPanel uiP = this.gameObject.GetComponent<UIPanel>();
			if(uiP != null)
			{
				uiP.enabled = false;	
			}

		}		
		
	}
	
	bool hideLabelOnNextUpdate = false;
	bool showLabelOnNextUpdate = false;
	/// <summary>
	/// Only records the change as a pending flag instead of acting at once.
	/// </summary>
	void HandlevisibilityChangedEvent(bool visible)
	{
		if(!visible)
		{
			hideLabelOnNextUpdate = true;
		}
		if(visible)
		{
			showLabelOnNextUpdate = true;
		}
	}	
	
	/// <summary>
	/// Raised by GameEngine when the highlighted coalition changes; the highlight turns on only
	/// when id matches this town's coalition.
	/// </summary>
	void HandlecoalitionHightlightIdChangedEvent(ushort id)
	{		 
		if(myInfo.coalitionId != 10000)
		{
			GameEngine.Instance().coalitionHightlightIdChangedEvent -= HandlecoalitionHightlightIdChangedEvent;
			GameEngine.Instance().coalitionHightlightIdChangedEvent += HandlecoalitionHightlightIdChangedEvent;
			if(myInfo.coalitionId == id)
			{
				coalitionHighlightCityIndicator.SetActive(true);
			}
			else
			{
				coalitionHighlightCityIndicator.SetActive(false);
			}
		}
		else
		{
			coalitionHighlightCityIndicator.SetActive(false);
		}	
	}
	
	void UpdateTownDetails(TownInfo info)
	{
		// Every TownInfo this tile subscribed to can call this; the coordinate check drops calls
		// for other towns. The label text comes from myInfo, not from the argument.
		if (myInfo.townX == info.townX && myInfo.townY == info.townY)
		{
			if(useCityNameLabel)
			{
				cityNameLabel.text = myInfo.owner_name;
				cityXYLabel.text = string.Empty;
			}
			else
			{
				if(cityXYLabel != null)
				{	
					cityXYLabel.text = myInfo.owner_name;
					cityNameLabel.text = string.Empty; 
				}
				if(myInfo != null)
				{
					for(int n = 0; n < gameEngine.worldTilesPlaceholder.transform.childCount; ++n)
					{
						Transform cityChild = gameEngine.worldTilesPlaceholder.transform.GetChild(n).FindChild("town_"+(myInfo.townX+1)+"_"+myInfo.townY);
						if(cityChild != null)
						{
							CityBehaviour cb = cityChild.GetComponent<CityBehaviour>();
							if(cb.myInfo != null && cb.myInfo.ownerPlayerId > 9999)
							{
								cb.ChangeLabelToName(true);
								break;
							}
						}
					}
				}
				
				
								
			}
		}
		
	}
	
	/// <summary>
	/// Copies the current cityXYLabel text into cityNameLabel only when switching into name mode.
	/// Passing false just clears the flag and moves no text back.
	/// </summary>
	public void ChangeLabelToName(bool useCityName)
	{
		if(useCityName)
		{
			if(!useCityNameLabel)
			{
				cityNameLabel.text = cityXYLabel.text;
				cityXYLabel.text = string.Empty;
			}
		}
		useCityNameLabel = useCityName;
	}
	#endregion
	
	#region UNITY_EVENT_METHODS
	void OnDestroy()
	{
		// Unsubscribes what Init and ObjectClicked may have added; the null checks cover engines
		// already gone during teardown.
		myInfo.TownNameUpdated -= UpdateTownDetails;
		if(WorldMapEngine.Instance() != null && WorldMapEngine.Instance().TownEngine() != null)
		{
			WorldMapEngine.Instance().TownEngine().townDestroyed -= TownDestroyed;
		}
		if(GameEngine.Instance() != null)
		{
			GameEngine.Instance().coalitionHightlightIdChangedEvent -= HandlecoalitionHightlightIdChangedEvent;
		}
		if(cityInfoPanel != null)
		{
			GameObject.Destroy(cityInfoPanel.gameObject);
		}
	}
	#endregion
	
	#region TOWN_ENGINE_METHODS
	/// <summary>
	/// After the first call the handler unsubscribes itself, so it runs once per opened dialog,
	/// then tells the dialog its tile is empty.
	/// </summary>
	void TownDestroyed()
	{
		LogError("CityBehaviour::TownDestroyed");
		if(dialog != null)
		{
			WorldMapEngine.Instance().TownEngine().townDestroyed -= TownDestroyed;
			dialog.GetComponent<TownDialog>().TileWasEmpty();
			if(cityInfoPanel != null)
			{
				GameObject.Destroy(cityInfoPanel.gameObject);
			}
		}
	}
	#endregion
}
