using UnityEngine;

/// <summary>
/// Server acceleration osd.
/// This script is attached to the serverAccelerationOSD game object to update its components to reflect the game state.
/// </summary>
public class ServerAccelerationOSD : OSD 
{
    /// <summary>
    /// The assigned game object that displays the title of the server acceleration control.
    /// </summary>
    public UILabel labelServerAccTitle;

    /// <summary>
    /// The assigned game object that displays the text of the add acceleration button.
    /// </summary>
    public UILabel labelAddAccButton;

    /// <summary>
    /// The assigned game object that displays the text of the decrease acceleration button.
    /// </summary>
    public UILabel labelDecAccButton;

    /// <summary>
    /// The assigned game object that displays the server acceleration rate.
    /// </summary>
    public UILabel labelServerAccRate;

    /// <summary>
    /// The assigned game object that is the object that clicks for the server acceleration button.
    /// </summary>
    public UIButton buttonAddAcc;

    /// <summary>
    /// The assigned game object that is the object that clicks for the server acceleration button.
    /// </summary>
    public UIButton buttonDecAcc;

    /// <summary>
    /// Missing inspector references are logged but not fatal. Later lines dereference the labels
    /// and buttons, so a missing one throws there.
    /// </summary>
    private void Start()
	{
		if(labelServerAccTitle == null){
			Debug.LogError("labelServerAccTitle not assigned. Check the inspector!!", this);
		}
		
		if(labelAddAccButton == null){
			Debug.LogError("labelAddAccButton not assigned. Check the inspector!!", this);
		}
		
		if(labelDecAccButton == null){
			Debug.LogError("labelDecAccButton not assigned. Check the inspector!!", this);
		}
		
		if(labelServerAccRate == null){
			Debug.LogError("labelServerAccRate not assigned. Check the inspector!!", this);
		}

        if (buttonAddAcc == null) {
            Debug.LogError("buttonAddAcc not assigned. Check the inspector!!", this);
        }

        if (buttonDecAcc == null) {
            Debug.LogError("buttonDecAcc not assigned. Check the inspector!!", this);
        }

        GuiCoreInit();

        // TownDataChanged is subscribed only outside the world view, where townGameServer is set.
        // OnDestroy unsubscribes when it is set.
        if (gUIStateManager.state == ViewStates.viewStates.worldView) {
			GuiWorldViewInit();
		}
		else {
			GuiTownViewInit();
			
			townGameServer.TownDataChanged				+= Refresh;
		}

        gameEngine.gameTime.OneSecChanged 	                += Refresh;
		gUIStateManager.GUIViewChanged 						+= Refresh;

		// The button captions are fixed symbols and are not localized.
		labelAddAccButton.text = "+";
		labelDecAccButton.text = "-";

        labelServerAccRate.text = gameTime.GameSpeed().ToString() + "x";


        // Each button needs a ButtonInitScript. The id it is given selects the direction: 1 adds,
        // 0 decreases.
        ButtonInitScript addBtn                          	= buttonAddAcc.gameObject.GetComponent<ButtonInitScript>();
        addBtn.buttonId                                    = 1;
        addBtn.buttonClickedEvent                          += ButtonClicked;

        ButtonInitScript decBtn 	                        = buttonDecAcc.gameObject.GetComponent<ButtonInitScript>();
        decBtn.buttonId                                     = 0;
        decBtn.buttonClickedEvent                           += ButtonClicked;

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

    /// <summary>
    /// Only id 1 counts as add. Any other id decreases.
    /// </summary>
    private void ButtonClicked(int buttonId)
    {
        Log("ServerAccelerationOSD::ButtonClicked - " + buttonId);
        ChangeAcceleration(buttonId == 1);
    }

    /// <summary>
    /// The rate moves in steps of 5 and is clamped to 1..20. For example, 18+5 gives 20, 3-5 gives
    /// 1, and 1+5 gives 6.
    /// </summary>
    private void ChangeAcceleration(bool addAcc)
    {
        int accRate = gameTime.GameSpeed();
        if (addAcc) {
            accRate += 5;
        } else {
            accRate -= 5;
        }

        if (accRate > 20) {
            accRate = 20;
        } else if (accRate < 1) {
            accRate = 1;
        }

        gameEngine.ChangeGameTime(accRate);
        Refresh();
    }

	/// <summary>
	/// Sets the server acceleration rate text.
	/// </summary>
	private void SetAccRateText() {
        labelServerAccRate.text = gameTime.GameSpeed().ToString() + "x";
    }
	
	/// <summary>
	/// Refresh this instance.
	/// </summary>
	private void Refresh()
	{
        // The rate text is refreshed only while the panel is shown.
        if (gUIStateManager.showServerAccelerationOSD) {

			visibility = true;
			
			SetAccRateText();

		} else {
			visibility = false;
		}
		
		//Show / Hide GameObject
		thisObject.SetActive(visibility);
	}
}
