/*
 * Spins a scout target and its two rings every frame. When the bird hits it, it plays an explosion
 * and destroys itself once the particles stop. Each target's Start adds one to the tagged scout
 * bird's scoutTargetCount, which sets how many hits end scouting.
 */
using UnityEngine;

public class ScoutTargetRotate : MonoBehaviour {

	public GameObject outerRing;
	public GameObject innerRing;

	public ParticleSystem explode;

	public int blockId;

	public bool isDestoying;

	// Use this for initialization
	void Start () {
		GameObject scoutBird = GameObject.FindGameObjectWithTag("ScoutBird");
		ScoutBirdMoveScript scoutBirdScript = scoutBird.GetComponent<ScoutBirdMoveScript>();
		scoutBirdScript.scoutTargetCount++;
	}
	
	// Update is called once per frame
	void Update () {
		gameObject.transform.Rotate(new Vector3(0, 30 * Time.deltaTime, 0));
		outerRing.gameObject.transform.Rotate(new Vector3(0, 0, 30 * Time.deltaTime));
		innerRing.gameObject.transform.Rotate(new Vector3(40 * Time.deltaTime, 0));

		if(isDestoying) {
			// check to remove object
			if(explode.isStopped) {
				gameObject.SetActive(false);
				Destroy(gameObject);
			}
		}
	}

	public void DestroyTarget() {
		explode.Play();
		outerRing.gameObject.SetActive(false);
		innerRing.gameObject.SetActive(false);
		isDestoying = true;
	}
}
