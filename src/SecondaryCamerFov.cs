using UnityEngine;

public class SecondaryCamerFov : MonoBehaviour {
	
	/// <summary>
	/// Must be assigned in the inspector.
	/// </summary>
	public Camera maincamera;

	void Start () {
	
	}
	
	void Update () {
		//Copy the main camera fov to the secondary camera fov
		if (maincamera.fieldOfView != camera.fieldOfView)
		{
			camera.fieldOfView = maincamera.fieldOfView;
		}
	}
}
