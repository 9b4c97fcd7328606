/*
 * Switches two paired fire displays together. Key 1 shows the lit models and plays both particle
 * systems, and key 2 shows the unlit models and stops them.
 */
using UnityEngine;

public class SignalFire : MonoBehaviour {
	public GameObject fireon;
	public GameObject fireoff;
	public ParticleSystem fire;
	
	public GameObject fireon2;
	public GameObject fireoff2;
	public ParticleSystem fire2;
	
	void Start () {
	}
	
	void Update () {
		// GetKey is true on every frame a key is held, so this repeats each frame; with both keys
		// held, stop runs last.
		if(Input.GetKey("1")){
			StartSignalfire();
		}
		if(Input.GetKey("2")){
			StopSignalfire();
		}
	}
	
	void StartSignalfire(){
		fireoff.renderer.enabled = false;
		fireon.renderer.enabled = true;
		fire.Play();
		fireoff2.renderer.enabled = false;
		fireon2.renderer.enabled = true;
		fire2.Play();
	}
	
	void StopSignalfire(){
		fireoff.renderer.enabled = true;
		fireon.renderer.enabled = false;
		fire.Stop();
		fireoff2.renderer.enabled = true;
		fireon2.renderer.enabled = false;
		fire2.Stop();
	}
}
