/*
 * Spawns a copy of enemyPrefab about once a second, at a random offset from this object's
 * position.
 */
using UnityEngine;

public class BadGuySpawner : MonoBehaviour {
	
	public GameObject enemyPrefab;
	private Vector3 spawnLocation;
	private Quaternion spawnRotation;
	private float counterToSpawn = 1f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// The timer counts down in seconds; once it reaches zero it picks a location, spawns one
		// enemy and resets to 1.
		if(counterToSpawn >= 0){
			counterToSpawn -= 1f * Time.deltaTime;
		}
		
		if(counterToSpawn <= 0)
		{
			randomLocation();
			SpawnEnemy();
			counterToSpawn = 1f;
		}
	}
	
	void SpawnEnemy()
	{
		GameObject gameObject = (GameObject) Instantiate(enemyPrefab, spawnLocation	, spawnRotation);
	}
	
	void randomLocation(){
		
		// Integer Random.Range excludes its maximum, so each offset is a whole number from 1 to 9.
		float spawnX = Random.Range(1,10);
		float spawnY = Random.Range(1,10);
		float spawnZ = Random.Range(1,10);
			
		spawnLocation = new Vector3(	gameObject.transform.position.x + spawnX, 
										gameObject.transform.position.y + spawnY, 
										gameObject.transform.position.z + spawnZ);
	}
}
