using UnityEngine;

/// <summary>
/// System time osd.
/// This script is attached to the SystemTimeOSD game object to update its components to reflect the game state.
/// </summary>
public class SystemTimeOSD : OSD {
	
	/// <summary>
	/// The assigned game object that displays the system time.
	/// </summary>
	public UILabel labelSystemTime;
	
	/// <summary>
	/// This object becomes NGUI's generic event handler, replacing any earlier one.
	/// </summary>
	void Awake()
    {
        UICamera.genericEventHandler = gameObject;
	}
	
	/// <summary>
	/// This panel refreshes every game-time second and on every view change.
	/// </summary>
	private void Start()
	{
		if(labelSystemTime == null){
			Debug.LogError("labelSystemTime not assigned. Check the inspector!!", this);
		}
		
		GuiCoreInit();
		
		if (gUIStateManager.state == ViewStates.viewStates.worldView) {
			GuiWorldViewInit();
		}
		else {
			GuiTownViewInit();
			
			townGameServer.TownDataChanged				+= Refresh;
		}
		
		gameEngine.gameTime.OneSecChanged 	                += Refresh;
		gUIStateManager.GUIViewChanged 						+= Refresh;
		
		Refresh();
	}
	
	/// <summary>
	/// Raises the destroy event. Used to clear asynchronous events.
	/// </summary>
	private void OnDestroy()
	{
		gameEngine.gameTime.OneSecChanged 	                -= Refresh;
		gUIStateManager.GUIViewChanged 						-= Refresh;
		
		if (townGameServer != null) {
			townGameServer.TownDataChanged 					-= Refresh;
		}
	}
	
	private void Update () {
		
	}
	
	/// <summary>
	/// Refresh this instance.
	/// </summary>
	private void Refresh()
	{	
		SetSystemTimeText();
	}
	
	/// <summary>
	/// Sets the time of the system time text.
	/// </summary>
	private void SetSystemTimeText() {
		
		if (gUIStateManager.showSystemTimeOSD) {
			
			visibility = true;
			
			// The 0, 0 arguments only fill {0} or {1} if the returned time string contains them.
			labelSystemTime.text = string.Format(
				gameEngine.GameTime().GetGameTimeString ("HH:mm:ss"), 0, 0);
			
		} else {
			visibility = false;
		}
		
		//Show / Hide GameObject
		thisObject.SetActive(visibility);  
	}
}
