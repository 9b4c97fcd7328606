/*
 * Starts this camera at 1°, then narrows it from 160° toward 60° by fovSpeed per frame; holding Y
 * restarts from 160°.
 */
using UnityEngine;

public class ScoutBirdActivate2 : MonoBehaviour {

	
	Vector3 startPosition;
	
	public float fovSpeed = 0.15f;
	public float moveSpeed = 10f;
	
	float counter = 3000f;
	
	float fovCounter = 160f;
	
	// Use this for initialization
	void Start () {
		camera.fieldOfView = 1f;
		Debug.Log(fovCounter);
		Debug.Log(counter);
		startPosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(fovCounter > 60f)
		{
			fovCounter -= fovSpeed;
			
			camera.fieldOfView = fovCounter;
			
		}
		
		if(Input.GetKey(KeyCode.Y))
		{
			fovCounter = 160f;
			camera.fieldOfView = fovCounter;
		}
		
	}
}
