using UnityEngine;

/// <summary>
/// Resource osd.
/// This script is attached to the ResourceOSD game object to update its components to reflect the game state.
/// </summary>
public class ResourceOSD : OSD {
	
	//The assigned game object that displays the amount of lumber the player has.
	public UILabel labelResource;
	
	/// <summary>
	/// Init runs before subscribing because gameEngine, gUIStateManager and townGameServer are used
	/// right after it. GuiTownViewInit is called with no view check, so this panel expects the town
	/// view.
	/// </summary>
	private void Start()
	{
		if(labelResource == null){
			Debug.LogError("labelResource not assigned. Check the inspector!!", this);
		}
		
		GuiCoreInit();
		
		GuiTownViewInit();
		
		gameEngine.gameTime.OneSecChanged 	                += Refresh;
		gUIStateManager.GUIViewChanged 						+= Refresh;
		
		townGameServer.TownDataChanged 						+= Refresh;
		
		// The first Refresh sets the initial visibility and text without waiting for the first
		// one-second tick.
		Refresh();
	}
	
	/// <summary>
	/// Raises the destroy event. Used to clear asynchronous events.
	/// </summary>
	private void OnDestroy()
	{
		gameEngine.gameTime.OneSecChanged 	                -= Refresh;
		gUIStateManager.GUIViewChanged 						-= Refresh;
		
		townGameServer.TownDataChanged 						-= Refresh;
	}
	
	private void Update () {
		
	}
	
	/// <summary>
	/// Sets the resource text.
	/// </summary>
	private void SetResourceText() {
		
		// While no town data has arrived, the label keeps its previous text.
		if (townGameServer.townData != null) {
			
			// Set the labeltext.
			labelResource.text = "W: "  + townGameServer.townData.lumber 	+ "/" + townGameServer.townData.lumber_max;
			labelResource.text += "\nI: " + townGameServer.townData.iron 	+ "/" + townGameServer.townData.iron_max;
			labelResource.text += "\nS: " + townGameServer.townData.stone 	+ "/" + townGameServer.townData.stone_max;
		}
	}
	
	/// <summary>
	/// Refresh this instance.
	/// </summary>
	private void Refresh()
	{
		// Visibility follows showCountdownOSD, not a resource-specific flag.
		if (gUIStateManager.showCountdownOSD) {
	
			visibility = true;
			
			SetResourceText();
		} else {
			visibility = false;
		}
		
		//Show / Hide GameObject
		thisObject.SetActive(visibility);
	}
}
