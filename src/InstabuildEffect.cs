/*
 * Squashes the object along y while key 1 is held, then stretches it, plays both particle systems,
 * and resets its scale.
 */
using UnityEngine;

public class InstabuildEffect : MonoBehaviour {

	public GameObject particles;
	public GameObject GuiParticles;

	private bool run = false;
	private float timer = 0;
	private bool run2 = true;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		if (run == true) {

			// Counts frames, not seconds.
			timer ++;

		}

		if (Input.GetKey("1") && run2 == true) {
			
			Smaller ();
			
		}
		
		// Fires each frame from timer 11 on; run2 false stops further shrinking.
		if (timer > 10) {
			
			Bigger ();
			
		}
		
		// At 16 this runs after Bigger, restoring unit scale and re-arming key 1.
		if (timer > 15) {
			
			NormalSize ();
			
		}
	}

	void Smaller() {

		transform.localScale += new Vector3(0, -0.1f, 0);
		run = true;

	}

	void Bigger() {

		transform.localScale += new Vector3(0, 0.2f, 0);
		run2 = false;
		particles.particleSystem.Play ();
		GuiParticles.particleSystem.Play ();
	}

	void NormalSize() {

		run = false;
		timer = 0;
		transform.localScale = new Vector3(1, 1, 1);
		run2 = true;

	}

}
