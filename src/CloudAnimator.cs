using UnityEngine;

public class CloudAnimator : MonoBehaviour {

	public float cloudSpeed;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		// Moves left in local space at cloudSpeed units per second.
		transform.Translate(Vector3.left * cloudSpeed * Time.deltaTime);
	
	}
}
