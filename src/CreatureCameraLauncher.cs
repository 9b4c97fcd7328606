/*
 * Wraps a CreatureCameraScript camera so that other objects can drive it through one component.
 * Awake makes sure a camera exists, building one from cameraPrefab when none is assigned, and
 * subscribes to the camera's zoom events. A finished zoom-in is passed on as cameraZoomReadyEvent.
 * A finished zoom-out is passed on as resetPositionEvent, but only when resetWhenClickedOut is
 * set. The public methods forward to the camera script, and OnDestroy zooms out an active camera
 * and unsubscribes.
 */
using UnityEngine;

public class CreatureCameraLauncher : GameBaseObject
{
	#region Public Properties
	public delegate void ResetPosition();
	/// <summary>
	/// The empty default delegate lets ZoomedOut and ZoomedIn raise these events without a null
	/// check, even when nothing has subscribed.
	/// </summary>
	public event ResetPosition resetPositionEvent = delegate { };
	public delegate void CameraZoomReady();
	public event CameraZoomReady cameraZoomReadyEvent = delegate { };
	
	public GameObject cameraPrefab;
	public GameObject cam;

	public bool resetWhenClickedOut = false;
	public bool startFromAbove = false;
	#endregion
	
	#region MonoBehaviour methods
	
	void Awake() {
		if(cam == null) {
			// The new camera starts at this object's position and rotation and is parented to it,
			// so it moves with this object afterwards.
			GameObject tmpCam = (GameObject)Instantiate(cameraPrefab);
			tmpCam.transform.position = gameObject.transform.position;
			tmpCam.transform.rotation = gameObject.transform.rotation;
			tmpCam.transform.parent = gameObject.transform;
			cam = tmpCam;
		}
		cam.GetComponent<CreatureCameraScript>().zoomedOutEvent += ZoomedOut;
		cam.GetComponent<CreatureCameraScript>().zoomedInEvent += ZoomedIn;
		// The flag is copied once in Awake, so changing startFromAbove here later has no effect on
		// the camera.
		cam.GetComponent<CreatureCameraScript>().startFromAbove = startFromAbove;
	}
	
	private void ZoomedOut() {
		if(resetWhenClickedOut) {
			resetPositionEvent();
		}
	}

	

	
	private void ZoomedIn() {
		cameraZoomReadyEvent();
	}

	public void ZoomIn() {
		cam.GetComponent<CreatureCameraScript>().ZoomIn();
	}

	public void MeshStatusChanged(bool enabled) {
		// Hiding the mesh first zooms out a camera that is active. Clicks are then switched to
		// match the mesh state in either case.
		if(enabled == false && cam != null && cam.GetComponent<CreatureCameraScript>().isActive) {
			cam.GetComponent<CreatureCameraScript>().ZoomOut(false);
		}
		cam.GetComponent<CreatureCameraScript>().enableClicks = enabled;
	}

	public void ZoomOut() {
		cam.GetComponent<CreatureCameraScript>().ZoomOut(false);
	}

	public void BackAway() {
		cam.GetComponent<CreatureCameraScript>().BackAway();
	}
	
	public void StopBackAway() {
		cam.GetComponent<CreatureCameraScript>().StopBackAway();
	}
	
	
	void OnDestroy() {
		if(cam != null && cam.GetComponent<CreatureCameraScript>().isActive) {
			cam.GetComponent<CreatureCameraScript>().ZoomOut(false);
		}
		if(cam != null) {
			// Unsubscribing stops the camera from calling ZoomedOut or ZoomedIn on this component
			// after it is destroyed.
			cam.GetComponent<CreatureCameraScript>().zoomedOutEvent -= ZoomedOut;
			cam.GetComponent<CreatureCameraScript>().zoomedInEvent -= ZoomedIn;
		}
	}
	
	#endregion

	public void SkipZoomIn(bool skip) {
		if(cam!= null && cam.GetComponent<CreatureCameraScript>() != null) {
			cam.GetComponent<CreatureCameraScript>().SkipZoomIn(skip);
		}
	}
}
