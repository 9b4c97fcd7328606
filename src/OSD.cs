using UnityEngine;

/// <summary>
/// Base of the on-screen displays; like Popup, subclasses call GuiCoreInit and then the init of
/// the current view.
/// </summary>
public class OSD : GUICore
{
	protected TownGameServer	townGameServer;
	protected Definitions 		defs;
	protected GameTime 			gameTime;
	protected UIManager			_uiManager;

	protected void GuiTownViewInit()
	{
		townGameServer 	= GameObject.FindGameObjectWithTag("Landscape").GetComponent<TownGameServer>();
		GuiWorldViewInit();
	}

	protected void GuiWorldViewInit()
	{
		defs 			= gameEngine.GetComponent<Definitions>();
		gameTime 		= gameEngine.GetComponent<GameTime>();
		_uiManager		= gameEngine.uiManager;
	}
}
