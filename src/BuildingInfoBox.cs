/*
 * Shows a building's level as a floating label that turns to face the camera follow point. The
 * label is hidden when the town isn't the player's, when the zoom-in camera is away from IDLE,
 * when a warcaster is under control, or when the engine's building info status is None. Awake
 * subscribes to engine, town server and zoom camera events, and OnDestroy unsubscribes from them.
 * SetText stores the building data, and the label is recolored from that data whenever town
 * resources change.
 */
using UnityEngine;

public class BuildingInfoBox : GameBaseObject {
	public UILabel levelLabel;
	
	/// <summary>
	/// The object tagged CamFollowPoint; Update turns the box toward its position.
	/// </summary>
	private GameObject flyCam;
	private GameObject zoomCam;
	
	public GameObject levelParent;
	private ConstructionCosts.BuildingCost upgradeCost;
	public UILabel dummyBox;

	private TownGameServer townServer;
	private GameEngine gameEngine;
	
	private int buildingType;
	private int buildingLevel;
	private int buildingStatus;
	
	private bool atMaxLevel;
	
	private ZoomInBehaviour zoomBeh;
	
	private bool zoomed;
	
	/// <summary>
	/// Set by the quick zoom-in event so that the next IDLE camera state is consumed without
	/// clearing zoomed, which keeps the label hidden through that zoom.
	/// </summary>
	private bool skipNextReady;
	
	private void Awake() {
		gameEngine = GameEngine.Instance();
		gameEngine.quickZoomInComingIsComingEvent += HandlequickZoomInComingIsComingEvent;
		townServer = GameObject.FindGameObjectWithTag("Landscape").GetComponent<TownGameServer>();
		townServer.TownResourceChanged += SetLevelColor;
		
		flyCam = GameObject.FindGameObjectWithTag("CamFollowPoint");
		zoomCam = GameObject.FindGameObjectWithTag("ZoomInCamera");
		
		zoomBeh = zoomCam.GetComponent<ZoomInBehaviour>();
		
		zoomBeh.cameraStateChangedEvent += ZoomInStateChanged;
		gameEngine.warcasterControlModeChangedEvent += WarCasterWalkingChanged;
		gameEngine.buildingInfoStatusChangedEvent += SetVisibility;
		SetVisibility();
	}
	
	void HandlequickZoomInComingIsComingEvent () {
		skipNextReady = true;
	}

	private Vector3 prevRot;
	void Update () {
		if(flyCam != null) {
		
			// This rotation between the two position vectors only detects movement; LookAt runs
			// only in frames where its Euler angles differ from the previous frame.
			Quaternion rot = Quaternion.FromToRotation(flyCam.gameObject.transform.position,
                       base.gameObject.transform.position);
			if(prevRot != rot.eulerAngles) {
				prevRot = rot.eulerAngles;
			
				float x = transform.rotation.x;
				float z = transform.rotation.z;
				float w = transform.rotation.w;
			
				base.gameObject.transform.LookAt(flyCam.gameObject.transform.position);
			}
		}
	}
	
	void WarCasterWalkingChanged() {
		SetVisibility();
	}
	
	private void Start () {
		// Only the first box to start, while the static flag is unset, keeps its dummy label and
		// pushes it to local z -100; later boxes deactivate their own dummy.
		if(!GameEngine.levelInfoBoxesDummied) {
			GameEngine.levelInfoBoxesDummied = true;
			dummyBox.gameObject.transform.localPosition = new Vector3(dummyBox.gameObject.transform.localPosition.x, dummyBox.gameObject.transform.localPosition.y, -100);
		} else {
			dummyBox.gameObject.SetActive(false);
		}
	}
	
	private void ZoomInStateChanged( ZoomInBehaviour.CameraState state ) {
		Log("BuildingInfoBox::ZoomInStateChanged - state: " + state);
		// Any state other than IDLE hides the label; IDLE shows it again unless a quick zoom-in
		// asked for it to be skipped.
		if(state != ZoomInBehaviour.CameraState.IDLE) {
			zoomed = true;
		} else {
			if(skipNextReady) {
				skipNextReady = false;
			} else {
				zoomed = false;
			}
		}
		SetVisibility();
	}
	
	private void OnDestroy() {
		if(townServer != null) {
			townServer.TownResourceChanged -= SetLevelColor;
		}
		
		if(gameEngine != null) {
			gameEngine.buildingInfoStatusChangedEvent -= SetVisibility;
			gameEngine.warcasterControlModeChangedEvent -= WarCasterWalkingChanged;
			gameEngine.quickZoomInComingIsComingEvent -= HandlequickZoomInComingIsComingEvent;
		}
		if(zoomCam != null) {
			zoomCam.GetComponent<ZoomInBehaviour>().cameraStateChangedEvent -= ZoomInStateChanged;
		}
	}
	
	public void SetText(string name, int level, int type, byte status, ConstructionCosts.BuildingCost upgCost) {
		upgradeCost = upgCost;
		buildingLevel = level;
		buildingType = type;
		buildingStatus = status;
		// True only when the level equals the maximum level for this building type.
		atMaxLevel = GameEngine.Instance().buildingProducts.BuildingMaxLevel((ushort)type) == level;
		
		levelLabel.text = level.ToString();
		SetLevelColor();
		SetVisibility();
	}
	
	private void SetLevelColor() {
	  // Also runs on every TownResourceChanged event, using the values from the last SetText call,
	  // so the color follows the town's current resources.
	  levelLabel.color = (Color)CommonUtils.BuildingInfoTextColor(upgradeCost, (byte)buildingStatus, buildingLevel, buildingType);
	}
	
	private void SetVisibility() {
		// These three conditions take precedence over buildingInfoStatus.
		if(!GameEngine.Instance().IsMyTown() || zoomed || GameEngine.warcasterUnderControl) {
			levelParent.gameObject.SetActive(false);
			return;
		}
		
		switch(GameEngine.Instance().buildingInfoStatus) {
				case GameEngine.BuildingInfoStatus.None:
					levelParent.gameObject.SetActive(false);
					break;
				case GameEngine.BuildingInfoStatus.Level:
					levelParent.gameObject.SetActive(true);
					break;
				case GameEngine.BuildingInfoStatus.All:
					levelParent.gameObject.SetActive(true);
					break;
				// Any other status leaves the label's active state unchanged.
				default:
					break;
		}
	}
}
