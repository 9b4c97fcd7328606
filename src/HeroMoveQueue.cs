/*
 * Tracks heroes and armies that are travelling, keeps each list sorted by arrival time, and raises
 * events so other code can redraw the queue. AddArmy (and the unused-from-outside AddHero) insert
 * or replace entries and subscribe LoopQueues to the game's once-per-second timer when it is not
 * already subscribed. Each tick LoopQueues collects everything that has arrived, then handles it:
 * enemy attacks and raids turn into battle entries with a new end time, and other arrivals are
 * removed and followed by server refresh requests. When both lists are empty the timer
 * subscription is dropped and loopHandler is reset to null, so the next add subscribes again.
 * Inititalize must run first, because every other method uses gameEngine and heroEngine.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class CompareHeroDetails : IComparer
{
	/// <summary>
	/// Orders entries by time_to_destination. The difference is cast to int, so a time of 100
	/// against 40 gives 60 and the first entry sorts after the second.
	/// </summary>
	public int Compare(System.Object a, System.Object b) 
	{
		return (int)((((HeroDetails)a).time_to_destination) - (((HeroDetails)b).time_to_destination));
	}
}

public class CompareArmyDetails : IComparer
{
	/// <summary>
	/// Sorting with this comparer puts the army with the earliest timeAtDestination first, which is
	/// the order the queue is shown and checked in.
	/// </summary>
	public int Compare(System.Object a, System.Object b) 
	{
		return (int)(((ArmyDetails)a).armyData.timeAtDestination - ((ArmyDetails)b).armyData.timeAtDestination);
	}
}

public class HeroMoveQueue : GameLogObject
{
	private GameEngine gameEngine;
	private HeroEngine heroEngine;
	ArrayList movingHeroes = new ArrayList();
	ArrayList movingArmies = new ArrayList();

	private ushort queueCount = 0;
	/// <summary>
	/// Holds the delegate added to gameTime.OneSecChanged. While it is non-null the queue counts as
	/// subscribed, and the add methods use that to avoid subscribing twice.
	/// </summary>
	private GameTime.OneSecTimerEventHandler loopHandler;

	private CompareHeroDetails compareClass = null;
	private CompareArmyDetails compareArmies = null;

	public delegate void ArmyMoveQueueUpdated();
	
	public event ArmyMoveQueueUpdated armyMoveQueueUpdatedEvent;
	public event ArmyMoveQueueUpdated newArmyAddedEvent;
	public event ArmyMoveQueueUpdated armyRemovedEvent;
	public event ArmyMoveQueueUpdated armyStateChangedEvent;

	// Use this for initialization
	public void Inititalize () 
	{
		gameEngine = GameEngine.Instance();

		compareClass = new CompareHeroDetails();
		compareArmies = new CompareArmyDetails();

		heroEngine = gameEngine.GetComponent<HeroEngine>();

		loopHandler = null;
	}

	void HeroListUpdated()
	{
		Log("HeroMoveQueue: HeroListUpdated");
	}

	void HandleHeroEngineheroDataUpdated (HeroDetails details)
	{
		Log("Hero data updated, id: " + details.heroData.heroId + ", name: " + details.heroName + ", status: " + details.status);
	}

	void OnDestroy()
	{
		if(loopHandler != null)
		{
			gameEngine.gameTime.OneSecChanged -= LoopQueues;
		}
	}

	#region public API

	/// <summary>
	/// Returns a new list with only the armies whose start or destination matches the coordinates
	/// from CurrentOwnX/CurrentOwnY. The list is empty if no army matches.
	/// </summary>
	public ArrayList ArmyQueue()
	{
		ArrayList queue = new ArrayList();

		foreach(ArmyDetails army in movingArmies)
		{
			if(army.armyData.startX == gameEngine.CurrentOwnX() && army.armyData.startY == gameEngine.CurrentOwnY()
			   || 
			   army.armyData.destinationX == gameEngine.CurrentOwnX() && army.armyData.destinationY == gameEngine.CurrentOwnY())
			{
				queue.Add(army);
			}
		}

		return queue;
	}

	/// <summary>
	/// The copy lets callers change or keep the result without touching movingArmies while
	/// LoopQueues is working through it.
	/// </summary>
	public ArrayList ArmyQueueAll()
	{
		ArrayList queue = new ArrayList();

		foreach(ArmyDetails army in movingArmies)
		{
			queue.Add(army);
		}

		return queue;
	}

	public void AddArmy(ArmyDetails army)
	{
		if(army != null)
		{
			bool armyFound = false;
			int i = 0;

			// A match needs both the army id and the owner id to be equal. When the loop ends
			// without a match, i equals the list count and is not used.
			foreach(ArmyDetails item in movingArmies)
			{
				if(item.armyData.armyId == army.armyData.armyId && item.OwnerId() == army.OwnerId())
				{
					armyFound = true;
					break;
				}

				++i;
			}

			if(!armyFound)
			{
				// This condition sometimes caused an exceptiion because the car caanot be found in the database.
				// "NullReferenceException: Object reference not set to an instance of an object TroopEngine.ShowArmyAvatar (ArmyDetails army, MapCoordinates coordinates)"
				// Don't know why this happens, maybe because I have been fiddling with the server.
				// This is a work around to prievnet error screen from popping up.
				if(gameEngine.RemainingTime(army.armyData.timeAtDestination + 2) > 0)
				{
					movingArmies.Add(army);

					if(loopHandler == null)
					{
						loopHandler = new GameTime.OneSecTimerEventHandler(LoopQueues);
						gameEngine.gameTime.OneSecChanged += loopHandler;
					}

					// Sounds play only for armies that are not the player's own. An attack or raid
					// takes priority, so a caravan sound plays only for other states.
					if(!army.isPlayerArmy)
					{
						if(army.armyData.state == (byte)AttackMode.ATTACK || army.armyData.state == (byte)AttackMode.RAID)
						{
							gameEngine.Audio().IncomingAttack();
						}
						else if(army.IsCaravan())
						{
							gameEngine.Audio().TradeSend();
						}
					}

					movingArmies.Sort(compareArmies);

					if(newArmyAddedEvent != null)
					{
						newArmyAddedEvent();
					}
				}
				else
				{
					Log("Trying to add army which has already reached destination. " + gameEngine.RemainingTime(army.armyData.timeAtDestination));
				}
			}
			else
			{
				// A known army is replaced at the same position and the list is not re-sorted, so
				// a changed arrival time keeps the old order until SortArmyList or the next add.
				movingArmies[i] = army;
			}

			// This event is raised for every non-null army, including one that was rejected
			// because it had already arrived.
			if(armyMoveQueueUpdatedEvent != null)
			{
				armyMoveQueueUpdatedEvent();
			}
		}
	}

	public void SortArmyList()
	{
		movingArmies.Sort(compareArmies);
	}

	#endregion
	
	#region private functions

	// Hero API
	void AddHero(HeroDetails hero)
	{
		if(hero != null)
		{
			bool heroFound = false;
			int i = 0;
			foreach(HeroDetails item in movingHeroes)
			{
				if(item.heroData.heroId == hero.heroData.heroId && item.ownerId == hero.ownerId)
				{
					heroFound = true;
					break;
				}
				
				++i;
			}
			
			if(!heroFound)
			{
				movingHeroes.Add(hero);

				if(loopHandler == null)
				{
					LogError("Creating event listener");
					loopHandler = new GameTime.OneSecTimerEventHandler(LoopQueues);
					gameEngine.gameTime.OneSecChanged += loopHandler;
				}

				movingHeroes.Sort(compareClass);
			}
			else
			{
				Log("Hero found, update data");
				movingHeroes[i] = hero;
			}
		}

	}

	/// <summary>
	/// Removes the army from the local queue and, unless removeFromEngine is false, from the hero
	/// engine too. It also destroys its map tile object and raises the removal and update events.
	/// </summary>
	public bool RemoveArmy(ArmyDetails army, bool removeFromEngine = true)
	{
		movingArmies.Remove(army);

		if(removeFromEngine)
		{
			heroEngine.RemoveArmy(army);
		}

		if(army.tileObject != null)
		{
			GameObject.Destroy(army.tileObject.gameObject);
		}

		if(armyRemovedEvent != null)
		{
			armyRemovedEvent();
		}
		
		if(armyMoveQueueUpdatedEvent != null)
		{
			armyMoveQueueUpdatedEvent();
		}

		return false;
	}

	/// <summary>
	/// Finds the hero by hero id and owner id rather than by reference, so a newer copy of the same
	/// hero can still remove the queued one.
	/// </summary>
	bool RemoveHero(HeroDetails hero)
	{
		Log("Removing hero from queue! owner: " + hero.ownerId + ", hero: " + hero.heroData.heroId);

		int i = 0;
		bool heroFound = false;
		
		foreach(HeroDetails item in movingHeroes)
		{
			if(item.heroData.heroId == hero.heroData.heroId && item.ownerId == hero.ownerId)
			{
				Log("Found removable hero: " + item.heroData.heroId);
				heroFound = true;
				break;
			}
			
			++i;
		}
		
		if(heroFound)
		{
			movingHeroes.RemoveAt(i);		
			movingHeroes.Sort(compareClass);
		}

		return false;
	}

	void LoopQueues()
	{
		bool heroAtDestination = false;
		
		// Finished entries are gathered into separate lists before any removal, because removing
		// from an ArrayList while a foreach runs over it throws an InvalidOperationException.
		ArrayList removableHeroes = new ArrayList();
		
		// pop out all heroes which have reached their destination
		foreach(HeroDetails item in movingHeroes)
		{
			if(gameEngine.RemainingTime(item.time_to_destination + 2) <= 0)
			{
				heroAtDestination = true;
				removableHeroes.Add(item);
			}
		}
		
		if(heroAtDestination)
		{
			LogError("HeroMoveQueue, heroAtDestination");
			// A single player data request is made per tick, however many heroes arrived.
			gameEngine.Server().GetPlayerData();

			foreach(HeroDetails hero in removableHeroes)
			{
				RemoveHero(hero);
			}
		}

		// Armies
		bool armyAtDestination = false;
		ArrayList removableArmies = new ArrayList();

		foreach(ArmyDetails item in movingArmies)
		{
			// To prevent exeptions with clearing battle messages, update only if state is something else than 'idle', since this is the 'none' state..
			if(gameEngine.RemainingTime(item.armyData.timeAtDestination + 2) <= 0 && item.armyData.state != 0)
			{
				armyAtDestination = true;
				removableArmies.Add(item);
			}
			else if(gameEngine.RemainingTime(item.armyData.timeAtDestination) == 60 || gameEngine.RemainingTime(item.armyData.timeAtDestination) == 10)
			{
				if(item.armyData.state == (byte)AttackMode.ATTACK || item.armyData.state == (byte)AttackMode.RAID)
				{
					gameEngine.Audio().BattleStartsSoon();
				}
			}
		}
		
		if(armyAtDestination)
		{
			LogError("HeroMoveQueue, armyAtDestination");
			bool troopsLeft = false;
			bool removeTroops = false;
			bool changeScene = false;
			bool stateChange = false;

			foreach(ArmyDetails item in removableArmies)
			{
				if(!item.isPlayerArmy)
				{
					// Picking used <= 0 but this test uses < 0, so at exactly zero no branch of
					// this enemy block runs and the army is checked again on the next tick.
					if(item.armyData.state == (byte)AttackMode.ATTACK && gameEngine.RemainingTime(item.armyData.timeAtDestination + 2) < 0)
					{
						// The attack stays in the queue as a battle entry with a new end time. Its
						// state is no longer ATTACK or RAID, so when the battle ends it reaches
						// the third branch and is removed.
						item.armyData.state = (byte)MapIndicator.ATTACK_BATTLE;
						item.armyData.timeAtDestination = gameEngine.GetBattleEndTime(item.armyData.timeAtDestination + GameEngine.BATTLE_DURATION);
						stateChange = true;

						// In the local town view the whole town is reloaded only when the viewed
						// town is the player's own. In any other view only the player's own world
						// tile is requested.
						if(gameEngine.currentLevel == (uint)GameEngine.TOWN_LOCAL)
						{
							if(gameEngine.CurrentTownX() == gameEngine.CurrentOwnX() && gameEngine.CurrentTownY() == gameEngine.CurrentOwnY())
							{
								gameEngine.Server().GetTownAll(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
							}
						}
						else
						{
							gameEngine.Server().GetSingleWorldTiles(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
						}
					}
					else if(item.armyData.state == (byte)AttackMode.RAID && gameEngine.RemainingTime(item.armyData.timeAtDestination + 2) < 0)
					{
						item.armyData.state = (byte)MapIndicator.RAID_BATTLE;
						item.armyData.timeAtDestination = gameEngine.GetBattleEndTime(item.armyData.timeAtDestination + GameEngine.BATTLE_DURATION);
						stateChange = true;

						if(gameEngine.currentLevel == (uint)GameEngine.TOWN_LOCAL)
						{
							if(gameEngine.CurrentTownX() == gameEngine.CurrentOwnX() && gameEngine.CurrentTownY() == gameEngine.CurrentOwnY())
							{
								gameEngine.Server().GetTownAll(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
							}
						}
						else
						{
							gameEngine.Server().GetSingleWorldTiles(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
						}
					}
					else if(gameEngine.RemainingTime(item.armyData.timeAtDestination + 2) < 0)
					{
						RemoveArmy(item);
						removeTroops = true;

						if(gameEngine.currentLevel == (uint)GameEngine.TOWN_LOCAL)
						{
							if(gameEngine.CurrentTownX() == gameEngine.CurrentOwnX() && gameEngine.CurrentTownY() == gameEngine.CurrentOwnY())
							{
								gameEngine.Server().GetTownAll(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
							}
						}
						else
						{
							gameEngine.Server().GetSingleWorldTiles(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
						}
	
						if(item.IsCaravan())
						{
							LogError("HeroMoveQueue::LoopQueues - other caravan at destination");
							gameEngine.GetPlayerData(false);
							
							if(gameEngine.currentLevel == (uint)GameEngine.TOWN_LOCAL && gameEngine.CurrentTownX() == gameEngine.CurrentOwnX() && gameEngine.CurrentTownY() == gameEngine.CurrentOwnY())
							{
								gameEngine.Server().GetTownResources(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
							}
						}
					}
				}
				else
				{
					// A mission army causes the mission status and heroes to be refreshed, is
					// removed, and then its army info is requested again from the server.
					if(item.IsArmyOnMission())
					{
						gameEngine.Server().PlayerMissionStatusGet();
						heroEngine.RefreshHeroes();
						RemoveArmy(item);
						gameEngine.Server().ArmyInfoGet(item.OwnerId(), item.armyData.armyId);
					}
					else 
					{
						if(item.armyData.state == (byte)AttackMode.IDLE)
						{
							// A returning army that is not a reinforcement is removed from both
							// the queue and the hero engine, and it sets the flags read after the
							// loop. Any other idle army leaves only the queue, and its info is
							// requested again.
							if(item.isReturning && !item.isReinforcement) // new reinforcement logic
							{
								troopsLeft = true;

								if(item.HasHeroes())
								{
									changeScene = true;
								}

								RemoveArmy(item);
							}
							else
							{
								RemoveArmy(item, false);
								gameEngine.Server().ArmyInfoGet(item.OwnerId(), item.armyData.armyId);
							}
						}
						else
						{
							gameEngine.Server().ArmyInfoGet(item.OwnerId(), item.armyData.armyId);
							// Trade caravan arrived!, update resources and info only
							if(item.IsCaravan())
							{
								LogError("HeroMoveQueue::LoopQueues - my caravan at destination");
								gameEngine.GetPlayerData(false);
								gameEngine.Server().GetTownResources(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
							}
							else
							{
								RemoveArmy(item, false);
								gameEngine.Audio().BattleInOtherTown();
							}
						}
					}
				}
			}

			// These refreshes run once after the loop, not once per army. changeScene chooses a
			// refresh of heroes and soldiers over soldiers alone.
			if(troopsLeft)
			{
				gameEngine.Server().GetTownResources(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
				gameEngine.Server().GetPlayerData();

				if(changeScene)
				{
					heroEngine.RefreshHeroesAndSoldiers();
				}
				else
				{
					heroEngine.RefreshSoldiers();
				}
			}

			if(removeTroops)
			{
				heroEngine.RefreshReinforcements();
			}

			// The list is sorted again because battle entries were given new arrival times in this
			// pass.
			movingArmies.Sort(compareArmies);
			
			if(armyMoveQueueUpdatedEvent != null)
			{
				armyMoveQueueUpdatedEvent();
			}

			if(stateChange && armyStateChangedEvent != null)
			{
				armyStateChangedEvent();
			}
		}

		// kill event link if no heroes left in the queue
		if(movingArmies.Count <= 0 && movingHeroes.Count <= 0)
		{
			gameEngine.gameTime.OneSecChanged -= loopHandler;
			loopHandler = null;
		}
	}
	#endregion
}
