/*
 * Base class for missions. Each subclass sets mission_path, mission_id and mission_fullid in its
 * constructor, then calls InitMission, which caches the GameEngine and fills the localized texts
 * and reward numbers through RefreshTexts. Subclasses override ReadyToClaim and CanComplete with
 * checks built from EnoughSoldiers, BuildingExists or NameChanged. The TownGameServer is looked up
 * lazily from the object tagged "Landscape". When no town server is found, building checks fall
 * back to WorldTownEngine. ClaimMission sends the claim to the server and records an analytics
 * design event.
 */
using UnityEngine;
using System.Collections;

public class MissionBase : GameLogObject {

	public string description;
	public string long_description;
	public string summary_description;
	public string reward_label;
	public ushort mission_path;
	public ushort mission_id;
	public string mission_fullid;
	public ushort mission_target;
	/// <summary>
	/// Cached lookup that stays null until a "Landscape" object with a TownGameServer is found.
	/// Awake, BuildingExists, GetBuildings and TownServer() all retry the lookup.
	/// </summary>
	protected TownGameServer townServer;
	protected GameEngine gameEngine;

	/// <summary>
	/// The reward fields below are filled by GetMissionRewards; rew_vMoney is set only when the
	/// table's kind column is 1, and rew_special only when it is 2.
	/// </summary>
	public ushort rew_lumber;
	public ushort rew_stone;
	public ushort rew_iron;
	public ushort rew_gold;
	public bool hasVirtualMoney;
	public bool hasSpecialReward;
	public ushort rew_vMoney;
	public ushort rew_special;


	public MissionBase() {
	}
	
	/// <summary>
	/// The base returns false, so a mission that does not override this can never be claimed;
	/// RefreshTexts also uses it to pick the long text.
	/// </summary>
	public virtual bool ReadyToClaim() {
		return false;
	}

	public virtual bool CanComplete(){
		return true;	
	}

	void Awake ()
	{		
		GameObject townLandscape = GameObject.FindGameObjectWithTag("Landscape");
		
		if (townLandscape != null) {
			townServer = townLandscape.GetComponent<TownGameServer>();
		} 
	}
	
	/// <summary>
	/// Must run after the id fields are set, because the text keys and the reward lookup read
	/// mission_fullid, mission_path and mission_id.
	/// </summary>
	protected void InitMission(){
		gameEngine = GameEngine.Instance();
		
		RefreshTexts();
		
		if(gameEngine == null){
			Debug.LogError("GameEngine not found. Check the code!!");
		}		
	}
	
	/// <summary>
	/// Each id is cast to byte, so values above 255 wrap; mission "202" sends the design event
	/// "Tutorial:step_202".
	/// </summary>
	public virtual void ClaimMission(){
		GameEngine.Instance().Server().PlayerMissionClaim((byte)mission_path,(byte)mission_id,(byte)mission_target,0);
		GA_WarCaster.DesignEvent("Tutorial:step_"+mission_fullid);	
	}

	// SHORT DESCRIPTION
	protected string ShortDescription() {
		// For mission "202" this asks the "Missions" group for the key "%%MISSION_202_short".
		return Language.Get("%%MISSION_"+mission_fullid+"_short", "Missions");
	}

	// LONG DESCRIPTION
	protected string LongDescription() {
		return Language.Get("%%MISSION_"+mission_fullid+"_long", "Missions");
	}

	// SUMMARY DESCRIPTION
	protected string SummaryDescription() {
		return Language.Get("%%MISSION_"+mission_fullid+"_summary", "Missions");
	}

	protected string CompletedDescription() {
		return Language.Get("%%MISSION_"+mission_fullid+"_complete", "Missions");
	}
	
	// SET REWARD LABEL
	protected string SetRewardLabel() {
		return Language.Get("%%MISSION_reward", "Missions");
	}

	/// <summary>
	/// Calling this again after the game state changes switches long_description between the
	/// completed text and the normal text.
	/// </summary>
	public void RefreshTexts(){
		description = ShortDescription(); 
		summary_description = SummaryDescription(); 
		reward_label = SetRewardLabel();
		GetMissionRewards();
		
		if (ReadyToClaim()) {
			long_description = CompletedDescription();
		} else {
			long_description = LongDescription();
		}
	}

	/// <summary>
	/// Counts every soldier of the class: idle, injured at home, injured while traveling,
	/// traveling, and in recruitment. For example, 1 idle + 0 injured + 1 traveling + 1 recruiting
	/// = 3, which meets a target of 3.
	/// </summary>
	protected bool EnoughSoldiers(int soldierType, ushort targetAmount){
		
		HeroEngine heroEngine = GameEngine.Instance().GetComponent<HeroEngine>();
		
		uint idleSoldiers 		= heroEngine.GetCurrentIdleSoldiersByClass(soldierType);

		uint injuredSoldiers = heroEngine.GetInjuredHeadcountByClass(soldierType);

		injuredSoldiers += heroEngine.GetTravelingInjuredSoldiersByClass(soldierType);
		
		uint travelingSoldiers 	= heroEngine.GetTravelingSoldiersByClass(soldierType);
		
		// Refreshes the town server cache; recruits are counted only when a town server is
		// present.
		TownServer();
		
		uint soldiersInRecruit 	= 0;
		
		if(townServer != null) {
			soldiersInRecruit = townServer.GetCurrentRecruitHeadcountByClass(soldierType);
		}

		return (idleSoldiers + injuredSoldiers + travelingSoldiers + soldiersInRecruit >= targetAmount);
	}
	
	/// <summary>
	/// Defaults to minimum level 1 and a count of 1.
	/// </summary>
	protected bool BuildingExists(int buildingId){
		return (BuildingExists(buildingId, 1, 1));
	}
	
	protected bool BuildingExists(int buildingId, int minLevel){
		return (BuildingExists(buildingId, minLevel, 1));
	}
	
	/// <summary>
	/// Outside town, a count of 1 compares the WorldTownEngine building level against minLevel,
	/// while larger counts compare only the building count and ignore minLevel. In town, buildings
	/// are counted when their level is at least minLevel; for example, farms at levels 3, 5 and 6
	/// with minLevel 5 and amount 2 give a count of 2, so the result is true.
	/// </summary>
	protected bool BuildingExists(int buildingId, int minLevel, int amountOfBuildings){
		
		bool returnValue 		= false;
		int buildingExists 		= 0;
		
		// error checking
		if(townServer == null){
			GameObject townLandscape = GameObject.FindGameObjectWithTag("Landscape");
			if (townLandscape != null) {
				townServer = townLandscape.GetComponent<TownGameServer>();
			}
		}
		
		// error checking
		if(gameEngine == null) {
			gameEngine = GameEngine.Instance();
		}
		
		if(townServer == null) {
			
			if(amountOfBuildings == 1) {
				return (gameEngine.GetComponent<WorldTownEngine>().GetBuildingLevelByType((ushort)buildingId) >= minLevel);		
			} else {
				return (gameEngine.GetComponent<WorldTownEngine>().GetBuildingCountlByType((ushort)buildingId) >= amountOfBuildings);		
			}
		} else { // Town
			
			ArrayList buildings 	= GetBuildings(buildingId);
			
			foreach(BuildingBehavior building in buildings) {
				BuildingDetails buildingDetail 	= building.Details();
				
				// Buildings without details are skipped, not counted.
				if(buildingDetail != null) {
					if(buildingDetail.buildingLevel >= minLevel) {
						buildingExists ++;
					}
				}
				
				// Once the count is reached, the result stays true for the rest of the loop.
				if(buildingExists >= amountOfBuildings) { // We have enough buildings
					returnValue 	= true;
				}
			} // foreach
		} // Town
		
		Log ("Building found: " + returnValue + ". Type: " + buildingId + ", Amount: " + buildingExists);
		return returnValue;
	}

	
	/// <summary>
	/// Returns true only when the engine is cached and the player name no longer contains
	/// "NewPlayer".
	/// </summary>
	protected bool NameChanged() {
		bool returnValue = false;
		
		if(gameEngine != null){
			if(!gameEngine.PlayerDetails().playerName.Contains("NewPlayer"))
				returnValue = true;
		}

		return returnValue;
	}


	// Get building
	private ArrayList GetBuildings(int buildingId) {
		
		// Returns an empty list when there is no landscape object or no server component, so the
		// loop in BuildingExists finds nothing.
		if(townServer == null) {
			GameObject townLandscape = GameObject.FindGameObjectWithTag("Landscape");
			
			if (townLandscape != null) {
				townServer = townLandscape.GetComponent<TownGameServer>();
				
				if (townServer != null) {
					return townServer.FindBuildings(buildingId);
				} else {
					return new ArrayList();
				}
			} else {
				return new ArrayList();
			}
		} else {
			return townServer.FindBuildings(buildingId);
		}
	}

	/// <summary>
	/// Table columns are: 0 path, 1 id, 2 gold, 3 iron, 4 lumber, 5 stone, 6 extra-reward kind, 7
	/// extra amount. A later matching row overwrites an earlier one, and the fields keep their old
	/// values when no row matches.
	/// </summary>
	private void GetMissionRewards() {
		GameEngineLib.SharedConstantsMissionRewards missionRewards = new GameEngineLib.SharedConstantsMissionRewards();
		ushort[,] missions = missionRewards.MissionRewards;

		for(int i=0; i<missions.GetLength(0); i++) {
			if(missions[i,0] == mission_path && missions[i,1] == mission_id) { // path and mission match
				rew_gold = missions[i,2];
				rew_iron = missions[i,3];
				rew_lumber = missions[i,4];
				rew_stone = missions[i,5];
				hasVirtualMoney = (missions[i,6] == 1);
				
				if(hasVirtualMoney) {
					rew_vMoney = missions[i,7];
				}
				
				hasSpecialReward = (missions[i,6] == 2);
				
				if(hasSpecialReward) {
					rew_special = missions[i,7];
				}
			}
		}
	}

	/// <summary>
	/// Lazy getter that can still return null when no town landscape exists.
	/// </summary>
	public TownGameServer TownServer() {
		
		if(townServer == null) {
			GameObject townLandscape = GameObject.FindGameObjectWithTag("Landscape");
			
			if (townLandscape != null) {
				townServer = townLandscape.GetComponent<TownGameServer>();
			}
		}
		return townServer;
	}
}
