/*
 * Spawns creature prefabs as children of this object on two self-rescheduling timers. Start sorts
 * the prefabs into two groups. Prefabs that are not tied to real time spawn at random intervals
 * between minRespawnTime and maxRespawnTime seconds. Real-time prefabs are sorted by how long it
 * is until their time of day, then spawned in turn, cycling daily.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RandomCreatureEngine : MonoBehaviour {

	private float respawnCountdown;
	private int randomCreatureIndex;

	/// <summary>
	/// Both limits are in seconds and feed the float Random.Range.
	/// </summary>
	public float minRespawnTime = (60f);
	public float maxRespawnTime = (60f * 10f);
	ArrayList randomCreatures = new ArrayList();

	List<RealTimeCreature> realTimeCreatures = new List<RealTimeCreature>();

	public GameObject[] randomCreaturesPrefabs;
	private int currentRealtimeCreatureIndex;

	/// <summary>
	/// launchTime is the wait measured from Start to the creature's next clock time. After Start,
	/// only the differences between entries are used.
	/// </summary>
	public class RealTimeCreature{
		public int index;
		public System.TimeSpan launchTime;
		public System.DateTime launchDate;
		public object prefab;
		public RealTimeCreature( int ind, System.TimeSpan time, object pre, System.DateTime date){
			index = ind;
			launchTime = time;
			launchDate = date;
			prefab = pre;
		}
	}
	
	// Use this for initialization
	void Start (){
		respawnCountdown = Random.Range( minRespawnTime, maxRespawnTime );
		
		
		// initialize randomCreatures arraylist and Respawn timers
		for( int i = 0; i < randomCreaturesPrefabs.Length; i++){
			
			// Sorting of prefabs, realTimeTied ones go to the list and not to random creatures
			RandomCreatureBehaviour randomBehaviour = randomCreaturesPrefabs[i].GetComponent<RandomCreatureBehaviour>();
			
			if( randomBehaviour.isTiedToRealWorldTime ){
				// Time of day only; once today's launch time has passed, the next day's is used.
				System.TimeSpan completeTime = randomBehaviour.randomCreatureRespawnTime.TimeOfDay - System.DateTime.Now.TimeOfDay;
				if( completeTime < System.TimeSpan.Zero ){
					completeTime += System.TimeSpan.FromDays(1);
				}
				
				realTimeCreatures.Add( new RealTimeCreature( i, completeTime, randomCreaturesPrefabs[i], randomBehaviour.randomCreatureRespawnTime ) );
			}else{
				randomCreatures.Add( randomCreaturesPrefabs[i] );
			}
		}


		Invoke ("RespawnRandomCreature", respawnCountdown );
		
		
		// Sort the realTimeCreatures List
		realTimeCreatures.Sort( delegate(RealTimeCreature x, RealTimeCreature y) {
			return x.launchTime.CompareTo(y.launchTime);
		});

	
		// Schedule the first realtime creature
		if( realTimeCreatures.Count > 0 ){
			// The wait is converted to whole seconds and milliseconds are dropped. For example, 2
			// h 5 m 30 s gives 7530. The wait is under one day, so Days is not needed.
			int launchTime = 0;
			currentRealtimeCreatureIndex = 0;
			
			launchTime += realTimeCreatures[0].launchTime.Hours*60*60;
			launchTime += realTimeCreatures[0].launchTime.Minutes*60;
			launchTime += realTimeCreatures[0].launchTime.Seconds;
			Invoke("RespawnRealtimeCreature", launchTime );
		}

	}

	void RespawnRandomCreature (){

		// The integer Random.Range excludes its upper bound, so the index runs from 0 to Count -
		// 1.
		randomCreatureIndex = Random.Range( 0, randomCreatures.Count );
		
		GameObject creature = Instantiate( (GameObject) randomCreatures[randomCreatureIndex] ) as GameObject;
		creature.transform.parent = this.transform;
		
		
		respawnCountdown = Random.Range( minRespawnTime, maxRespawnTime );
		Invoke ("RespawnRandomCreature", respawnCountdown );
		
	}
	
	void RespawnRealtimeCreature (){
		
		RealTimeCreature respawned = realTimeCreatures[currentRealtimeCreatureIndex];
		
		currentRealtimeCreatureIndex++;
		
		if( currentRealtimeCreatureIndex >= realTimeCreatures.Count ){
			currentRealtimeCreatureIndex = 0;
		}

		
		int launchTime = 0;
		
		// Temporary
		System.TimeSpan delay = realTimeCreatures[currentRealtimeCreatureIndex].launchTime - respawned.launchTime;
		if( currentRealtimeCreatureIndex == 0 ){
			delay += System.TimeSpan.FromDays(1);
		}
		launchTime += delay.Days*24*60*60;
		launchTime += delay.Hours*60*60;
		launchTime += delay.Minutes*60;
		launchTime += delay.Seconds;
		
		GameObject creature = Instantiate( (GameObject) respawned.prefab ) as GameObject;
		
		creature.transform.parent = this.transform;
		
		Invoke ("RespawnRealtimeCreature", launchTime );
		
	}
}
