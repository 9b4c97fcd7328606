/*
 * Runs a scout-bird reveal. Start finds the scene objects by name, hides the particles and
 * disables the camera at a 1° view. When ifScouting is set, the camera turns on, the blast shows
 * and the bird hides. The view then widens by fovSpeed per frame, and at 60° the bird parts and
 * scout particle are shown once.
 */
using UnityEngine;

public class ScoutBirdActivate : MonoBehaviour {

	
	public bool ifScouting;
	
	GameObject blastParticle;
	GameObject scoutBird;
	GameObject scoutBirdWing;
	GameObject scoutBirdTail;
	GameObject scoutParticle;
	
	Camera creatureCam;
	
	Vector3 startPosition;
	
	public float fovSpeed = 0.15f;
	public float moveSpeed = 10f;
	
	float counter = 3000f;
	
	float fovCounter = 1f;
	private bool finished;
	
	// Use this for initialization
	void Start () {
	
		blastParticle = GameObject.Find("BlastParticle");
		scoutBird = GameObject.Find("ScoutBird_Mesh");
		scoutBirdTail = GameObject.Find("ScoutBird_Tail");
		scoutBirdWing = GameObject.Find("ScoutBird_Wing");
		scoutParticle = GameObject.Find("ScoutParticle");
		creatureCam = GameObject.Find("ScoutbirdCam").camera;
		Debug.Log(creatureCam);
		Debug.Log(blastParticle);
		Debug.Log(scoutBird);
		creatureCam.fieldOfView = 1f;
		blastParticle.SetActive(false);
		scoutParticle.SetActive(false);
		
		creatureCam.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		
		// fovCounter equals 1 only before the first widening step, so this setup runs once.
		if(ifScouting && fovCounter ==1f)
		{
			creatureCam.enabled = true;
			blastParticle.SetActive(true);
			scoutBird.SetActive(false);
			scoutBirdTail.SetActive(false);
			scoutBirdWing.SetActive(false);
			scoutParticle.SetActive(false);
		}
		if(ifScouting)
		{
			// At fovSpeed 0.15 the climb from 1 to 60 takes 394 frames, so its duration depends on
			// frame rate.
			if(fovCounter < 60f)
			{
				fovCounter += fovSpeed;
				creatureCam.fieldOfView = fovCounter;
			}
			if(fovCounter >= 60f && !finished)
			{
				scoutBird.SetActive(true);
				scoutBirdTail.SetActive(true);
				scoutBirdWing.SetActive(true);
				scoutParticle.SetActive(true);
				finished = true;
			}
		}
		
	}
}
