/*
 * Mission "401" on path 4. It can complete once the hero engine lists at least one hero, and it is
 * ready to claim once a shared mission has a timeOfExpire other than uint.MaxValue.
 */
using UnityEngine;
using System.Collections;

public class IntroToMissions : MissionBase {

	public IntroToMissions() {
		mission_path = 4;
		mission_id = 1;
		mission_fullid = "401";
		
		InitMission();
	}
	
	public override bool CanComplete() {
		int count = GameEngine.Instance().GetComponent<HeroEngine>().HeroList().Count;
		return (count > 0);
	}
	
	public override bool ReadyToClaim() {
		ArrayList sharedMissions = GameEngine.Instance().MissionEngine().SharedMissions();
		bool activeMissionFound = false;
		foreach(SharedMissionDetails shared in sharedMissions) {
			// Entries at uint.MaxValue are skipped and the first other value ends the scan, so an
			// empty list yields false.
			if(shared.timeOfExpire != uint.MaxValue) {
				activeMissionFound = true;
				break;
			}
		}
		return activeMissionFound;
	}
}
