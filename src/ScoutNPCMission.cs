/*
 * Mission 302, claimable once the inbox holds a report of type 20 whose receiverId lies between
 * 1000 and 9999 inclusive; CanComplete keeps the base value of true.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoutNPCMission : MissionBase {
	
	public ScoutNPCMission(){	
		mission_path = 3;
 		mission_id = 2;
 		mission_fullid = "302";
 		
		InitMission();
	}

	public override bool ReadyToClaim(){
		
		GameEngine gameEngine = GameEngine.Instance();
		
		List<InboxMessageData> messages = gameEngine.InboxMessages();

		bool reportFound = false;
		
		foreach (InboxMessageData messageData in messages) {

			// For example, receiverId 1500 matches, while 999 and 10000 do not.
			if((messageData.reportType == 20) && 
				(messageData.receiverId >= 1000u && messageData.receiverId <= 9999u)) {
				reportFound = true;
				break;
			}
		}
		
		return reportFound;
	}
}
