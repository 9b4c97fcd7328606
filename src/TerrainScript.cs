/*
 * Keeps one terrain object alive across scene loads, hiding its renderer when the world map loads
 * and showing it again when a town view loads. The static flag makes any later copy destroy
 * itself, and hiding polls every 0.1 s until no level is loading.
 */
using UnityEngine;

public class TerrainScript : GameBaseObject {
	private GameEngine gameEngine; 
	static bool terrainCreated = false;

	void Start () {
		if(!terrainCreated){
			gameEngine = GameObject.FindGameObjectWithTag ("GameEngine").GetComponent<GameEngine>();
			gameEngine.worldMapLoadedEvent += HideTerrain;
			gameEngine.townViewLoadedEvent += ShowTerrain;
			terrainCreated = true;
			DontDestroyOnLoad(gameObject);
		}else{
			Destroy(gameObject);
		}
	}

	public void HideTerrain(){
		Log ("TerrainScript::HideTerrain - Start");
		InvokeRepeating("DelayedHideTerrain", 0.1f, 0.1f);
	}

	public void ShowTerrain(){
		Log ("TerrainScript::ShowTerrain - Start");
		CancelInvoke("DelayedHideTerrain");
		this.gameObject.renderer.enabled = true;
	}

	private void DelayedHideTerrain(){
		if(!Application.isLoadingLevel){
			Log("TerrainScript::DelayedHideTerrain - Hiding terrain");
			this.gameObject.renderer.enabled = false;
			CancelInvoke("DelayedHideTerrain");
		}
	}
}
