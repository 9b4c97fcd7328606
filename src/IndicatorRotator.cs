using UnityEngine;

public class IndicatorRotator : MonoBehaviour { 
	
	public float rotateSpeed = 100f;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Spins about local Z at rotateSpeed degrees per second.
		transform.Rotate(Vector3.forward * rotateSpeed * Time.deltaTime);
	}
}
