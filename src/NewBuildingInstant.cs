/*
 * Shows the first building in the town's build queue with its remaining build time, finish clock
 * time and moonstone cost, and offers a button that finishes it instantly. InitInstantBlock must
 * run first: it finds the engine and the town server, wires the button, and subscribes Refresh to
 * the game time's one-second event. OnDestroy removes that subscription.
 */
using UnityEngine;
using System.Collections;
using System;

public class NewBuildingInstant : BaseDialogElement 
{
	public ButtonInitScript instantButton;
	public UILabel descriptionLabel;
    public UILabel targetBuildingLabel;
    public UILabel targetTimeRemainingLabel;
	public UILabel costMoonstoneLabel;
	private BuildingBehavior targetBuilding;
	
	private GameEngine gameEngine;
	private TownGameServer townGameServer;
	
	/// <summary>
	/// gameEngine is null when InitInstantBlock never ran, and then there is no subscription to
	/// remove.
	/// </summary>
	void OnDestroy()
	{
		if (gameEngine != null)
		{
			gameEngine.gameTime.OneSecChanged -= Refresh;	
		}
	}
	
	public void InitInstantBlock()
	{
		gameEngine = GameEngine.Instance();
		townGameServer = GameObject.FindGameObjectWithTag("Landscape").GetComponent<TownGameServer>();
		
		Log("NewBuildingInstant::InitInstantBlock");
		// Removing before adding keeps a single handler when InitInstantBlock runs more than once.
		instantButton.buttonClickedEvent -= FinishBuilding;
		instantButton.buttonClickedEvent += FinishBuilding;
		instantButton.buttonLabel.text = Language.Get ("%%BTN_INSTANT");
		// Only the first queued building is shown. With an empty queue no labels are set and
		// Refresh is not subscribed.
		ArrayList queue = townGameServer.Queue().BuildingQueue();
		if (queue.Count > 0)
		{
			targetBuilding = (BuildingBehavior) queue[0];
			gameEngine.gameTime.OneSecChanged -= Refresh;
			gameEngine.gameTime.OneSecChanged += Refresh;
			
			//Set up building info
			targetBuildingLabel.text = targetBuilding.Details().buildingName;
			costMoonstoneLabel.text = "" + targetBuilding.Details().CostToFinish();
			// A level above zero means an existing building is being upgraded. Level zero means
			// new construction, which gets the shorter text.
			if (targetBuilding.BuildingLevel() > 0)
			{
				descriptionLabel.text = string.Format(Language.Get ("%%BUILDERS_AT_WORK"), 
				                                      targetBuilding.Details().buildingName.ToLower());
			}
			else 
			{
				descriptionLabel.text = string.Format(Language.Get ("%%BUILDERS_AT_WORK_SHORT_CONSTRUCTING"), 
				                                      targetBuilding.Details().buildingName.ToLower());
			}			
					
			// Called once here so the time labels are filled before the first tick arrives.
			Refresh();
		}
	}
	
	private void FinishBuilding(int btn)
	{	
		Log ("NewBuildingInstant::FinishBuilding - Instant finish building at " +targetBuilding.blockIdNumber);
		// The block id is narrowed to ushort for the server call.
		townGameServer.InstantBuildingAt((ushort)targetBuilding.blockIdNumber);
	}
	
	private void Refresh()
	{
		TimeSpan timeRemaining = TimeSpan.FromSeconds(gameEngine.RemainingTime(targetBuilding.Details().timeAtReadyTicks));
		// The finish clock time is the current game time plus the remaining seconds, taken before
		// the clamp below.
		DateTime dt = gameEngine.GameTime().GetCurrentGameTime()+timeRemaining;
		// A negative remaining time is shown as zero.
		if (timeRemaining.TotalSeconds < 0)
		{
			timeRemaining = TimeSpan.FromSeconds(0);
		}
		// Only hours, minutes and seconds are shown, so whole days are counted into the hours. A
		// wait of 26 hours shows as 26:00:00 plus the clock time.
		string timeStr = string.Format(LanguageWrapper.GetShortTimeFormat(),(int)timeRemaining.TotalHours, timeRemaining.Minutes, timeRemaining.Seconds);
		// The label reads as the formatted remaining time, a slash, and the finish time on a
		// 24-hour clock, such as "... / 14:20".
		targetTimeRemainingLabel.text = timeStr + " / "+dt.ToString("HH:mm");
	}
}
