/*
 * Hands the view from a shared zoom camera to this creature's follow camera when the object is
 * clicked, and hands it back after a later short press. A click finds the zoom camera by tag,
 * pauses the parent's iTween motion, subscribes ZoomedIn to the zoom camera's zoomedIn callback
 * and starts a zoom toward a target. ZoomedIn then activates the follow camera, resumes motion,
 * enables mouse look and raises zoomedInEvent. While isActive, LateUpdate times how long the left
 * button is held and calls ZoomOut, which unhooks the callback, swaps the cameras back and raises
 * zoomedOutEvent.
 */
using System.Collections;
using UnityEngine;

public class CreatureCameraScript : ClickObject {
	
	//declare delegates here
	public delegate void ZoomedInEvent();
	public event ZoomedInEvent zoomedInEvent;
	
	public delegate void ZoomedOut();
	public event ZoomedOut zoomedOutEvent;
	
	//declare public variables here
	public Vector3 cameraPosition = Vector3.zero;
	public Vector3 cameraRotation = new Vector3(0, 180, 0);
	public bool longPressToExit = true;
	
	//declare private variables
	
	private ZoomInBehaviour zoomInCamera;
	private Transform zoomInParent;
	
	/// <summary>
	/// Set in LateUpdate once the left button has been held past longPressDelay; while it is true,
	/// a button release does not zoom out.
	/// </summary>
	private bool isLongPress = false;
	
	private float longPressDelay = 0.3f;
	
	/// <summary>
	/// Blocks zooming out on the release that ends the opening click; LateUpdate clears it only
	/// after that frame's ZoomOut check has run.
	/// </summary>
	private bool skipFirst = true;
	
	public bool enableClicks = true;

	public GameObject followCamera, zoomCam;
	public bool isActive;
	public bool startFromAbove = false;
	
	public GameObject actualPosition;
	private bool afterScout = false;
	private bool backingEnabled = false;

	private CreatureMouseLook mouseLook;

	private bool skipZoomIn = false;
	
	public void Start () {
		mouseLook = gameObject.GetComponentInChildren<CreatureMouseLook>();
		if(mouseLook != null) {
			mouseLook.enabled = false;
		}
	}
	
	//here is the actual clicking logic
	protected override void ObjectClickedStart () {
		if(!enableClicks)
			return;
		
		zoomCam = GameObject.FindGameObjectWithTag("ZoomInCamera");
		
		zoomInCamera = zoomCam.GetComponent<ZoomInBehaviour>();
		
		zoomInParent = zoomInCamera.transform.parent;
		
		iTween.Pause (transform.parent.gameObject);
		
		zoomInCamera.zoomedIn+= ZoomedIn;
	
		// With the delay at zero, any held frame of the opening press marks a long press;
		// LateUpdate sets the delay back to 0.3 seconds on release.
		longPressDelay = 0.0f;
		skipFirst = true;
		
		isActive = true;
		backingEnabled = false;
		if(!skipZoomIn) {
			if(actualPosition != null)
				zoomInCamera.ZoomIn(actualPosition.transform.position, actualPosition.transform.rotation, (ushort)0, true); 
			else
				zoomInCamera.ZoomIn(followCamera.transform.position, followCamera.transform.rotation, (ushort)0, false); 
		}else {
			// Skip path: shows the follow camera at once and raises zoomedInEvent without waiting
			// for the zoom camera's callback.
			zoomInCamera.mainCameraObject.camera.enabled = false;
			zoomInCamera.transform.position = transform.position;
			followCamera.SetActive(true);
			iTween.Resume (transform.parent.gameObject);
			if(zoomedInEvent != null) {
				zoomedInEvent();
			}
		}
		
		if(startFromAbove)
			this.GetComponent<CreatureMouseLook>().SetStartingRotation(40f);
	}
	
	public void ZoomIn() {
		enableClicks = true;
		this.ObjectClickedStart();
	}

	public void BackAway() {
		this.backingEnabled = true;
	}
	
	public void StopBackAway() {
		this.backingEnabled = false;
		
		GameObject landScape = GameObject.FindGameObjectWithTag("Landscape");
		
		TownGameServer server = landScape.GetComponent<TownGameServer>();
		
		if(server != null) {
			ArrayList wizTowers = server.FindBuildings(1);
			
			if(wizTowers.Count > 0) {
				WizardTowerDetails wizTower = ((BuildingBehavior)wizTowers[0]).Details() as WizardTowerDetails;
				
				iTween.LookTo(this.followCamera, wizTower.transform.position, 2);
				afterScout = true;
			}
		}
	}

	// Called when camera has zoomed in.
	void ZoomedIn ()
	{
		//disable the zoom camera and enable the follow camera
		followCamera.SetActive(true);
		zoomCam.SetActive(false);
		iTween.Resume (transform.parent.gameObject);
		
		if(mouseLook != null) {
			mouseLook.enabled = true;
		}
		
		if(zoomedInEvent != null) {
			zoomedInEvent();
		}
	}
	//zoomout code - really done from lateupdate
	public void ZoomOut (bool requireMouse = true) {
		// A release zooms out only after a short press: holding for 0.2 s leaves longPressDelay at
		// 0.1, so isLongPress stays false. Passing false skips the mouse test entirely.
		if(!requireMouse || (Input.GetMouseButtonUp(0) && !isLongPress && !skipFirst)) {
			
			if(zoomInCamera != null && zoomCam != null && followCamera != null) {
			
				// Restores the parent captured at click time before control goes back to the zoom
				// camera.
				zoomInCamera.transform.parent = zoomInParent;
				
				zoomInCamera.zoomedIn -= ZoomedIn;
				
				followCamera.SetActive(false);
				zoomCam.SetActive(true);
				zoomInCamera.ZoomOut();
				isActive = false;
				iTween.Resume (transform.parent.gameObject);
				
				if(mouseLook != null) {
					mouseLook.ResetToOriginal();
					mouseLook.enabled = false;
				}
				
				if(zoomedOutEvent != null) {
				zoomedOutEvent();
				}
			}
		}
	}
	
	void LateUpdate () {
		
		//this logic is for the long press zoom-out property
		if(isActive) {
			if(Input.GetMouseButton(0)) {
				longPressDelay -= Time.deltaTime;
				if(longPressDelay < 0.0f) {
					isLongPress = true;
				}
			}
		
			if(longPressToExit) {
				ZoomOut(true);
			}
			
			if(Input.GetMouseButtonUp(0)) {
				longPressDelay = 0.3f;
				isLongPress = false;
				skipFirst = false;
			}
			
			if(backingEnabled) {
				// Moves the follow camera back along its local z at 5 units per second, so a 0.1 s
				// frame moves it 0.5 units.
				followCamera.transform.localPosition = new Vector3(followCamera.transform.localPosition.x, followCamera.transform.localPosition.y, followCamera.transform.localPosition.z - 5.0f*Time.deltaTime);
			}
		}
	}
	
	public void SkipZoomIn(bool skip) {
		this.skipZoomIn = skip;
	}
}
