/*
 * Mission 404, claimable once the HeroEngine hero list holds two or more heroes.
 */
using UnityEngine;

public class RecruitMoreHeroes : MissionBase  {

	public RecruitMoreHeroes(){
 		mission_path = 4;
 		mission_id = 4;
 		mission_fullid = "404";	
		InitMission();
	}
	
	public override bool ReadyToClaim(){
		return GameEngine.Instance().GetComponent<HeroEngine>().HeroList().Count > 1;
	}
}
