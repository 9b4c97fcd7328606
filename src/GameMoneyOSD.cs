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
            // Town data is only subscribed outside world view, so OnDestroy must test the same
            // condition to unsubscribe symmetrically.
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
        // If the view state changed since Start, this test no longer matches the one used to
        // subscribe.
        if(gUIStateManager.state != ViewStates.viewStates.worldView)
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
