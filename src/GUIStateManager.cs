/*
 * Maps the current view state to a set of on-screen-display visibility flags and raises
 * GUIViewChanged so subscribers can show or hide their panels. Refresh overrides the ViewState
 * base and rewrites all eleven flags for each handled state. A state with no case leaves the flags
 * as they were, but the event still fires. OnLevelWasLoaded sets the state from the loaded scene
 * index before refreshing.
 */
using UnityEngine;



public class GUIStateManager : ViewStates.ViewState
{
    public delegate void GUIViewChangedEventHandler();
 
    /// <summary>
    /// Raised at the end of every Refresh, after all flags are written, so handlers read the new
    /// values.
    /// </summary>
    public event GUIViewChangedEventHandler GUIViewChanged;

    bool _showTitleOSD;
    
    bool   _showResourceOSD;
    
    bool   _showCountdownOSD;

    bool   _showGameMoneyOSD;
    
    bool   _showServerStatusOSD;
	
	 bool   _showLogoutOSD;
	
	 bool   _showGoToMapOSD;
	
	 bool   _showSystemTimeOSD;
	
	 bool   _showTroopsOSD;
	
	 bool 	_showServerAccelerationOSD;
	 
	 bool	_showGoToTownOSD;
	
	public bool showTitleOSD
	{
		get{return _showTitleOSD;}
		set{_showTitleOSD = value;}
	}
	
	public bool showResourceOSD
	{
		get{return _showResourceOSD;}
		set{_showResourceOSD = value;}
	}
	
	public bool showCountdownOSD
	{
        get { return _showCountdownOSD; }
		set{_showCountdownOSD = value;}
	}
	
	public bool showGameMoneyOSD
	{
		get{return _showGameMoneyOSD;}
		set{_showGameMoneyOSD = value;}
	}
	
	public bool showServerStatusOSD
	{
		get{return _showServerStatusOSD;}
		set{_showServerStatusOSD = value;}
	}
	
	public bool showLogoutOSD
	{
		get{return _showLogoutOSD;}
		set{_showLogoutOSD = value;}
	}
	
	public bool showGoToMapOSD
	{
		get{return _showGoToMapOSD;}
		set{_showGoToMapOSD = value;}
	}
	
	public bool showSystemTimeOSD
	{
		get{return _showSystemTimeOSD;}
		set{_showSystemTimeOSD = value;}
	}
	
	public bool showTroopsOSD
	{
		get{return _showTroopsOSD;}
		set{_showTroopsOSD = value;}
	}
	
	public bool showServerAccelerationOSD
	{
		get{return _showServerAccelerationOSD;}
		set{_showServerAccelerationOSD = value;}
	}
	
	public bool showGoToTownOSD
	{
		get{return _showGoToTownOSD;}
		set{_showGoToTownOSD = value;}
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	protected override void Refresh()
	{		
        Log ("state refresh, new state: "+state);
		// Each case must assign every flag, because a flag not set here keeps the previous view's
		// value.
		switch (state)
		{
		case ViewStates.viewStates.loginView:
			showTitleOSD = false;
			showCountdownOSD = false;
			showResourceOSD = false;
			showGameMoneyOSD = false;
			showServerStatusOSD = false;
			showLogoutOSD = false;
			showGoToMapOSD = false;
			showSystemTimeOSD = false;
			showTroopsOSD = false;
			showServerAccelerationOSD = false;
			showGoToTownOSD = false;
			break;
			
		case ViewStates.viewStates.homeTownView:
			showTitleOSD = true;
			showCountdownOSD = true;
			showResourceOSD = true;
			showGameMoneyOSD = true;
			showServerStatusOSD = true;
			showLogoutOSD = true;
			showGoToMapOSD = true;
			showSystemTimeOSD = true;
			showTroopsOSD = true;
			showServerAccelerationOSD = true;
			showGoToTownOSD = false;
			break;
		// In another player's town, only the title, logout, map and clock entries stay visible.
		case ViewStates.viewStates.otherTownView:
			showTitleOSD = true;
			showCountdownOSD = false;
			showResourceOSD = false;
			showGameMoneyOSD = false;
			showServerStatusOSD = false;
			showLogoutOSD = true;
			showGoToMapOSD = true;
			showSystemTimeOSD = true;
			showTroopsOSD = false;
			showServerAccelerationOSD = false;
			showGoToTownOSD = false;
			break;
		// Inside a building, the logout and map buttons are hidden while resources and money stay
		// visible.
		case ViewStates.viewStates.townBuildingView:
			Log ("GUIStateManager::ViewChanged - TownBuildingView");
			showTitleOSD = true;
			showCountdownOSD = false;
			showResourceOSD = true;
			showGameMoneyOSD = true;
			showServerStatusOSD = true;
			showLogoutOSD = false;
			showGoToMapOSD = false;
			showSystemTimeOSD = true;
			showTroopsOSD = false;
			showServerAccelerationOSD = false;
			showGoToTownOSD = false;
			break;
		// The world view is the only state that shows the go-to-town entry.
		case ViewStates.viewStates.worldView:
			showTitleOSD = true;
			showCountdownOSD = false;
			showResourceOSD = false;
			showGameMoneyOSD = true;
			showServerStatusOSD = true;
			showLogoutOSD = true;
			showGoToMapOSD = false;
			showSystemTimeOSD = true;
			showTroopsOSD = false;
			showServerAccelerationOSD = true;
			showGoToTownOSD = true;
			break;
		}
		
		// tell subscribers to update themselves
		if( GUIViewChanged != null )
		{
            GUIViewChanged();
			Log ("GUIViewChanged Event triggered");
		}
	}
	
	/// <summary>
	/// Only scene indices 0, 3 and 4 change the state. Any other level keeps the previous state but
	/// still refreshes, which fires GUIViewChanged again.
	/// </summary>
	void OnLevelWasLoaded( int level )
	{
		// Level 0 = LoginView
		// Level 3 = HomeTownView
		// Level 4 = WorldView
		
		if (level == 0)
		{
			Log ("LoginView loaded");
			state = ViewStates.viewStates.loginView;
		}
		
		if (level == 3)
		{
			Log ("TownView loaded");
			state = ViewStates.viewStates.homeTownView;
		}
		
		if (level == 4)
		{
			Log ("WorldView loaded");
			state = ViewStates.viewStates.worldView;
		}
		
		Refresh();
		
	}
	
	/// <summary>
	/// Reapplies the flags for the current state and notifies subscribers.
	/// </summary>
	private void SubViewChanged()
	{
		Refresh ();
	}
	
	
}
