/*
 * Fills a mission inbox row with the mission's arrival time and the progress it gained, read from
 * the message details.
 */
using System;
using UnityEngine;

public class MissionMessageListItemScript : GameBaseObject
{
	public UILabel timeLabel;
	public UILabel progressLabel;
	
	public UITable heroList;
	public GameObject heroListItem;
	
	public void SetUpListItem(InboxMessageData eventDetails)
	{
		Log("MissionEvent - SetUpListItem");
		
		GameEngine ge = GameEngine.Instance();
		
		int seconds = ge.RemainingTime(eventDetails.time);
		// Arrival is the current game time plus the remaining seconds.
		DateTime ArrivalDateTime =  ge.GameTime().GetCurrentGameTime().AddSeconds(seconds);
		
		timeLabel.text = ArrivalDateTime.ToString(LanguageWrapper.GetShortDateTimeFormat());
		
		// Subtraction runs before the string concatenation, so old 20 and new 45 give "25%".
		progressLabel.text = eventDetails.details.missionInfo.progressNew - eventDetails.details.missionInfo.progressOld + "%";
		
	}
}
