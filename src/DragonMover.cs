using UnityEngine;

public class DragonMover : MonoBehaviour {
	
	public Vector3 speed;

	// Use this for initialization
	void  Start () {
	
	}
	
	// Update is called once per frame
	void  FixedUpdate () {
		// Local-space move; speed is in units per second per axis.
		transform.Translate(speed.x * Time.deltaTime, speed.y * Time.deltaTime, speed.z * Time.deltaTime);
	}
}
