/*
 * Wraps a HeroData with owner, army and display state. UpdateListData sets home town, status and
 * armyId from a list message and looks up the matching ArmyDetails. UpdateData replaces heroData
 * and derives upkeep, speed and loot from the shared unit attribute table indexed by class. Both
 * raise heroUpdateEvent. While the hero has an army, status text comes from that army's
 * ArmyStatusString. The in-town, idle and moving checks compare armyId against 300.
 */
using UnityEngine;
using GameEngineLib;

public class HeroDetails : GameLogObject 
{
	/// <summary>
	/// A dead hero is the injured state of the wire; the awake spell makes it resurrecting.
	/// </summary>
	public enum StatusTypes
	{
		Status_Dead			= EnumHeroStateIds.g_HERO_STATE_INJURED,
		Status_Resurrecting	= EnumHeroStateIds.g_HERO_STATE_AWAKING,
	}

	public HeroData heroData = new HeroData();
		
	public string heroName = string.Empty;
	public string ownerName = string.Empty;
	public string heroIconName;
	public string heroSlogan = string.Empty;
	
	public uint ownerId;
	public uint time_to_destination;
	public ushort cost_gold;	
	/// <summary>
	/// Default value that IsHeroInTown, IsHeroIdle and the marching checks compare against.
	/// </summary>
	public ushort armyId = 300;
	public ushort upkeep_food;
	public ushort heroLootMax;
	public byte status;
	
	public ArmyDetails currentArmy;
	
	public bool isPlayerHero = true;
	
	private const int secsInHour = 60*60;
	private ushort _heroSpeed;

	public delegate void HeroDetailsUpdate();
	public event HeroDetailsUpdate heroUpdateEvent;

	/// <summary>
	/// Rows are indexed by classId and columns by the UNIT_ATTR constants. Read in UpdateData.
	/// </summary>
	private short [,] unitAttributes;
	
	public HeroDetails()
	{		
		ownerId = GameEngine.Instance().PlayerId();
		
		SharedConstantsUnitAttributes constsUnitAttributes = new SharedConstantsUnitAttributes();
		unitAttributes = constsUnitAttributes.UnitAttributes; 
	}
	
	
	public ushort heroSpeed
	{
		get
		{
			// While the hero is attached to an army, the army's speed wins. The setter only
			// changes the standalone value.
			return currentArmy == null ? _heroSpeed : currentArmy.armyData.speed;
		}
		set
		{
			_heroSpeed = value;
		}
	}
	
	public bool IsHomeTown(ushort currentTownX, ushort currentTownY)
	{		
		return (currentTownX == heroData.homeTownX && currentTownY == heroData.homeTownY);
	}
	
	public bool IsHeroFromCurrentTown()
	{		
		return IsHomeTown(GameEngine.Instance().CurrentOwnX(), GameEngine.Instance().CurrentOwnY());
	}
	
	public bool IsHeroInTown(ushort currentTownX, ushort currentTownY)
	{		
		// True with no army and armyId 300. Also true whenever status is wounded or coma, whatever
		// the army fields hold.
		return (currentArmy == null && armyId == 300) || status == GameEngine.HERO_STATUS_WOUNDED || status == GameEngine.HERO_STATUS_COMA;
	}
	
	private bool IsHeroMoving()
	{		
		return !(armyId == 300);
	}
	
	public bool IsHeroWounded()
	{
		// Lost hit points alone also count. Example: 40 of 50 is wounded even with status 0.
		if(status == GameEngine.HERO_STATUS_WOUNDED || status == GameEngine.HERO_STATUS_COMA || heroData.hitPoints < heroData.hitPointsMax)
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsHeroAtHome()
	{
		return IsHeroInTown(heroData.homeTownX,heroData.homeTownY);
	}	
	
	public bool IsHeroMarchingToFight()
	{
		return !(armyId == 300);
	}
	
	public bool IsHeroIdle()
	{
		return armyId == 300 && status == 0;
	}
	
	public bool IsHeroPreparingForBattle()
	{
		return !(armyId == 300);
	}
	
	
	/// <summary>
	/// The army lookup by id may return null. heroSpeed then falls back to the standalone value.
	/// </summary>
	public void UpdateListData(HeroListGetMessage.HeroDataItem data)
	{		
		heroData.homeTownX = data.homeTownX;
		heroData.homeTownY = data.homeTownY;
		status = data.state;
		armyId = data.armyId;
		
		currentArmy = GameEngine.Instance().GetComponent<HeroEngine>().GetArmyDetailsById(armyId);
		if(heroUpdateEvent != null) heroUpdateEvent();
	}
	
	/// <summary>
	/// classId must be a valid row of unitAttributes. Upkeep, speed and loot are overwritten on
	/// every call, and status is taken from newData.state.
	/// </summary>
	public void UpdateData(HeroData newData)
	{
		heroData = newData;		
		
		ushort upkeepFood = (ushort)unitAttributes[heroData.classId,GameEngine.UNIT_ATTR_LOCK_OUP_FOOD];			
		upkeep_food = (ushort) upkeepFood;
			
		status = newData.state;
		
		heroSpeed = (ushort)unitAttributes[heroData.classId,GameEngine.UNIT_ATTR_SPEED];	
		heroLootMax = (ushort)unitAttributes[heroData.classId,GameEngine.UNIT_ATTR_LOOT];		

		if(heroUpdateEvent != null) heroUpdateEvent();
	}
	
	public string HeroStatusShort()
	{
		if(IsHeroIdle())
		{
			return "Idle";
		}
		else if(IsHeroWounded())
		{
			return "Wounded";
		}

		return "busy";
	}
	
	/// <summary>
	/// Checks run in order: the army's status first, then at home in town, dead, and coma.
	/// </summary>
	public string HeroStatusString(bool longVersion = true)
	{
		string heroStatusString = string.Empty;		
		
		if(currentArmy != null)
		{
			heroStatusString = currentArmy.ArmyStatusString(longVersion);
		}
		else if(IsHeroAtHome() && status == GameEngine.HERO_STATUS_IN_TOWN)
		{
			heroStatusString = Language.Get("%%STR_HERO_AT_HOME");
		}
		else if(status == GameEngine.HERO_STATUS_DEAD)
		{
			heroStatusString = Language.Get("%%STR_HERO_DEAD");			
		}
		else if(status == GameEngine.HERO_STATUS_COMA)
		{
			heroStatusString = Language.Get("%%STR_HERO_AWAKING");
			
			if(longVersion)
			{
				// Coma time is measured against the player's spellCastReadyAt and is appended only
				// while it is positive.
				System.TimeSpan timeRemaining = System.TimeSpan.FromSeconds(GameEngine.Instance().RemainingTime(GameEngine.Instance().PlayerDetails().spellCastReadyAt));
						
				if(timeRemaining.TotalSeconds > 0)
				{
					heroStatusString = heroStatusString + " " + string.Format(Language.Get("%%STR_TIME_REMAINING"),string.Format(LanguageWrapper.GetShortTimeFormat(),timeRemaining.Hours+timeRemaining.Days*24,timeRemaining.Minutes,timeRemaining.Seconds));
				}
			}
		}

		return heroStatusString;
	}
	
	public string TimeRemainingString()
	{
		// Same clamping and hour folding as ArmyDetails.TimeRemainingString, based on
		// time_to_destination.
		System.TimeSpan timeRemaining = System.TimeSpan.FromSeconds(GameEngine.Instance().RemainingTime(time_to_destination));
		
		if(timeRemaining.TotalSeconds < 0)
		{
			timeRemaining = System.TimeSpan.FromSeconds(0);
		}		
		
		return string.Format(LanguageWrapper.GetShortTimeFormat(),timeRemaining.Hours+timeRemaining.Days*24,timeRemaining.Minutes,timeRemaining.Seconds);
	}
	
	public int TimeToDestinationInSec()
	{
		return GameEngine.Instance().RemainingTime(time_to_destination);
	}
	
	/// <summary>
	/// Both powers come from the current hitPoints and the class's base power. They stay as stored
	/// until this is called again.
	/// </summary>
	public void CalculateBattlePower()
	{
		HeroEngine heroEngine = GameEngine.Instance().GetComponent<HeroEngine>();
		
		heroData.defencePower = CommonUtils.GetHeroPower(heroData.hitPoints, heroEngine.GetDefensePowerByClassId(heroData.classId));
		heroData.offencePower = CommonUtils.GetHeroPower(heroData.hitPoints, heroEngine.GetAttackPowerByClassId(heroData.classId));
	}
}
