/*
 * Relays a CreatureCameraScript camera that already exists in the scene instead of spawning a
 * copy. Awake activates the object held in cameraPrefab, subscribes to its zoom events and passes
 * startFromAbove to it. A finished zoom-in is raised as cameraZoomReadyEvent, and a finished
 * zoom-out as resetPositionEvent only when resetWhenClickedOut is set. The remaining public
 * methods forward straight to the camera script.
 */
using UnityEngine;

public class PcCameraLauncher : GameBaseObject {
	#region Public Properties
	public delegate void ResetPosition();
	public event ResetPosition resetPositionEvent = delegate { };

	public delegate void CameraZoomReady();
	public event CameraZoomReady cameraZoomReadyEvent = delegate { };
	
	public GameObject cameraPrefab;
	private GameObject cam;
	
	public bool resetWhenClickedOut = false;
	public bool startFromAbove = false;
	#endregion
	
	// MonoBehaviour methods
	void Awake() {
		// cam is the referenced object itself, not an instance of it. The zoom handlers therefore
		// attach to that object, and OnDestroy must detach them.
		cam = cameraPrefab;
		cam.SetActive(true);
		cam.GetComponent<CreatureCameraScript>().zoomedOutEvent += ZoomedOut;
		cam.GetComponent<CreatureCameraScript>().zoomedInEvent += ZoomedIn;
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
		// Disabling the mesh zooms out an active camera before clicks are switched off. Enabling
		// it only turns clicks back on.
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

	void OnDestroy() {
		if(cam != null && cam.GetComponent<CreatureCameraScript>().isActive) {
			cam.GetComponent<CreatureCameraScript>().ZoomOut(false);
		}
		if(cam != null) {
			// This component does not create the camera object, so the handlers are removed here
			// rather than relying on the camera being destroyed together with this component.
			cam.GetComponent<CreatureCameraScript>().zoomedOutEvent -= ZoomedOut;
			cam.GetComponent<CreatureCameraScript>().zoomedInEvent -= ZoomedIn;
		}
	}

	void Update() {
	
	}	
	
	public void SkipZoomIn(bool skip) {
		if(cam!= null && cam.GetComponent<CreatureCameraScript>() != null) {
			cam.GetComponent<CreatureCameraScript>().SkipZoomIn(skip);
		}
	}
}
