/*
 * Close-up control mode for a player caster, entered by clicking or by calling ZoomIn. Entering it
 * enables the left joystick and the active caster's CharacterControllerC and pauses iTween on the
 * parent. The zoom camera then flies in, and ZoomedIn hands over to the follow camera with mouse
 * look. While the mode is active, LateUpdate tells a short tap from a long press. A tap calls
 * ZoomOut, which undoes these steps, moves pcRoot on to the next of pc1, pc2 and pc3, and raises
 * zoomedOutEvent.
 */
using UnityEngine;

public class PcCameraScript : ClickObject
{
	public delegate void ZoomedInEvent();

	public delegate void ZoomedOut();

	private ZoomInBehaviour zoomInCamera;

	/// <summary>
	/// Stored so ZoomOut can put the zoom camera back under its original parent.
	/// </summary>
	private Transform zoomInParent;

	public GameObject followCamera;

	public GameObject zoomCam;

	public bool isActive;

	public Vector3 cameraPosition = Vector3.zero;

	public Vector3 cameraRotation = new Vector3(0f, 180f, 0f);

	public bool startFromAbove;

	private bool isLongPress;

	public bool longPressToExit = true;

	/// <summary>
	/// Seconds the button must be held before a press counts as long. It is set to 0 when the mode
	/// is entered, so any hold during that first press makes it long, and it goes back to 0.3 on
	/// each release.
	/// </summary>
	private float longPressDelay = 0.3f;

	/// <summary>
	/// Blocks the release of the click that entered the mode, so that click does not exit it again
	/// at once.
	/// </summary>
	private bool skipFirst = true;

	/// <summary>
	/// Set by BackAway. While it is set, LateUpdate pulls the follow camera back along its local Z
	/// axis.
	/// </summary>
	private bool backingEnabled;

	public bool enableClicks = true;

	private bool skipZoomIn;

	public GameObject actualPosition;

	private CreatureMouseLook mouseLook;

	public GameObject joystickLeft;

	/// <summary>
	/// The caster that is currently active. ShuffleCaster points it at pc1, pc2 or pc3 in turn.
	/// </summary>
	public GameObject pcRoot;

	public GameObject pc1;

	public GameObject pc2;

	public GameObject pc3;

	public event PcCameraScript.ZoomedOut zoomedOutEvent;

	public event PcCameraScript.ZoomedInEvent zoomedInEvent;

	public void Start()
	{
		// Mouse look stays off until the zoom-in finishes.
		this.mouseLook = base.gameObject.GetComponentInChildren<CreatureMouseLook>();
		this.mouseLook.enabled = false;
	}

	protected override void ObjectClickedStart()
	{
		if (!this.enableClicks)
		{
			return;
		}
		this.joystickLeft.SetActive(true);
		this.pcRoot.GetComponent<CharacterControllerC>().enabled = true;
		// The zoom camera is found by tag each time the mode is entered.
		this.zoomCam = GameObject.FindGameObjectWithTag("ZoomInCamera");
		this.zoomInCamera = this.zoomCam.GetComponent<ZoomInBehaviour>();
		this.zoomInParent = this.zoomInCamera.transform.parent;
		iTween.Pause(base.transform.parent.gameObject);
		// ZoomOut unsubscribes this handler.
		this.zoomInCamera.zoomedIn += new ZoomInBehaviour.ZoomInReady(this.ZoomedIn);
		this.longPressDelay = 0f;
		this.skipFirst = true;
		this.isActive = true;
		this.backingEnabled = false;
		if (!this.skipZoomIn)
		{
			// An actualPosition, when set, is used as the zoom target instead of the follow
			// camera.
			if (this.actualPosition != null)
			{
				this.zoomInCamera.ZoomIn(this.actualPosition.transform.position, this.actualPosition.transform.rotation, 0, true);
			}
			else
			{
				this.zoomInCamera.ZoomIn(this.followCamera.transform.position, this.followCamera.transform.rotation, 0, false);
			}
		}
		else
		{
			// With the zoom-in skipped, this does the same handover as ZoomedIn right away. The
			// difference is that it turns off the main camera's Camera component and moves the
			// zoom camera here, rather than deactivating zoomCam.
			this.zoomInCamera.mainCameraObject.camera.enabled = false;
			this.zoomInCamera.transform.position = base.transform.position;
			this.followCamera.SetActive(true);
			iTween.Resume(base.transform.parent.gameObject);
			this.mouseLook.enabled = true;
			if (this.zoomedInEvent != null)
			{
				this.zoomedInEvent();
			}
		}
		if (this.startFromAbove)
		{
			// This sets the start offset on this object's own CreatureMouseLook, found through
			// GetComponent rather than through the children search used in Start.
			base.GetComponent<CreatureMouseLook>().SetStartingRotation(40f);
		}
	}

	public void ZoomIn()
	{
		this.enableClicks = true;
		// Enters the mode from code even if clicks were disabled, and leaves clicks enabled
		// afterwards.
		this.ObjectClickedStart();
	}

	public void BackAway()
	{
		this.backingEnabled = true;
	}

	private void ZoomedIn()
	{
		this.followCamera.SetActive(true);
		this.zoomCam.SetActive(false);
		iTween.Resume(base.transform.parent.gameObject);
		this.mouseLook.enabled = true;
		if (this.zoomedInEvent != null)
		{
			this.zoomedInEvent();
		}
	}

	public void ZoomOut(bool requireMouse = true)
	{
		// With requireMouse false, the exit is forced. Otherwise it takes a release that is
		// neither a long press nor the release of the click that entered the mode.
		if (!requireMouse || (Input.GetMouseButtonUp(0) && !this.isLongPress && !this.skipFirst))
		{
			// These references are assigned only when the mode is entered, so before the first
			// entry the call does nothing.
			if (this.zoomInCamera != null && this.zoomCam != null && this.followCamera != null)
			{
				this.zoomInCamera.transform.parent = this.zoomInParent;
				this.zoomInCamera.zoomedIn -= new ZoomInBehaviour.ZoomInReady(this.ZoomedIn);
				this.followCamera.SetActive(false);
				this.zoomCam.SetActive(true);
				this.zoomInCamera.ZoomOut();
				this.isActive = false;
				iTween.Resume(base.transform.parent.gameObject);
				this.mouseLook.ResetToOriginal();
				this.mouseLook.enabled = false;
				this.joystickLeft.SetActive(false);
				// Control is turned off on the caster that is active now, before ShuffleCaster
				// swaps it.
				this.pcRoot.GetComponent<CharacterControllerC>().enabled = false;
				this.ShuffleCaster();
				if (this.zoomedOutEvent != null)
				{
					this.zoomedOutEvent();
				}
			}
		}
	}

	/// <summary>
	/// The checks are chained and pcRoot moves to the one shown, so exactly one step runs: pc1 to
	/// pc2, pc2 to pc3 or pc3 to pc1, with the next one placed where the active one stood.
	/// </summary>
	public void ShuffleCaster()
	{
		if (this.pcRoot == this.pc1)
		{
			this.pc2.transform.localPosition = this.pcRoot.transform.localPosition;
			this.pcRoot.SetActive(false);
			this.pc2.SetActive(true);
			this.pcRoot = this.pc2;
		}
		else if (this.pcRoot == this.pc2)
		{
			this.pc3.transform.localPosition = this.pcRoot.transform.localPosition;
			this.pcRoot.SetActive(false);
			this.pc3.SetActive(true);
			this.pcRoot = this.pc3;
		}
		else if (this.pcRoot == this.pc3)
		{
			this.pc1.transform.localPosition = this.pcRoot.transform.localPosition;
			this.pcRoot.SetActive(false);
			this.pc1.SetActive(true);
			this.pcRoot = this.pc1;
		}
	}

	private void LateUpdate()
	{
		if (!this.isActive)
		{
			return;
		}
		if (Input.GetMouseButton(0))
		{
			// For example, from 0.3 at 60 fps, the hold becomes long after about 18 frames, or 0.3
			// seconds.
			this.longPressDelay -= Time.deltaTime;
			if (this.longPressDelay < 0f)
			{
				this.isLongPress = true;
			}
		}
		if (this.longPressToExit)
		{
			// ZoomOut must run before the release handling below, because that block clears
			// isLongPress and skipFirst, which ZoomOut checks on the same frame.
			this.ZoomOut(true);
		}
		if (Input.GetMouseButtonUp(0))
		{
			this.longPressDelay = 0.3f;
			this.isLongPress = false;
			this.skipFirst = false;
		}
		if (this.backingEnabled)
		{
			// This moves the camera 5 units per second, about 0.083 per frame at 60 fps.
			this.followCamera.transform.localPosition = new Vector3(this.followCamera.transform.localPosition.x, this.followCamera.transform.localPosition.y, this.followCamera.transform.localPosition.z - 5f * Time.deltaTime);
		}
	}

	public void SkipZoomIn(bool skip)
	{
		// This is read the next time the mode is entered.
		this.skipZoomIn = skip;
	}
}
