/*
 * Mission 303: it can be completed once at least one e_spademan soldier exists, and it can be
 * claimed once any inbox message has report type 5.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidNPCMission : MissionBase  {
	
	public RaidNPCMission(){
 		mission_path = 3;
 		mission_id = 3;
 		mission_fullid = "303";
		
		InitMission();
	}
	
	public override bool CanComplete(){
		return EnoughSoldiers((int)GameEngineLib.EnumPersonClasses.e_spademan, 1);
	}
	
	public override bool ReadyToClaim(){
		
		GameEngine gameEngine = GameEngine.Instance();
		
		List<InboxMessageData> messages = gameEngine.InboxMessages();

		bool reportFound = false;
		
		// Stops at the first match; an empty inbox gives false.
		foreach (InboxMessageData messageData in messages) {
			if(messageData.reportType == 5) {
				reportFound = true;
				break;
			}
		}
		
		
		return reportFound;
	}
}
