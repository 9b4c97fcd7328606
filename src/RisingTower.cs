/*
 * Plays the smoke once at start, then each frame moves tower toward towertarget at moveSpeed units
 * per second without overshooting.
 */
using GameEngineLib;
using UnityEngine;

public class RisingTower : MonoBehaviour {
	
	public GameObject tower;
	public GameObject towertarget;
	public ParticleSystem towersmoke;
	public float moveSpeed;
	public bool movetower = false;
	
	
	void Start () {
		towersmoke.Play ();
	}
	
	
	void Update () {
		tower.transform.position = Vector3.MoveTowards(tower.transform.position, towertarget.transform.position, moveSpeed * Time.deltaTime);
	}
}
