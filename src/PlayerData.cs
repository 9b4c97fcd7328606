/*
 * Holds the local player's currency, mana, spell and coalition state. ParseRegData fills it at
 * registration and ParseDetailsData on each details message. ParseDetailsData raises the mana
 * event, schedules one mana increment after 3600/mana_delta seconds and reports spell status. If a
 * spell is still pending, it also hooks CheckSpellReadyAt onto the one-second game tick. Once the
 * ready time plus penalty passes, CheckSpellReadyAt clears the spell, refreshes an awakened hero,
 * unhooks itself and asks GameEngine for player data again.
 */
using UnityEngine;

public class PlayerData : GameBaseObject {
	
	public delegate void SpellCastStatusChanged(bool emitting);
	public delegate void ManaChanged();
	public delegate void CurrentSpellCastFinished();
	public delegate void CoalitionIdChanged();

	public event SpellCastStatusChanged spellCastStatusChanged;
	public event ManaChanged manaChangedEvent;
	public event CurrentSpellCastFinished currentSpellCastFinishedEvent;
	public event CoalitionIdChanged coalitionIdChangedEvent;
		
	private uint _playerId;
	public uint playerId 
	{ 
		get {
			return _playerId;
		}
		set {
			// Every assignment is logged.
			LogError("PlayerData::playerId - PLAYED ID SET TO: "+value);
			_playerId = value;
		}
	}
	
	public uint gold = 0;
	public int gold_delta = 0;
	public uint mana = 0;
	public uint mana_max = 0;
	public ushort mana_delta = 0;
	public uint virtualMoney = 0;
	public ushort moonstoneWeb;
	public ushort moonstoneAndroid;
	public string playerIdStr;
	public string playerName;
	public byte spellCastId;
	public uint spellCastTarget;
	public uint spellCastReadyAt;
	public ushort capitalX = CommonConstants.NPC_TOWN_X;
	public ushort capitalY = CommonConstants.NPC_TOWN_Y;
	public string casterMod = string.Empty;
	
	private ushort mCoalitionId = CommonConstants.NPC_COALITION_ID;
	public ushort coalitionId 
	{ 
		get {
			return mCoalitionId;
		}
		set {
			// The event fires only on a real change with a subscriber. The value is stored in both
			// branches.
			if(mCoalitionId != value && coalitionIdChangedEvent != null)
			{
				mCoalitionId = value;
				coalitionIdChangedEvent();
			}
			else
			{
				mCoalitionId = value;
			}
		}
	}
	
	public PlayerData()
	{
	}
	
	public void ParseRegData(PlayerRegMessage msg)
	{
		Log("PlayerData.ParseRegData()");
		
		capitalX = msg.	capitalX;
		capitalY = msg.capitalY;		
		
		playerId = msg.playerUserId;
		playerIdStr = playerId + string.Empty;
	}
	
	private void IncreaseMana()
	{
		LogError("PlayerData::IncreaseMana");
		// Capped at mana_max. The event fires only when mana actually rises.
		if(mana < mana_max)
		{
			mana++;
			if(manaChangedEvent != null)
			{
				manaChangedEvent();
			}
		}
	}
	
	public void ParseDetailsData(PlayerDataMessage msg)
	{
		Log("PlayerData.ParseDetailsData()");
		
		coalitionId = msg.coalition_id;
		spellCastId = msg.spellCastId;
		spellCastTarget = msg.spellCastTarget;
		spellCastReadyAt = msg.spellCastReady;
		
		gold = msg.gold;
		gold_delta = msg.gold_delta;
		mana = msg.mana;
		
		if(manaChangedEvent != null)
		{
			manaChangedEvent();
		}
		
		mana_delta = msg.mana_delta;
		
		CancelInvoke("IncreaseMana");
		// The delay in seconds is 3600 divided by mana_delta, so a delta of 12 gives 300 seconds.
		// CancelInvoke first leaves only one increment pending.
		Invoke("IncreaseMana",3600f / mana_delta);
		
		mana_max = msg.mana_max;
		
		virtualMoney = msg.virtualMoney;
		
		moonstoneWeb = msg.moonstoneWeb;
		moonstoneAndroid = msg.moonstoneAndroid;
		
		// Reports full mana as active spell status. A pending spell below reports true again
		// further down.
		if(mana == mana_max)
		{
			if(spellCastStatusChanged != null)
			{
				spellCastStatusChanged(true);
			}
		}
		else
		{
			if(spellCastStatusChanged != null)
			{
				spellCastStatusChanged(false);
			}
		}
		
		//run the spell rebuy timer
		if(spellCastId != GameEngine.CASTER_EMPTY_SPELL_ID && 
			spellCastId != GameEngine.CASTER_SPELL_REMOVE_MOD && 
			GameEngine.Instance().RemainingTime((uint)spellCastReadyAt) > 0 && spellCastReadyAt != uint.MaxValue)
		{			
			// Removing before adding keeps a single subscription across repeated details messages.
			GameEngine.Instance().gameTime.OneSecChanged -= CheckSpellReadyAt;
			GameEngine.Instance().gameTime.OneSecChanged += CheckSpellReadyAt;
			
			if(spellCastStatusChanged != null)
			{
				spellCastStatusChanged(true);
			}
		}
	}
	
	private void CheckSpellReadyAt()
	{	
		// The ready moment is delayed by CASTER_SECONDS_PENALTY seconds.
		if(GameEngine.Instance().RemainingTime(spellCastReadyAt + GameEngine.CASTER_SECONDS_PENALTY) <= 0)
		{
			if(spellCastId == GameEngine.CASTER_SPELL_AWAKE_HERO)
			{
				LogError("PlayerData::CheckSpellReadyAt - hero awaken, id: "+spellCastTarget);
				GameEngine.Instance().GetComponent<HeroEngine>().RefreshHero((byte)spellCastTarget);
			}
			
			spellCastId = GameEngine.CASTER_EMPTY_SPELL_ID;
			
			if(spellCastStatusChanged != null)
			{
				spellCastStatusChanged(false);
			}
			
			if(currentSpellCastFinishedEvent != null)
			{
				currentSpellCastFinishedEvent();
			}
			
			// MaxValue marks no pending ready time, which the gate in ParseDetailsData excludes.
			spellCastReadyAt = uint.MaxValue;
			GameEngine.Instance().gameTime.OneSecChanged -= CheckSpellReadyAt;
			GameEngine.Instance().GetPlayerData(false);			
		}
	}

	public void DecreaseGold(ushort goldToDecrease)
	{
		gold -= goldToDecrease;
	}
	
	public void DecreaseMana(ushort manaToDecrease)
	{
		// Clamps at zero. Example: mana 3 minus 5 gives 0.
		if(manaToDecrease > mana)
		{
			mana = 0;	
		}
		else
		{
			mana -= manaToDecrease;
		}
	}

	public bool IsCastingSpell()
	{
		return !(spellCastId == GameEngine.CASTER_EMPTY_SPELL_ID);
	}
}
