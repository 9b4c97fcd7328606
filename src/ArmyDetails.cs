/*
 * Holds one army's ArmyData and derives from it the army's target town, its direction relative to
 * the current own town, and its display text. InitNewArmy reads isReinforcement and the army
 * state. From these it picks which coordinates WorldTownEngine resolves into a cached TownInfo.
 * For mission states it instead subscribes to the mission engine and fills a TownInfo from the
 * shared mission. UpdateArmyData and UpdateArmyDataCallBack replace or patch the data, recompute
 * isReinforcement and isReturning, and raise armyUpdateEvent. The name, player and coordinate
 * getters read targetInfo first and fall back to stored strings or raw coordinates.
 */
using UnityEngine;
using System.Collections;

public class ArmyDetails : GameLogObject 
{
	/// <summary>
	/// Read by InitNewArmy before it branches. UpdateArmyData recomputes it as true whenever the
	/// home town differs from the current own town.
	/// </summary>
	public bool isReinforcement = false;
	public ArmyData armyData = new ArmyData();
	public uint timeStamp;
	public uint startOfAttack;
	/// <summary>
	/// Combined with isReturning and isReinforcement by IsIncoming and IsOutgoing.
	/// GetArmyAttributes only computes loot capacity when this is true.
	/// </summary>
	public bool isPlayerArmy = true;
	/// <summary>
	/// True when the destination equals the current own town coordinates. Set by InitNewArmy and
	/// UpdateArmyData.
	/// </summary>
	public bool isReturning = false;
	public string incomingReportId = string.Empty;
	
	/// <summary>
	/// Town resolved for the army's target. While it is set, it overrides the coordinates from
	/// TargetX/TargetY and the strings from armyName and targetPlayer. It stays null until
	/// InitNewArmy, UpdateArmyData or a mission refresh assigns it.
	/// </summary>
	private TownInfo targetInfo;
	/// <summary>
	/// Looked up by army state only while null, then kept, so later refreshes reuse the same
	/// mission.
	/// </summary>
	private SharedMissionDetails currentMission;
	
	/// <summary>
	/// Fallback strings, returned by armyName and targetPlayer only while targetInfo is null.
	/// </summary>
	private string _armyName = string.Empty;
	private string _ownerName = string.Empty;
	
	public float current_location_x;
	public float current_location_y;
	public Transform tileObject;
	

	public delegate void ArmyDetailsUpdate();
	/// <summary>
	/// Raised at the end of InitNewArmy and UpdateArmyData. Mission refreshes on their own do not
	/// raise it.
	/// </summary>
	public event ArmyDetailsUpdate armyUpdateEvent;

	/// <summary>
	/// The owner defaults to the local player. Both soldier arrays get eight slots. Every hero slot
	/// starts as HERO_CARRIER_EMPTY, so hero counts start at zero.
	/// </summary>
	public ArmyDetails()
	{
		armyData = new ArmyData();
		armyData.ownerUserId = GameEngine.Instance().PlayerId();
		armyData.soldiers = new uint[8];
		armyData.soldiersInjured = new uint[8];
		armyData.hero_ids = new byte[GameEngine.HERO_CARRIER_MAX];
		
		for(int i=0;i<armyData.hero_ids.Length;i++)
		{
			armyData.hero_ids[i] = GameEngine.HERO_CARRIER_EMPTY;
		}
	}
	
	public uint OwnerId() 
	{
		return armyData.ownerUserId;
	}
	
	/// <summary>
	/// Removes the mission handler that InitNewArmy may have added. Removing a handler that was
	/// never added has no effect. The null check skips this when the engine instance is already
	/// gone.
	/// </summary>
	private void OnDestroy()
	{
		if(GameEngine.Instance() != null)
		{
			GameEngine.Instance().MissionEngine().missionRefreshed -= HandlemissionRefreshed;
		}
	}
	
	
	/// <summary>
	/// Branch order decides the target. Armies owned by someone else resolve their home town. For
	/// the player's own armies the checks run in this order: battle, the reinforcement flag,
	/// mission states, the reinforcing state, then plain travel. Example: an own army in
	/// TRAVELLING_TO_ATTACK, not a reinforcement, with destination (10,20) that is not the own
	/// town: isReturning is false, so the town at (10,20) is resolved.
	/// </summary>
	public void InitNewArmy()
	{
		WorldTownEngine townEngine = GameEngine.Instance().GetComponent<WorldTownEngine>();
		
		// Computed before the branches because the battle branch (through TargetX/TargetY) and the
		// final else both read it.
		isReturning = (armyData.destinationX == GameEngine.Instance().CurrentOwnX() && armyData.destinationY == GameEngine.Instance().CurrentOwnY());
		Log("InitArmy, is returning: " + isReturning + " destX: " + armyData.destinationX + ", destY: " + armyData.destinationY);
		
		if(armyData.ownerUserId != GameEngine.Instance().PlayerId())
		{
			targetInfo = townEngine.CreateAndAddNewTownInfo(armyData.homeTownX,armyData.homeTownY);
		}
		else
		{
			if(armyData.state == GameEngine.ARMY_STATE_PRE_BATTLE_ATT || armyData.state == GameEngine.ARMY_STATE_IN_BATTLE)
			{
				// On a first init targetInfo is still null here, so TargetX/TargetY fall back to
				// the destination. If the army is returning, they fall back to the start
				// coordinates instead.
				targetInfo = townEngine.CreateAndAddNewTownInfo(TargetX(),TargetY());
			}
			else if(isReinforcement)
			{
				targetInfo = townEngine.CreateAndAddNewTownInfo(armyData.startX,armyData.startY);
			}
			else if(IsArmyOnMission())
			{
				// Subscribing keeps targetInfo in step with later mission updates. The direct call
				// fills it at once rather than waiting for the next refresh.
				GameEngine.Instance().MissionEngine().missionRefreshed += HandlemissionRefreshed;
				HandlemissionRefreshed();
			}
			else if(IsReinforcing())
			{
				Log("Army is reinforcing init");
				// A reinforcing army's target is the town at its current position.
				targetInfo = townEngine.CreateAndAddNewTownInfo(armyData.currentX, armyData.currentY);
			}
			else
			{
				if(isReturning == false)
				{
					targetInfo = townEngine.CreateAndAddNewTownInfo(armyData.destinationX,armyData.destinationY);
				}
				else
				{
					targetInfo = townEngine.CreateAndAddNewTownInfo(armyData.startX,armyData.startY);
				}	
			}
		}
		
		// Owner ids inside the NPC range get localized town and owner names, replacing those from
		// the town engine.
		if(targetInfo != null && targetInfo.ownerPlayerId >= CommonConstants.NPC_MIN_OWNER_ID && targetInfo.ownerPlayerId <= CommonConstants.NPC_MAX_OWNER_ID)
		{
			targetInfo.name = LanguageWrapper.GetNPCTownName(targetInfo.ownerPlayerId);
			targetInfo.owner_name = LanguageWrapper.GetNPCPlayerName(targetInfo.ownerPlayerId);
		}
		
		if(armyUpdateEvent != null) armyUpdateEvent();
	}
	
	
	/// <summary>
	/// Without targetInfo: a moving or battling army that is not returning gives destinationX. A
	/// returning army gives startX. Anything else gives 1000. Example: a returning army with startX
	/// 55 gives 55.
	/// </summary>
	public ushort TargetX()
	{
		if (targetInfo != null)
		{
			return targetInfo.townX;
		}
		else
		{
			if(IsArmyMoving() || IsArmyInBattle())
			{
				if(isReturning == false)
				{
					return armyData.destinationX;
				}
			}
			
			if(isReturning)
			{
				return armyData.startX;
			}
			else
			{
				return 1000;
			}
		}
	}
	
	/// <summary>
	/// Mirrors TargetX on the Y coordinates, with the same fallback order and the same 1000
	/// default.
	/// </summary>
	public ushort TargetY()
	{
		if (targetInfo != null)
		{
			return targetInfo.townY;
		}
		else
		{
			if(IsArmyMoving()|| IsArmyInBattle())
			{
				if(isReturning == false)
				{
					return armyData.destinationY;
				}
			}
			
			if(isReturning)
			{
				return armyData.startY;
			}
			else
			{
				return 1000;
			}
		}
	}
	
	/// <summary>
	/// Creates a bare TownInfo when none exists, without going through the town engine. It then
	/// fills coordinates and names from the mission found for the army's state. If no mission
	/// matches, it uses the destination and the returning label. Once targetInfo exists, the
	/// armyName getter returns targetInfo.name, so the armyName assignments only change the
	/// fallback field.
	/// </summary>
	private void HandlemissionRefreshed()
	{
		Log("ArmyDetails::missionRefreshed");
		
		if(targetInfo == null)
		{
			targetInfo = new TownInfo();
		}

		if(currentMission == null)
		{
			currentMission = GameEngine.Instance().MissionEngine().GetSharedMissionByArmyStatus(armyData.state);
		}
			
		if(currentMission != null)
		{
			Log("currentMission != null");
			targetInfo.townX = currentMission.x;
			targetInfo.townY = currentMission.y;
			armyName = Language.Get("%%MISSION_HERO_ON_MISSION");	
			targetInfo.owner_name = currentMission.MissionName();
			targetInfo.name = Language.Get("%%MISSION_HERO_ON_MISSION");
		}
		else
		{
			targetInfo.townX = armyData.destinationX;
			targetInfo.townY = armyData.destinationY;
			armyName = Language.Get("%%MISSION_HERO_ON_MISSION");
			targetInfo.owner_name = Language.Get("%%MISSION_HERO_ON_MISSION_RETURNING");
			targetInfo.name = Language.Get("%%MISSION_HERO_ON_MISSION");
		}
	}
	
	/// <summary>
	/// Null input is logged and ignored, and the old data stays. Mission states refresh targetInfo
	/// from the mission. Reinforcing armies not flagged as reinforcements get the town at their
	/// current position. The flags are recomputed only afterwards, so that branch still sees the
	/// previous isReinforcement value.
	/// </summary>
	public void UpdateArmyData(ArmyData newData)
	{
		LogError("ArmyDetails::UpdateArmyData");
		
		if (newData == null)
		{
			LogError("New army data is NULL!");
			return;
		}
		
		armyData = newData;
		
		if(IsArmyOnMission())
		{
			Log("Army is on a mission! - updateData");
			HandlemissionRefreshed();
		}
		else if(IsReinforcing() && !isReinforcement)
		{
			Log("Army is reinforcing");
			WorldTownEngine townEngine = GameEngine.Instance().GetComponent<WorldTownEngine>();
			targetInfo = townEngine.CreateAndAddNewTownInfo(armyData.currentX, armyData.currentY);
		}
		
		// Example: home town (5,5) with current own town (5,5) gives false. A destination of (5,5)
		// then makes isReturning true on the next line.
		isReinforcement = (!(armyData.homeTownX == GameEngine.Instance().CurrentOwnX () && armyData.homeTownY == GameEngine.Instance().CurrentOwnY()));
		isReturning = (armyData.destinationX == GameEngine.Instance().CurrentOwnX() && armyData.destinationY == GameEngine.Instance().CurrentOwnY());
		
		if(armyUpdateEvent != null) armyUpdateEvent();
		Log("UpdateArmyData, is returning: " + isReturning + " destX: " + armyData.destinationX + ", destY: " + armyData.destinationY);
	}
	
	/// <summary>
	/// Copies the move fields from the message into the existing armyData object. It then passes
	/// that same object through UpdateArmyData, so the flags and the event update as they would for
	/// a full replacement.
	/// </summary>
	public void UpdateArmyDataCallBack( ArmyMoveBackHomeMessage msg )
	{
		LogError("ArmyDetails::UpdateArmyDataCallBack");
		armyData.startX = msg.startX; armyData.startY = msg.startY; armyData.destinationX = msg.destinationX; 
		armyData.destinationY = msg.destinationY; armyData.speed = msg.speed; 
		armyData.timeAtDestination= msg.timeAtDestination; armyData.state = msg.state;
		UpdateArmyData(armyData);
	}
	
	public string armyName
	{
		// Once targetInfo exists, values given to the setter are stored but no longer returned.
		get { return targetInfo != null ? targetInfo.name : _armyName; }
		set { _armyName = value;}
	}
	
	public string targetPlayer
	{
		get
		{ 
			// For campaign towns whose owner id is at or below the NPC maximum, the town name is
			// shown instead of an owner name.
			if(targetInfo != null && targetInfo.isCampaignTown && targetInfo.ownerPlayerId <= CommonConstants.NPC_MAX_OWNER_ID)
			{
				return targetInfo.name;
			}
			else
			{
				return targetInfo != null ? targetInfo.owner_name : _ownerName; 
			}
		}
		set { _ownerName = value;}
	}
	
	public uint targetPlayerId
	{
		// Falls back to the army owner when there is no town or its owner id is 0.
		get { return targetInfo != null && targetInfo.ownerPlayerId != 0 ? targetInfo.ownerPlayerId : armyData.ownerUserId; }
	}
	
	public bool IsArmyOnMission()
	{	
		// Treats every state value from TRAVELLING_ON_MISSION through RETURNING_FROM_MISSION
		// inclusive as a mission, plus the separate reinforce-mission state.
		return (armyData.state >= GameEngine.ARMY_STATE_TRAVELLING_ON_MISSION && armyData.state <= GameEngine.ARMY_STATE_RETURNING_FROM_MISSION) || 
				armyData.state == GameEngine.ARMY_STATE_TRAVELLING_ON_MISSION_REINFORCE;
	}

	public bool IsIncoming()
	{
		// A reinforcement-flagged army counts as incoming only while it is not in the reinforcing
		// state. An own, non-returning, flagged army that is reinforcing is neither incoming nor
		// outgoing.
		return isReturning || !isPlayerArmy || (isReinforcement && !IsReinforcing());
	}

	public bool IsOutgoing()
	{
		return !isReturning && isPlayerArmy && !isReinforcement;
	}
	
	public bool IsArmyFromCurrentTown()
	{		
		return IsHomeTown(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY());
	}
	
	public bool IsHomeTown(ushort currentTownX, ushort currentTownY)
	{		
		return (currentTownX == armyData.homeTownX && currentTownY == armyData.homeTownY);
	}
	
	/// <summary>
	/// States not listed here return an empty string. The long version adds the target town name,
	/// the destination in brackets and the remaining time. In battle it adds only the remaining
	/// time. For the returning state, the town name is passed into the localized format string.
	/// </summary>
	public string ArmyStatusString(bool longVersion = false)
	{
		string heroStatusString = string.Empty;		
	 	string targetTownName   = targetInfo != null ? targetInfo.name : string.Empty;
	
		if(armyData.state == GameEngine.ARMY_STATE_TRAVELLING_TO_ATTACK)
		{
			heroStatusString = Language.Get("%%STR_HERO_ATTACKING");
			
			if(longVersion)
			{
				heroStatusString = heroStatusString + " " + targetTownName + " [" + armyData.destinationX + ", " + armyData.destinationY + "] ";
				heroStatusString = heroStatusString + " " +  string.Format(Language.Get("%%STR_TIME_REMAINING"),TimeRemainingString());
			}
		}
		else
		if(armyData.state == GameEngine.ARMY_STATE_TRAVELLING_TO_RAID)
		{
			heroStatusString = Language.Get("%%STR_HERO_RAIDING");
			
			if(longVersion)
			{
				heroStatusString = heroStatusString + " " + targetTownName +  " [" + armyData.destinationX + ", " + armyData.destinationY + "] ";
				heroStatusString = heroStatusString + " " +  string.Format(Language.Get("%%STR_TIME_REMAINING"),TimeRemainingString());
			}
		}
		else if(armyData.state == GameEngine.ARMY_STATE_PRE_BATTLE_ATT || armyData.state == GameEngine.ARMY_STATE_IN_BATTLE)
		{
			heroStatusString = Language.Get("%%STR_HERO_IN_BATTLE");
			
			if(longVersion)
			{
				heroStatusString = heroStatusString + " " +  string.Format(Language.Get("%%STR_TIME_REMAINING"),TimeRemainingString());
			}
		}
		else if(armyData.state == GameEngine.ARMY_STATE_RETURNING_FROM_ATTACK)
		{
			heroStatusString = (string.Format(Language.Get("%%STR_HERO_RETURNING"),targetTownName));
			
			if(longVersion)
			{
				heroStatusString = heroStatusString = (string.Format(Language.Get("%%STR_HERO_RETURNING"),targetTownName)) +
				" [" + armyData.destinationX + ", " + armyData.destinationY + "] ";
				heroStatusString = heroStatusString + " " +  string.Format(Language.Get("%%STR_TIME_REMAINING"),TimeRemainingString());
			}
		}
		else if(armyData.state == GameEngine.ARMY_STATE_TRAVELLING_ON_MISSION_REINFORCE)
		{
			heroStatusString = Language.Get("%%MISSION_HERO_ON_MISSION");
		}

		return heroStatusString;
	}
	
	/// <summary>
	/// Own armies compare slots against HERO_CARRIER_EMPTY. Other owners' armies compare against
	/// NPC_HERO_CARRIER_EMPTY.
	/// </summary>
	public uint GetArmyHeroCount()
	{
		uint ret = 0;
		
		for(int ii = 0; ii < armyData.hero_ids.Length; ii++)
		{
			if(armyData.ownerUserId == GameEngine.Instance().PlayerId())
			{
				if(armyData.hero_ids[ii] != GameEngine.HERO_CARRIER_EMPTY)
				{
					++ret;
				}
			}
			else
			{
				if(armyData.hero_ids[ii] != GameEngine.NPC_HERO_CARRIER_EMPTY)
				{
					++ret;
				}
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// For own armies, counts heroes in HeroEngine's full list whose armyId and class match. For
	/// other owners, each hero_ids slot value is compared directly with classId.
	/// </summary>
	public uint GetArmyHeroCountByClass(int classId)
	{
		uint ret = 0;
		HeroEngine heroEngine = GameEngine.Instance().GetComponent<HeroEngine>();
		
		if(armyData.ownerUserId == GameEngine.Instance().PlayerId())
		{
			foreach(HeroDetails hero in heroEngine.HeroListAll())
			{
				if(hero.armyId == armyData.armyId && hero.heroData.classId == classId)
				{
					++ret;
				}
			}
		}
		else
		{
			for(int ii = 0; ii < armyData.hero_ids.Length; ii++)
			{
				if(armyData.hero_ids[ii] == classId)
				{
					++ret;
				}
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Only own armies are counted, using HeroList rather than HeroListAll and requiring status 1.
	/// Other owners always give 0.
	/// </summary>
	public uint GetComaArmyHeroCountByClass(int classId)
	{
		uint ret = 0;
		HeroEngine heroEngine = GameEngine.Instance().GetComponent<HeroEngine>();
		
		if(armyData.ownerUserId == GameEngine.Instance().PlayerId())
		{
			foreach(HeroDetails hero in heroEngine.HeroList())
			{
				if(hero.armyId == armyData.armyId && hero.heroData.classId == classId && hero.status == 1)
				{
					++ret;
				}
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Sums only indices 1 through UNIT_CLASS_MARSHALL, skipping index 0 and any index above.
	/// Example: soldiers {9,3,4,0,...} gives 7 when UNIT_CLASS_MARSHALL is at least 2.
	/// </summary>
	public uint GetArmySoldierCount()
	{
		uint ret = 0;
		
		for(int ii = 0; ii < armyData.soldiers.Length; ii++)
		{
			if(ii > 0 && ii <= GameEngine.UNIT_CLASS_MARSHALL)
			{
				ret += armyData.soldiers[ii];
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Attack and defence are always copied. Loot stays 0 for flagged reinforcements that are not
	/// reinforcing, and for armies that are not the player's or are flagged as reinforcements.
	/// Otherwise loot is each carried hero's heroLootMax plus per-class unit loot times count.
	/// Example: one hero with 50, plus 10 class-1 soldiers at 20 each, gives 250.
	/// </summary>
	public void GetArmyAttributes(ref uint attackPower, ref uint defensePower, ref uint lootCapacity)
	{
		attackPower = armyData.attackPower;
		defensePower = armyData.defencePower;
		lootCapacity = 0;
		
		if(isReinforcement && IsReinforcing() == false)
		{
			return;
		}
		
		if(isPlayerArmy && isReinforcement == false)
		{
			HeroEngine heroEngine = GameEngine.Instance().GetComponent<HeroEngine>();
			ArrayList heroList = new ArrayList();
			
			for(int ii = 0; ii < armyData.hero_ids.Length; ii++)
			{
				if(armyData.hero_ids[ii] != GameEngine.HERO_CARRIER_EMPTY)
				{
					HeroDetails hero = heroEngine.GetHeroDataById(armyData.hero_ids[ii]);
					heroList.Add(hero);
					
					//kolik dokaze kazda hrdina unest
					lootCapacity += hero.heroLootMax;
				}
			}
						
			// Uses the same index range as GetArmySoldierCount.
			for(int ii = 0; ii < armyData.soldiers.Length; ii++)
			{
				if(ii > 0 && ii <= GameEngine.UNIT_CLASS_MARSHALL)
				{
					//kolika jednotka dokaze neset
					lootCapacity += (uint)(heroEngine.GetUnitLootByClassId(ii) * armyData.soldiers[ii]);
				}
			}
		}
	}
	
	public uint GetSoldiersByClassId(int classId)
	{
		// Out-of-range class ids return 0 instead of throwing.
		if(classId < 0 || classId >= armyData.soldiers.Length)
		{
			return 0;
		}
		
		return armyData.soldiers[classId]; 
	}
	
	public uint GetInjuredSoldiersByClassId(int classId)
	{
		if(classId < 0 || classId >= armyData.soldiersInjured.Length)
		{
			return 0;
		}
		
		return armyData.soldiersInjured[classId]; 
	}
	
	/// <summary>
	/// A negative remaining time is clamped to zero. Days are folded into hours, so 1 day 2 h 3 m 4
	/// s formats as 26, 3, 4.
	/// </summary>
	public string TimeRemainingString()
	{
		System.TimeSpan timeRemaining = System.TimeSpan.FromSeconds(GameEngine.Instance().RemainingTime(armyData.timeAtDestination));
		
		if(timeRemaining.TotalSeconds < 0)
		{
			timeRemaining = System.TimeSpan.FromSeconds(0);
		}		
		
		return string.Format(LanguageWrapper.GetShortTimeFormat(),timeRemaining.Hours+timeRemaining.Days*24,timeRemaining.Minutes,timeRemaining.Seconds);
	}
	
	public bool IsArmyMoving()
	{
		// Includes mission and caravan states. TargetX/TargetY use this to choose the destination
		// fallback.
		return armyData.state == GameEngine.ARMY_STATE_RETURNING_FROM_ATTACK 
		|| armyData.state == GameEngine.ARMY_STATE_TRAVELLING_TO_ATTACK 
		|| armyData.state == GameEngine.ARMY_STATE_TRAVELLING_TO_RAID 
		|| armyData.state == GameEngine.ARMY_STATE_RETURNING_FROM_RAID 		
		|| IsArmyOnMission() || IsCaravan();
	}
	
	public bool IsArmyInBattle()
	{
		return armyData.state == GameEngine.ARMY_STATE_PRE_BATTLE_ATT || armyData.state == GameEngine.ARMY_STATE_IN_BATTLE;
	}

	public bool IsReinforcing()
	{
		return armyData.state == GameEngine.ARMY_STATE_REINFORCEMENT;
	}
	
	public bool IsCaravan()
	{
		return armyData.state == GameEngine.ARMY_STATE_TRAVELLING_CARAVAN 
			|| armyData.state == GameEngine.ARMY_STATE_TRAVELLING_CARAVAN_RETURNING;
	}
	
	/// <summary>
	/// Checks against HERO_CARRIER_EMPTY whatever the owner, unlike GetArmyHeroCount.
	/// </summary>
	public bool HasHeroes()
	{
		bool hasHero = false;
		
		for(int ii = 0; ii < armyData.hero_ids.Length; ii++)
		{
			if(armyData.hero_ids[ii] != GameEngine.HERO_CARRIER_EMPTY)
			{
				hasHero = true;
				break;
			}
		}
		
		return hasHero;
	}
}
