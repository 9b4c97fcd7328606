/*
 * Mission 304, claimable once any inbox message has report type 20 and a senderId above 9999, so
 * 10000 counts and 9999 does not; CanComplete stays true.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoutPlayerMission : MissionBase  {
	
	public ScoutPlayerMission(){
 		mission_path = 3;
 		mission_id = 4;
 		mission_fullid = "304";
		InitMission();
	}

	public override bool ReadyToClaim(){
		
		GameEngine gameEngine = GameEngine.Instance();
		
		List<InboxMessageData> messages = gameEngine.InboxMessages();

		bool reportFound = false;
		
		foreach (InboxMessageData messageData in messages) {
			if((messageData.reportType == 20) && messageData.senderId > 9999u) {
				reportFound = true;
				break;
			}
		}
		
		
		return reportFound;
	}
}
