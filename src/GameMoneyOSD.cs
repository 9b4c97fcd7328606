using UnityEngine;

/// <summary>
/// Shows only the player's gold, refreshed every game second, on view change and, in town view, on
/// town data change.
/// </summary>
public class GameMoneyOSD : OSD
{
	
	public UILabel labelGameMoney;

	
	void Start()
	{
		GuiCoreInit();
        
        if(gUIStateManager.state == ViewStates.viewStates.worldView)
            GuiWorldViewInit();
        else
        {
            GuiTownViewInit();
            // Town data is only subscribed outside world view, where townGameServer is set, so
            // OnDestroy unsubscribes only when it is set.
            townGameServer.TownDataChanged += Refresh;
        }
		
		gameEngine.gameTime.OneSecChanged += Refresh; 
		gUIStateManager.GUIViewChanged += Refresh; 

		Refresh();
	}
	
	void OnDestroy()
	{
		gameEngine.gameTime.OneSecChanged -= Refresh;
		gUIStateManager.GUIViewChanged -= Refresh;
        // Unsubscribe exactly when Start subscribed, regardless of the current view state.
        if(townGameServer != null)
            townGameServer.TownDataChanged -= Refresh;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    private void SetGameMoneyText()
    {
        labelGameMoney.text = "" + gameEngine.PlayerDetails().gold + string.Empty;
    }

	private void Refresh()
	{
		if( gUIStateManager.showGameMoneyOSD)
		{
			visibility = true;
			SetGameMoneyText();
		}
		else
		{
			visibility = false;
		}
		
		// Deactivating this object hides the whole display until the next refresh turns it back
		// on.
		thisObject.SetActive(visibility);
	}
}
