/*
 * Flies the scout crow. It idles until the camera launcher reports that its zoom is ready. Each
 * frame it then reads axis or on-screen input, turns pitch, yaw and a small bank, and moves the
 * CharacterController forward. Targets hit through the point collider are marked in scoutedTargets
 * by block id and sent to the server with TownScout once all are hit or the player breaks away. In
 * another player's town, breaking away starts a timed climb (afterburn) that ends on the world map
 * or the scout dialog. In the player's own town it zooms the camera out, and the launcher's reset
 * event restores the starting pose.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class ScoutBirdMoveScript : GameBaseObject {

	public enum CrowState {Idle, Flight};

	protected CharacterController controller;
	protected Rigidbody rigid;
	/// <summary>
	/// Set by BreakAway in another player's town; while true, Update ignores input, forces a
	/// straight climb and counts afterBurnPeriod down.
	/// </summary>
	protected bool afterBurnState;

	public GameObject leftJoystick;
	public GameObject rightJoystick;
	public Joystic_scout leftStick;
	public Joystic_scout rightStick;

	public float speed = 15f;
	private float previousHorizontal;
	public float rotateSpeed = 30f;
	public float rotateBackSpeed = 0.5f;
	/// <summary>
	/// Seconds of climb; Update decrements this field itself and nothing shown sets it back.
	/// </summary>
	public float afterBurnPeriod = 10f;

	/// <summary>
	/// Pitch limits in Euler degrees: positive x tilts the nose down, so 45 caps the dive and 315
	/// (that is, -45) caps the climb; see CheckMax.
	/// </summary>
	public float maxDownRotation = 45f;
	public float maxUpRotation = 315f;
	public float upDownSpeed = 40f;
	/// <summary>
	/// Largest bank in degrees to either side; roll is kept in (0, turnRotation] or [360 -
	/// turnRotation, 360).
	/// </summary>
	public float turnRotation = 5f;

	protected Vector3 moveDirection = Vector3.zero;
	protected bool fastStart = true;
	/// <summary>
	/// While above 1 this multiplies speed; it counts down only while flying and StartFlight does
	/// not reset it, so only the first flight gets the boost.
	/// </summary>
	protected float fastStartRemaining = 5f;
	protected bool moveBird = false;	

	public CreatureCameraLauncher cameraLauncher;
	public GameObject crowAnimator;

	protected Vector3 originalPosition;
	protected Quaternion originalRotation;

	protected bool isReturning;

	public GameObject scoutSpawnPoint;
	public GameObject scoutLookAt;
	/// <summary>
	/// Each ScoutTargetRotate.Start adds one; Awake zeroes it, and Unity runs the Awake of loaded
	/// objects before their Start.
	/// </summary>
	public int scoutTargetCount;
	protected int scoutedTargetCount;
	protected bool scoutReportRequested;
	protected ScoutUiScript scoutUi;
	protected GameEngine gameEngine;
	public CollisionDetectionCrowMesh meshCollider;
	public CollisionDetectionCrowMesh pointCollider;
	public float collisionDelay = 3f;
	/// <summary>
	/// Reset by StartFlight and lowered every flying frame; only HandleMeshCollision reads it.
	/// </summary>
	protected float collisionDelayRemaining = 3f;

	/// <summary>
	/// One flag per block id, set to 1 when that target is touched; the whole table is sent with
	/// TownScout.
	/// </summary>
	protected byte[] scoutedTargets = new byte[100];


	private void Awake() {
		scoutTargetCount = 0;
	}

	public int TotalTargets() {
		return scoutTargetCount;
	}

	public int ScoutedCount() {
		return scoutedTargetCount;
	}

	// Use this for initialization
	void Start () {
		// Clear the hit table before any target can be touched.
		for (int i=0; i < scoutedTargets.Length; i++){
			scoutedTargets[i] = 0;
		}

		gameEngine = GameEngine.Instance(); 

		controller = GetComponent<CharacterController>();
		
		// Set rigidbody if it's available for physics.
		rigid = GetComponent<Rigidbody>();

		if(meshCollider != null) {
			meshCollider.collisionEvent += HandleMeshCollision;
		}
		
		if(pointCollider != null) {
			pointCollider.collisionEvent += HandlePointCollision;
		}

		UIRootPanels uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootPanels>();
		scoutUi = uiRoot.topPanel.transform.GetComponentInChildren<ScoutUiScript>();

		// The starting pose that ResetToOriginal restores; SetToScoutSpawn may replace the
		// position.
		originalPosition = new Vector3 (transform.position.x, transform.position.y, transform.position.z);
		originalRotation = new Quaternion(controller.transform.rotation.x, controller.transform.rotation.y, controller.transform.rotation.z, controller.transform.rotation.w);

		// Flight starts only when the launcher signals that its zoom is ready; OnDestroy removes
		// both handlers.
		cameraLauncher.resetPositionEvent += ResetToOriginal;
		cameraLauncher.cameraZoomReadyEvent += StartFlight;

		gameEngine.currentTownChangedEvent += TownChangedEvent;

		crowAnimator.animation.Play("Crow_IdleLooking");

		CreatureMouseLook mouseLook = gameObject.GetComponentInChildren<CreatureMouseLook>();
		if(mouseLook != null) {
			mouseLook.resetOnMouseRelease = true;
		}
	}

	private void TownChangedEvent() {
		// In another player's town the camera zoom-in is skipped.
		if(gameEngine.IsMyTown()) {
			cameraLauncher.SkipZoomIn(false);
		} else {
			cameraLauncher.SkipZoomIn(true);
		}
	}

	public void SetToScoutSpawn() {
		// Only scouting in another town uses the spawn point; in the player's own town the bird
		// and the scout UI are hidden.
		if(!gameEngine.IsMyTown()) {
			originalPosition = scoutSpawnPoint.transform.position;
			transform.position = originalPosition;
			transform.LookAt(scoutLookAt.transform);

			scoutUi.gameObject.SetActive(true);
			scoutUi.SetActive(true, this);
			// Cleared so that BreakAway sends the report if the targets are not all hit first.
			scoutReportRequested = false;
		
		} else {

			gameObject.SetActive(false);
			scoutUi.SetActive(false, null);
		}
	}

	void OnDestroy() {
		cameraLauncher.resetPositionEvent -= ResetToOriginal;
		cameraLauncher.cameraZoomReadyEvent -= StartFlight;	
		if(meshCollider != null) {
			meshCollider.collisionEvent -= HandleMeshCollision;
		}
		if(pointCollider != null) {
			pointCollider.collisionEvent -= HandlePointCollision;
		}
		if(gameEngine != null) {
			gameEngine.currentTownChangedEvent -= TownChangedEvent;
		}

	}

	/// <summary>
	/// Runs on the launcher's reset event: stops flight, restores the saved pose and hides the
	/// joysticks, then finishes the scout UI in another town or hides it at home.
	/// </summary>
	private void ResetToOriginal() {

		moveBird = false;
		isReturning = false;
		crowAnimator.animation.Play("Crow_IdleLooking");
		transform.rotation = originalRotation;
		transform.position = originalPosition;
		if(rightJoystick != null ) {
			rightJoystick.SetActive(false);
		}
		if(leftJoystick != null ) {
			leftJoystick.SetActive(false);
		}
		if(!gameEngine.IsMyTown()) {
			scoutUi.ScoutFinished();
		} else {
			scoutUi.SetActive(false, null);
		}
	}
		
	private void OnComplete() {
		isReturning = false;
		crowAnimator.animation.Play("Crow_IdleLooking");
		transform.rotation = originalRotation;
		scoutUi.SetActive(false, null);
	}

	private void StartFlight() {
		// Mesh-collider contacts count only after collisionDelay seconds of flight.
		collisionDelayRemaining = collisionDelay;
		moveBird = true;
		crowAnimator.animation.Play("Crow_Flight2");

		scoutUi.gameObject.SetActive(true);
		scoutUi.SetActive(true, this);
		// The exit button calls BreakAway on this object by name, so the button depends on that
		// method name.
		scoutUi.exitButton.target = gameObject;
		scoutUi.exitButton.functionName = "BreakAway";
		scoutUi.exitButton.gameObject.GetComponent<UIButton>().isEnabled = true;

		gameEngine.Audio().BirdScream();
		gameEngine.Audio().FlyingLoop();
		ModifyCamera();
		gameEngine.ScoutingStatusChanged(true);
		gameEngine.SetBoundaries(false);
	}

	/// <summary>
	/// Puts the child camera 1 unit up and 1.2 back, tilted down 15 degrees with an 80 degree field
	/// of view. It turns off long-press exit and mouse look so only the flight controls steer.
	/// </summary>
	private void ModifyCamera() {
		Camera activeCamera = gameObject.GetComponentInChildren<Camera>();
		if(activeCamera != null) {
			LogError("Camera found!");
			activeCamera.transform.localPosition = new Vector3(0, 1, -1.2f);
			activeCamera.transform.localEulerAngles = new Vector3(15, 0, 0);
			activeCamera.fieldOfView = 80f;
		} else {
			LogError("Camera NOT found!");
		}

		CreatureCameraScript creatureScript = gameObject.GetComponentInChildren<CreatureCameraScript>();
		if(creatureScript != null) {
			creatureScript.longPressToExit = false;
		}
		CreatureMouseLook mouseLook = gameObject.GetComponentInChildren<CreatureMouseLook>();
		if(mouseLook != null) {
			mouseLook.enabled = false;
		}
	}

	// Update is called once per frame
	void Update () {
		if(moveBird) {	
			float speedValue;
			float rotateValue = rotateSpeed;
			float upDownValue = upDownSpeed;
			
			// With speed 15 and 5 seconds left the bird moves at 75 units/s, easing linearly to
			// about 15 as the timer nears 1. It stays at speed after that, and the flag clears
			// once the timer falls below 0.
			if(fastStart) {
				if(fastStartRemaining > 1) {
					speedValue = speed * fastStartRemaining;
				} else {
					speedValue = speed;
				}
				
				fastStartRemaining -= Time.deltaTime;
				
				if(fastStartRemaining < 0) {
					fastStart = false;
				}
			} else {
				speedValue = speed;			
			}

			// Update collisionDelayRemain value.
			collisionDelayRemaining -= Time.deltaTime;

			float horizontal = Input.GetAxis ("Horizontal");
			float vertical = Input.GetAxis ("Vertical") ;
			
			// Axis input wins; the on-screen controller is read only when an axis is exactly zero.
			if(horizontal == 0) {
				horizontal = scoutUi.controller.position.x;
			}
			
			if(vertical == 0) {
				vertical = scoutUi.controller.position.y;
			}
			
			// During the climb the bird pitches up at full rate and does not turn.
			if(afterBurnState) {
				vertical = -1;
				horizontal = 0;
			}
			
			Vector3 localRotation = transform.localEulerAngles;
			
			// Dead zones: horizontal under 0.1 and vertical under 0.05 in size count as no input;
			// otherwise ModifySpeed scales the rate by deflection.
			if(IsLessThanRange(horizontal, 0.1f)) {
				horizontal = 0;
			} else {
				rotateValue = ModifySpeed(horizontal, rotateSpeed);			
			}
			
			if(IsLessThanRange(vertical, 0.05f)) {
				vertical = 0;
			} else {
				upDownValue = ModifySpeed(vertical, upDownSpeed);
			}
			
			// Example: horizontal 0.3 with rotateSpeed 30 gets rate 15 from ModifySpeed, so yaw
			// grows by 0.3 * 15 = 4.5 degrees per second.
			localRotation.y += (horizontal * rotateValue * Time.deltaTime);
			
			localRotation.x += (vertical * upDownValue * Time.deltaTime);
			
			// Apply Z rotation.
			if(horizontal != 0) {
				// Rotating left/right.
				localRotation.z += Time.deltaTime * (-horizontal * rotateBackSpeed);
				
				// check bounds so it doesn't go past max controller deviation.
				if(localRotation.z  > 300) {
					// Crow is on the right side of the screen.
					if(localRotation.z < (360 - turnRotation)) {
						localRotation.z = 360 - turnRotation;
					}
				} else if(localRotation.z > turnRotation) {
					localRotation.z = turnRotation;
				}
			} else {
				// not rotating left/right. Move z towards 0.
				float delta = Time.deltaTime * rotateBackSpeed;
				// Euler angles read back in [0, 360), so a z above 300 is a bank to the other
				// side; adding delta moves it up toward 360, which reads back as 0.
				if(localRotation.z  > 300) {
					localRotation.z += delta; 
				} else if((localRotation.z - delta) > 0.5f) {
					localRotation.z += (-delta);
				} else {
					localRotation.z = 0f;				
				}
			}
			
			// check bounads for up/down rotation.
			localRotation.x = CheckMax(localRotation.x);
			transform.localEulerAngles = localRotation;
			
			
			// The bird always flies along its own forward axis at speedValue, and
			// CharacterController.Move resolves contacts with the scene.
			moveDirection = new Vector3(0, 0, 1);
			moveDirection = transform.TransformDirection(moveDirection);
			moveDirection *= speedValue;
			
			controller.Move(moveDirection * Time.deltaTime);
		}

		// This countdown sits outside the moveBird check, so it goes on even after flight is
		// stopped.
		if(afterBurnState) {
			afterBurnPeriod -= Time.deltaTime;
			
			if(afterBurnPeriod <= 0) {
				afterBurnState = false;
				crowAnimator.animation.Stop();
				// With no scout report by the end of the climb the game returns to the world map;
				// otherwise the bird stops, the camera stops backing away and the scout dialog
				// opens.
				if(!scoutUi.scoutReportReceived) {
					gameEngine.LoadWorldMap();
				} else {
					moveBird = false;
					cameraLauncher.StopBackAway();
					scoutUi.LaunchScoutDialog();
				}
			}
		}

	}

	/// <summary>
	/// True only for values strictly between -turnRange and turnRange other than 0; with range 0.1,
	/// 0.05 is true while 0 and 0.1 are false.
	/// </summary>
	private bool IsLessThanRange(float turnValue, float turnRange) {

		if((turnValue > 0) && (turnValue < turnRange)) {
			return true;
		} else if((turnValue < 0) && (turnValue > -turnRange)) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Picks a rate by the size of the input: under 0.25 gives a quarter, under 0.5 half, under 1
	/// three quarters, and 1 or more the full rate.
	/// </summary>
	private float ModifySpeed(float turnValue, float originalSpeed) {
		if(IsLessThanRange(turnValue, .25f)) {
			return originalSpeed * 0.25f;
		} else if(IsLessThanRange(turnValue, .25f)) {
			return originalSpeed * .25f;
		} else if(IsLessThanRange(turnValue, .5f)) {
			return originalSpeed * .5f;
		} else if(IsLessThanRange(turnValue, 1f)) {
			return originalSpeed * .75f;
		} else {
			return originalSpeed;
		}
	}

	/// <summary>
	/// Clamps pitch: a climb angle above 300 that lies more than maxDownRotation from 360 becomes
	/// maxUpRotation, and any other angle past maxDownRotation becomes maxDownRotation. With
	/// defaults, 310 becomes 315, 50 becomes 45 and 20 stays.
	/// </summary>
	private float CheckMax(float original) {
		float ret = original;
		if(ret > 300) {
			if((360  - ret) > maxDownRotation) {
				ret = maxUpRotation;
			}
		} else if(ret > maxDownRotation) {
			ret = maxDownRotation;
		}
		return ret;
	}

	/// <summary>
	/// In the player's own town this stops flight and zooms out. Elsewhere, unless the climb is
	/// already running, it disables exit, starts the climb toward scoutLookAt, and sends the hit
	/// table unless completion already did. It then backs the camera away and opens the dialog.
	/// Audio and scouting status reset in every case.
	/// </summary>
	public void BreakAway() {

		if(GameEngine.Instance().IsMyTown()) {

			moveBird = false;
			scoutUi.isRunning = false;
			cameraLauncher.ZoomOut();
		} else if (afterBurnState == false) {
			scoutUi.isRunning = false;
			scoutUi.exitButton.gameObject.GetComponent<UIButton>().isEnabled = false;
			afterBurnState = true;

			transform.LookAt(scoutLookAt.transform);
			if(!scoutReportRequested) {
				gameEngine.Server().TownScout(gameEngine.CurrentTownX(), gameEngine.CurrentTownY(), 3, scoutedTargets);
			}

			cameraLauncher.BackAway();
			scoutUi.LaunchScoutDialog();
		}
		gameEngine.Audio().StopFlyingLoop();
		gameEngine.ScoutingStatusChanged(false);
	}

	public void HandleMeshCollision(Collider other, bool enter) {
		if((collisionDelayRemaining < 0) && moveBird && enter) {
		}
	}

	public void HandlePointCollision(Collider other, bool enter) {

		if(moveBird) {
			ScoutTargetRotate targetRotate = other.gameObject.GetComponent<ScoutTargetRotate>();
			if((moveBird == true) && (targetRotate != null) && enter) {
				// The block is marked even for a target already exploding; the counter below grows
				// only for active targets not yet destroying, so repeated contacts with one target
				// count once.
				scoutedTargets[(byte)targetRotate.blockId] = 1;

				if(targetRotate.gameObject.activeSelf == true && !targetRotate.isDestoying) {
					gameEngine.Audio().ManaUsed();
					targetRotate.DestroyTarget();
					scoutedTargetCount++;

					// When every registered target is hit, scouting ends and the report goes out
					// in another town; scoutReportRequested keeps BreakAway from sending it again.
					if(scoutedTargetCount >= scoutTargetCount) {
						scoutUi.ForceEndScouting();
						if(!GameEngine.Instance().IsMyTown()) {
							gameEngine.Server().TownScout(gameEngine.CurrentTownX(), gameEngine.CurrentTownY(), 3, scoutedTargets);
						}
						scoutReportRequested = true;
					}
				}
			} else {
				// Any contact that is not an entering hit on a target, exits included, reports
				// slot -1 to the scout UI.
				scoutUi.EnteredToSlot(-1);
			}
		}
	}

}
