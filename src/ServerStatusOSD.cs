using UnityEngine;
using System;

/// <summary>
/// Server status osd.
/// This script is attached to the ServerStatusOSD game object to update its components to reflect the game state.
/// </summary>
public class ServerStatusOSD : OSD {
	
	/// <summary>
	/// The assigned game object that displays the server status.
	/// </summary>
	public UILabel labelSystemStatus;
	
	/// <summary>
	/// This panel refreshes every game-time second and on every view change.
	/// </summary>
	private void Start()
	{
		if(labelSystemStatus == null){
			Debug.LogError("labelSystemStatus not assigned. Check the inspector!!", this);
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
	/// Set the text.
	/// </summary>
	private void SetText() {
		string serverStatus = gameEngine.serverConnectionStatus;

        // Server ticks are taken as seconds. For example, 93784 gives 01d:02h:03m; the seconds are
        // not shown.
        TimeSpan time = TimeSpan.FromSeconds(gameEngine.GameTime().GetServerTicks());

		// D2 pads to two digits but does not cut longer values, so 123 days shows as 123d.
		string worldAge = string.Format("{0:D2}d:{1:D2}h:{2:D2}m",
		                                time.Days,
		                                time.Hours,
		                                time.Minutes);
		
		// Set the labeltext.
		labelSystemStatus.text = "\n" + serverStatus;
		// The world-age caption comes from the language table, so it follows the current language.
		labelSystemStatus.text += "\n" + Language.Get("%%NAME_WORLDAGE");
		labelSystemStatus.text += "\n" + worldAge;
	}
	
	/// <summary>
	/// Refresh this instance.
	/// </summary>
	private void Refresh()
	{
		if (gUIStateManager.showServerStatusOSD) {
			
			visibility = true;
			
			SetText();
		} else {
			visibility = false;
		}

		//Show / Hide GameObject
		thisObject.SetActive(visibility);
	}
	
}
