using UnityEngine;

/// <summary>
/// Records where the camera started so that position can be returned to later.
/// </summary>
public class WarcasterPalaceScript : MonoBehaviour {

	public GameObject warcaster_position;

	public Camera cam;
	public Vector3 cameraOriginalPosition;

	// Use this for initialization
	void Awake () {
		// Copies the components into a new vector, so later camera moves do not change the stored
		// value.
		cameraOriginalPosition = new Vector3(cam.transform.position.x, cam.transform.position.y, cam.transform.position.z);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
