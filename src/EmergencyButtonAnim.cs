using UnityEngine;

public class EmergencyButtonAnim : MonoBehaviour {

	public float rotateSpeed;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Degrees per second about the Z axis, independent of frame rate.
		transform.Rotate(0, 0, rotateSpeed * Time.deltaTime);
	}

}
