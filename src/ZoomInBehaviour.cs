/*
 * Flies the main camera into a close-up of a chosen block and back out again. ZoomIn records the
 * poses and field of view of both cameras, places this object at the target, and tweens the main
 * camera onto the child ZoomInCamera. iTween then calls ZoomInComplete, which swaps which camera
 * renders and schedules a slow orbit that LateUpdate carries out. StopRotateAndZoomMore and
 * ContinueRotation enter and leave an extra zoom, during which SetHero or SetUnit can show a
 * model. ZoomOut tweens back to the recorded poses until ZoomOutComplete returns the state to
 * READY.
 */
using UnityEngine;

using GameEngineLib;

[ExecuteInEditMode]
public class ZoomInBehaviour : GameBaseObject {
	#region Types
	public enum CameraState
	{
		READY,
		ZOOM_IN,
		ZOOMED,
		ZOOM_OUT,
		EXTRA_ZOOM,

		/// <summary>
		/// Names the other scripts give the camera at rest, after a zoom out.
		/// </summary>
		ZOOMED_OUT = READY,
		/// <summary>
		/// These names and ZOOMED_OUT all share READY's value. A state compared with any of them is
		/// true exactly when it is READY, and ToString cannot tell them apart.
		/// </summary>
		IDLE = READY,
		NormalState = READY,
		TownView = READY
	}

	public static class States
	{
		public const CameraState Dezoomed = CameraState.READY;
	}
	
	public delegate void CameraStateChanged(CameraState state);
	/// <summary>
	/// This event is raised with ZOOM_IN and ZOOM_OUT when a tween starts, and with ZOOMED and
	/// READY when one completes. It is not raised when EXTRA_ZOOM is entered or left.
	/// </summary>
	public event CameraStateChanged cameraStateChangedEvent = delegate { };
	public delegate void ZoomInReady();
	public event ZoomInReady zoomedIn = delegate { };
	
	#endregion
	
	#region Public Properties
	/// <summary>
	/// Degrees per second of orbit about this object's up axis. At 5, one full turn takes 72
	/// seconds.
	/// </summary>
	public float rotationSpeed = 5.0f;
	/// <summary>
	/// Delay in seconds before the orbit starts, counted from ZoomInComplete or from
	/// ContinueRotation.
	/// </summary>
	public float rotationTimer = 1.0f;
	public float zoomInTime = 0.7f;
	public iTween.EaseType zoomInEaseType = iTween.EaseType.easeOutExpo;
	/// <summary>
	/// zoomOutTime and zoomOutEaseType also time the extra-zoom tweens in and out.
	/// </summary>
	public float zoomOutTime = 0.3f;
	public iTween.EaseType zoomOutEaseType = iTween.EaseType.easeOutQuad;
	
	/// <summary>
	/// Local position and rotation that the zoom camera moves to during extra zoom.
	/// </summary>
	public Vector3 tavernExtraZoom = Vector3.zero;
	public Vector3 tavernExtraRotation = Vector3.zero;

	/// <summary>
	/// 100 is the value held when no block is zoomed, and ZoomOut sets it back to 100.
	/// </summary>
	public ushort currentBlockId = 100;
	#endregion
	
	#region Private Properties
	private Transform zoomInCamera;
	public Transform mainCameraObject;
	private ClickDetectionTown mainCamera;
	
	/// <summary>
	/// This object's pose from Awake, put back by every ZoomOut.
	/// </summary>
	private Vector3 myOriginalPosition;
	private Quaternion myOriginalRotation;
    /// <summary>
    /// This object's pose at the moment ZoomInComplete runs. StopRotateAndZoomMore uses it to undo
    /// the orbit, and SetHero and SetUnit use it as the model rotation.
    /// </summary>
    private Vector3 zoomedOriginalPosition;
    private Quaternion zoomenOriginalRotation;

    /// <summary>
    /// The zoom camera's local pose just before extra zoom, restored by ContinueRotation.
    /// </summary>
    private Vector3 zoomedOriginalCameraPosition;
    private Vector3 zoomedOriginalCameraRotation;

	private bool rotateCamera;
	
	public CameraState currentState;
	
	/// <summary>
	/// World poses captured at the start of each ZoomIn and restored by ZoomOut.
	/// </summary>
	private Quaternion originalCameraRotation;
	private Vector3 originalCameraPosition;
	private Vector3 originalMainCameraPosition;
	private Quaternion originalMainCameraRotation;

	private float originalMainCameraFoV;
	private float zoomedCameraFoV;

	/// <summary>
	/// Every field-of-view value tween is given this same name.
	/// </summary>
	private string fovTweenName = "cameraFoV";

	private float zoomStartTime;
	
	public GameObject[] heroPrefabs;
	private GameObject currentHero;
	private FormationHeroStack currentHeroStack;
	/// <summary>
	/// Spawn point for SetHero and SetUnit. It is set by the longer ZoomIn overload or by
	/// SetHeroPosition.
	/// </summary>
	private Vector3 heroPosition;
	public GameObject[] unitPrefabs;
	private GameObject currentUnit;
	private FormationUnitStack currentUnitStack;
	#endregion
	
	// MONOBEHAVIOURS
	/////////////////////////////////////////////////////////////////////////
	void Awake() {
		zoomInCamera = transform.FindChild("ZoomInCamera");
		myOriginalPosition = this.transform.position;
		myOriginalRotation = this.transform.rotation;
		// The component starts disabled, so LateUpdate's orbit does nothing until something
		// enables it.
		this.enabled = false;		
		
		mainCameraObject = Camera.main.transform;
		// Click handler taken from the object tagged Landscape. ZoomIn blocks its clicks and
		// ZoomOutComplete restores them.
		mainCamera = GameObject.FindGameObjectWithTag("Landscape").GetComponent<ClickDetectionTown>();
	}

	public void DisableCamera(bool disabled) {
		mainCameraObject.gameObject.SetActive(!disabled);
		zoomInCamera.gameObject.SetActive(!disabled);
	}

	public bool IsZoomedIn(ushort block) {
		// Returns true for the given block only while zooming in or fully zoomed. During
		// EXTRA_ZOOM it returns false, even for the current block.
		if(block == currentBlockId &&  (currentState == CameraState.ZOOMED || currentState == CameraState.ZOOM_IN) )
			return true;
	
		return false;
	}

	public void ZoomIn(Vector3 targetPosition, Quaternion targetRotation, ushort blockId, bool overridePosition = false) {
		// Zero vectors leave the zoom camera's local pose as it is, and heroPosition is reset to
		// the world origin.
		ZoomIn(targetPosition, targetRotation, Vector3.zero, Vector3.zero, blockId, Vector3.zero, overridePosition);
	}

	public void SetHeroPosition(Vector3 heroP) {
		LogError("ZoomInBehaviour::SetHeroPosition");
		heroPosition = heroP;
	}

	public void ZoomIn(Vector3 targetPosition, Quaternion targetRotation, Vector3 cameraPosition, Vector3 cameraRotation, ushort blockId, Vector3 heroPrefabPosition, bool overridePosition = false) {
		// Messages stay disabled until ZoomInComplete re-enables them.
		GameEngine.Instance().DisableMessages();
		heroPosition = heroPrefabPosition;

		zoomStartTime = Time.time;
		currentBlockId = blockId;
		Log ("mainCamera is "+mainCamera);
		
		// The camera offset's x is forced to zero for every block except block 1. For example,
		// (3,2,-5) for block 4 becomes (0,2,-5).
		if(blockId != 1) {
			cameraPosition.x = 0.0f;
		}

		mainCamera.DisableClicks();

		// These are captured before anything moves, so that ZoomOut can return to exactly this
		// view.
		originalMainCameraPosition = mainCameraObject.position;
		originalMainCameraRotation = mainCameraObject.rotation;
		
		originalCameraRotation = zoomInCamera.rotation;	
		originalCameraPosition = zoomInCamera.position;
		
		transform.position = targetPosition;
		transform.rotation = targetRotation;

		// A zero vector is treated as no offset, and the current local value is kept.
		if(cameraPosition != Vector3.zero) {
			zoomInCamera.localPosition = cameraPosition;
		}
		if(cameraRotation != Vector3.zero) {
			zoomInCamera.localEulerAngles = cameraRotation;
		}

		// The target rotation is the sum of the local euler angles of this object and the zoom
		// camera. For example, (0,90,0) plus (20,0,0) gives (20,90,0).
		Vector3 mainRotation = this.transform.localEulerAngles + zoomInCamera.localEulerAngles;
		originalMainCameraFoV = mainCameraObject.camera.fieldOfView;

		if(overridePosition) {
			// With overridePosition set, the main camera flies to targetPosition itself instead of
			// the zoom camera's world position. In both cases ZoomInComplete is the callback.
			iTween.MoveTo(mainCameraObject.gameObject, iTween.Hash("position", targetPosition, "time", zoomInTime, "oncompletetarget", gameObject, "oncomplete", "ZoomInComplete", "easetype", zoomInEaseType));			
		} else {
			iTween.MoveTo(mainCameraObject.gameObject, iTween.Hash("position", zoomInCamera.transform.position, "time", zoomInTime, "oncompletetarget", gameObject, "oncomplete", "ZoomInComplete", "easetype", zoomInEaseType));
		}

		iTween.RotateTo(mainCameraObject.gameObject, iTween.Hash("rotation", mainRotation, "time", zoomInTime));
		// The field of view runs from the main camera's current value to the zoom camera's value
		// over the same time. MoveFoV applies each step.
		iTween.ValueTo(gameObject, iTween.Hash("name", fovTweenName, "from", originalMainCameraFoV, "to", zoomInCamera.camera.fieldOfView, "onupdate", "MoveFoV", "time", zoomInTime));
		
		currentState = CameraState.ZOOM_IN;
		cameraStateChangedEvent(currentState);
		GameEngine.Instance().Audio().ZoomIn();
	}
	
	public void MoveFoV(float currentFoV) {
		mainCameraObject.camera.fieldOfView = currentFoV;
	}
	
	public void ZoomInComplete() {
		Log ("ZoomInBehavior::ZoomInComplete");
		GameEngine.isCreatureZoomedIn = true;
		zoomedIn();
		
		
		// The main camera ends with the zoom camera's pose and field of view, so switching
		// rendering to the zoom camera causes no visible jump.
		zoomInCamera.camera.enabled = true;
		mainCameraObject.camera.enabled = false;
		
		currentState = CameraState.ZOOMED;
		// The orbit begins after rotationTimer. ZoomOut and StopRotateAndZoomMore cancel this
		// pending call.
		Invoke("StartRotate", rotationTimer);
		GameEngine.Instance().EnableMessages();

		// The pose is recorded here, before any orbit has turned this object.
		zoomedOriginalPosition = this.transform.position;
		zoomenOriginalRotation = this.transform.rotation;
		
		cameraStateChangedEvent(currentState);		
	}
	
	public void ZoomOutComplete() {
		Log ("ZoomInBehaviour::ZoomOutComplete");
		GameEngine.isCreatureZoomedIn = false;
		mainCamera.EnableClicks();
		
		currentState = CameraState.READY;
		if(GameEngine.Instance() != null) {
			GameEngine.Instance().EnableMessages();
		}
		cameraStateChangedEvent(currentState);
		// The main camera is re-enabled only while warcasterUnderControl is false. Otherwise it
		// stays off.
		if (!GameEngine.warcasterUnderControl)
			mainCameraObject.camera.enabled = true;
		else
			LogError ("ZoomInBehaviour::ZoomOutComplete - don't activate main camera, warcaster is walking!!!");
	}
	
	public void ZoomOut() {
		// Without an engine instance, ZoomOut returns before changing any state.
		if(GameEngine.Instance() == null) {
			return;
		}
		GameEngine.Instance().DisableMessages();

		rotateCamera = false;
		currentBlockId = 100;
		zoomStartTime = Time.time;
		
		// Cancels a pending StartRotate so that no orbit resumes during or after the zoom-out.
		CancelInvoke();

		// Leaving from extra zoom: the tweens on this object are stopped, the zoom camera's saved
		// field of view is put back, and any shown model is removed.
		if(currentState == CameraState.EXTRA_ZOOM) {
			iTween.Stop(gameObject);
			zoomInCamera.camera.fieldOfView = zoomedCameraFoV;
			DestroyModels();
		}
		
		if (!GameEngine.warcasterUnderControl)
			mainCameraObject.camera.enabled = true;
		else
			LogError ("ZoomInBehaviour::ZoomOut - don't activate main camera, warcaster is walking!!!");
		zoomInCamera.camera.enabled = false;
		zoomInCamera.camera.depth = 1.0f;
		
		// The main camera is snapped to the zoom camera's current pose, orbit included, so the
		// tween back starts from what was on screen.
		mainCameraObject.position = zoomInCamera.transform.position;
		mainCameraObject.rotation = zoomInCamera.transform.rotation;
		
		iTween.MoveTo(mainCameraObject.gameObject, iTween.Hash("position", originalMainCameraPosition, "time", zoomOutTime, "oncompletetarget", gameObject, "oncomplete", "ZoomOutComplete", "easetype", zoomOutEaseType));
		iTween.RotateTo(mainCameraObject.gameObject, iTween.Hash("rotation", originalMainCameraRotation.eulerAngles, "time", zoomOutTime, "easetype", zoomOutEaseType));
		iTween.ValueTo(gameObject, iTween.Hash("name", fovTweenName, "from", mainCameraObject.camera.fieldOfView, "to", originalMainCameraFoV, "onupdate", "MoveFoV", "time", zoomOutTime));
		
		// This object and the zoom camera are restored at once, while the main camera does the
		// visible tween.
		transform.rotation = myOriginalRotation;
		transform.position = myOriginalPosition;
			
		zoomInCamera.rotation = originalCameraRotation;
		zoomInCamera.position = originalCameraPosition;
		
		currentState = CameraState.ZOOM_OUT;
		cameraStateChangedEvent(currentState);
		GameEngine.Instance().Audio().ZoomOut();
	}
	
	/////////////////////////////////////////////////////////////////////////
	
	private void StartRotate() {
		// Block 1 never orbits. It is also the only block for which ZoomIn keeps the camera's x
		// offset.
		rotateCamera = (currentBlockId != 1);
	}
	
	public void StopRotateAndZoomMore(bool useHeroPosition = false) {
		LogError ("ZoomInBehaviour::StopRotateAndZoomMore - camera state: "+this.currentState);
		// Only ZOOMED can enter extra zoom. In any other state this call does nothing.
		if(currentState == CameraState.ZOOMED) {
			CancelInvoke("StartRotate");
			// Undoes the orbit built up since ZoomInComplete.
			this.transform.rotation = zoomenOriginalRotation;
			this.transform.position = zoomedOriginalPosition;

			currentState = CameraState.EXTRA_ZOOM;
			zoomedCameraFoV = zoomInCamera.camera.fieldOfView;
			// Narrows the zoom camera's view by 20 degrees over zoomOutTime, for example from 60
			// to 40. MoveZoomFoV applies each step.
			iTween.ValueTo(gameObject, iTween.Hash("name", fovTweenName, "from", zoomInCamera.camera.fieldOfView, "to", zoomInCamera.camera.fieldOfView - 20.0f, "onupdate", "MoveZoomFoV", "time", zoomOutTime));
			
			Vector3 localExtraZoom = zoomInCamera.transform.localPosition;
			// The local pose is saved so that ContinueRotation can return the camera here.
			zoomedOriginalCameraPosition = localExtraZoom;
			Vector3 localExtraRotation = zoomInCamera.transform.localEulerAngles;
			zoomedOriginalCameraRotation = localExtraRotation;
			localExtraRotation = tavernExtraRotation;
			if(!useHeroPosition) {
				localExtraZoom = tavernExtraZoom;
				localExtraRotation = tavernExtraRotation;
			} else {
				LogError ("ZoomInBehaviour::StopRotateAndZoomMore - use hero position");
				localExtraZoom.y = heroPosition.y;
				localExtraZoom.y += 2.5f;
			}
			// Both branches move the zoom camera, in local space, to tavernExtraZoom and
			// tavernExtraRotation.
			if(!useHeroPosition) {
				iTween.MoveTo(zoomInCamera.gameObject, iTween.Hash("position", localExtraZoom, "islocal", !useHeroPosition, "time", zoomOutTime, "easetype", zoomOutEaseType));
				iTween.RotateTo(zoomInCamera.gameObject, iTween.Hash("rotation", localExtraRotation, "islocal", !useHeroPosition, "time", zoomOutTime));
			} else {
				iTween.MoveTo(zoomInCamera.gameObject, iTween.Hash("position", tavernExtraZoom, "islocal", true, "time", zoomOutTime, "easetype", zoomOutEaseType));
				iTween.RotateTo(zoomInCamera.gameObject, iTween.Hash("rotation", localExtraRotation, "islocal", true, "time", zoomOutTime));
			}
			rotateCamera = false;
		}
	}

	public void SetHero(int classId, byte status, bool isHome) {
		LogError("ZoomInBehaviour::SetHero, heroPosition: "+heroPosition);
		DestroyModels();
		
		// Any model is removed first, so returning here leaves none shown.
		if(!isHome || status != 0)
			return;

		Quaternion rotation = new Quaternion(zoomenOriginalRotation.x, zoomenOriginalRotation.y, zoomenOriginalRotation.z, zoomenOriginalRotation.w);
		// Maps each class to a prefab slot, with SWORDMAN at 4, SPEARMAN at 5 and ROGUE at 6, so
		// heroPrefabs needs at least seven entries. An unknown id leaves currentHero null and
		// spawns nothing.
		switch((EnumHeroClassIds)classId) {
		case EnumHeroClassIds.g_HERO_CLASS_ARCHER:
			currentHero = (GameObject)Instantiate(heroPrefabs[0], heroPosition, rotation);
			break;
		case EnumHeroClassIds.g_HERO_CLASS_AXEMAN:
			currentHero = (GameObject)Instantiate(heroPrefabs[1], heroPosition, rotation);
			break;
		case EnumHeroClassIds.g_HERO_CLASS_HEALER:
			currentHero = (GameObject)Instantiate(heroPrefabs[2], heroPosition, rotation);
			break;
		case EnumHeroClassIds.g_HERO_CLASS_HORSEMAN:
			currentHero = (GameObject)Instantiate(heroPrefabs[3], heroPosition, rotation);
			break;
		case EnumHeroClassIds.g_HERO_CLASS_SPEARMAN:
			currentHero = (GameObject)Instantiate(heroPrefabs[5], heroPosition, rotation);
			break;
		case EnumHeroClassIds.g_HERO_CLASS_ROGUE:
			currentHero = (GameObject)Instantiate(heroPrefabs[6], heroPosition, rotation);
			break;
		case EnumHeroClassIds.g_HERO_CLASS_SWORDMAN:
			currentHero = (GameObject)Instantiate(heroPrefabs[4], heroPosition, rotation);
			break;
		default:
			break;
		}
		if(currentHero != null) {
			currentHeroStack = currentHero.GetComponent<FormationHeroStack>();
			currentHeroStack.PlayAnimation("hero_"+currentHeroStack.animationPrefix+"_idleBattle");
			// The spawned model is turned half a turn about y.
			currentHero.gameObject.transform.Rotate(new Vector3(0.0f, -180.0f, 0.0f));
		}
	}

	/// <summary>
	/// Uses the same class-to-slot mapping as SetHero, reading unitPrefabs instead. Unlike SetHero,
	/// it has no home or status check.
	/// </summary>
	public void SetUnit(int classId) {
		DestroyModels();
		
		Quaternion rotation = new Quaternion(zoomenOriginalRotation.x, zoomenOriginalRotation.y, zoomenOriginalRotation.z, zoomenOriginalRotation.w);
		switch((EnumHeroClassIds)classId) {
		case EnumHeroClassIds.g_HERO_CLASS_ARCHER:
			currentUnit = (GameObject)Instantiate(unitPrefabs[0], heroPosition, rotation);
			break;
		case EnumHeroClassIds.g_HERO_CLASS_AXEMAN:
			currentUnit = (GameObject)Instantiate(unitPrefabs[1], heroPosition, rotation);
			break;
		case EnumHeroClassIds.g_HERO_CLASS_HEALER:
			currentUnit = (GameObject)Instantiate(unitPrefabs[2], heroPosition, rotation);
			break;
		case EnumHeroClassIds.g_HERO_CLASS_HORSEMAN:
			currentUnit = (GameObject)Instantiate(unitPrefabs[3], heroPosition, rotation);
			break;
		case EnumHeroClassIds.g_HERO_CLASS_SPEARMAN:
			currentUnit = (GameObject)Instantiate(unitPrefabs[5], heroPosition, rotation);
			break;
		case EnumHeroClassIds.g_HERO_CLASS_ROGUE:
			currentUnit = (GameObject)Instantiate(unitPrefabs[6], heroPosition, rotation);
			break;
		case EnumHeroClassIds.g_HERO_CLASS_SWORDMAN:
			currentUnit = (GameObject)Instantiate(unitPrefabs[4], heroPosition, rotation);
			break;
		default:
			break;
		}
		if(currentUnit != null) {
			currentUnitStack = currentUnit.GetComponent<FormationUnitStack>();
			currentUnitStack.PlayAnimation("soldier_"+currentUnitStack.animationPrefix+"_idleBattle");
			currentUnitStack.gameObject.transform.Rotate(new Vector3(0.0f, -180.0f, 0.0f));
		}
	}

	/// <summary>
	/// Removes the hero or unit model shown in the extra zoom, if any.
	/// </summary>
	private void DestroyModels() {
		if(currentHero != null) {
			Destroy(currentHero);
			currentHero = null;
		}
		if(currentUnit != null) {
			Destroy(currentUnit);
			currentUnit = null;
		}
	}

	public void ContinueRotation() {
		// Reverses the extra zoom. The view widens by 20 degrees (40 back to 60), the zoom camera
		// returns to its saved local pose, the orbit is rescheduled, and the state goes back to
		// ZOOMED without raising the event.
		if(currentState == CameraState.EXTRA_ZOOM) {
			DestroyModels();
			Invoke("StartRotate", rotationTimer);
			iTween.ValueTo(gameObject, iTween.Hash("name", fovTweenName, "from", zoomInCamera.camera.fieldOfView, "to", zoomInCamera.camera.fieldOfView + 20.0f, "onupdate", "MoveZoomFoV", "time", zoomOutTime));
			currentState = CameraState.ZOOMED;
			Vector3 localExtraZoom = zoomedOriginalCameraPosition;
			Vector3 localExtraRotation = zoomedOriginalCameraRotation;
			iTween.MoveTo(zoomInCamera.gameObject, iTween.Hash("position", localExtraZoom, "islocal", true, "time", zoomOutTime, "easetype", zoomOutEaseType));
			iTween.RotateTo(zoomInCamera.gameObject, iTween.Hash("rotation", localExtraRotation, "islocal", true, "time", zoomOutTime));
		}
	}

	/// <summary>
	/// MoveZoomFoV drives the zoom camera, while MoveFoV drives the main camera.
	/// </summary>
	public void MoveZoomFoV(float currentFoV) {
		zoomInCamera.camera.fieldOfView = currentFoV;
	}

	private void ExtraZoomCompleted() {
		
	}
	
	/////////////////////////////////////////////////////////////////////////
	
	// MONOBEHAVIOURS
	/////////////////////////////////////////////////////////////////////////
	void LateUpdate() {
		// The rotation is framerate-independent because it is scaled by Time.deltaTime.
		if(rotateCamera) {
			this.transform.Rotate(Vector3.up * (rotationSpeed * Time.deltaTime));
		}
	}
	
	/////////////////////////////////////////////////////////////////////////
}
