/*
 * Flies the scout crow with its own setup, event wiring, steering and target handling, built on
 * the base class's fields. When an axis is exactly zero, input falls back to the right on-screen
 * stick, and the joysticks are shown only in mobile builds. Pitch and yaw rates halve for small
 * deflections with no dead zone, and bank follows horizontal input every frame. Breaking away in
 * another town sends the hit table and starts a climb that always ends on the world map.
 */
using UnityEngine;

public class ScoutBirdMoveScriptV2 : ScoutBirdMoveScript {

	/// <summary>
	/// Pitch rate in degrees per second for vertical input of 0.5 or more in size.
	/// </summary>
	public float peakSpeed = 30f;
	/// <summary>
	/// Factor applied to the pitch or yaw rate when that input is nonzero but under 0.5 in size.
	/// </summary>
	public float turnSpeedDecrease = 0.5f;

	private float x_offset = 0.5f;
	private float y_offset = 0.5f;

	private float x_delta;
	private float y_delta;


	private void Awake() {
		scoutTargetCount = 0;
	}
	
	// Use this for initialization
	void Start () {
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
		
		originalPosition = new Vector3 (transform.position.x, transform.position.y, transform.position.z);
		originalRotation = new Quaternion(controller.transform.rotation.x, controller.transform.rotation.y, controller.transform.rotation.z, controller.transform.rotation.w);
		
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
		if(gameEngine.IsMyTown()) {
			cameraLauncher.SkipZoomIn(false);
		} else {
			cameraLauncher.SkipZoomIn(true);
		}
	}
	
	public void SetToScoutSpawn() {
		if(!gameEngine.IsMyTown()) {
			originalPosition = scoutSpawnPoint.transform.position;
			transform.position = originalPosition;
			transform.LookAt(scoutLookAt.transform);
			
			scoutUi.gameObject.SetActive(true);
			scoutUi.SetActive(true, this);
			scoutReportRequested = false;
			
			// Joysticks are shown only in mobile builds; elsewhere steering uses the input axes.
			if(!gameEngine.IsMobileBuild()) {
				rightJoystick.SetActive(false);
				leftJoystick.SetActive(false);
			} else {
				rightJoystick.SetActive(true);
				leftJoystick.SetActive(true);
			}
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
	
	private void ResetToOriginal() {
		
		moveBird = false;
		isReturning = false;
		crowAnimator.animation.Play("Crow_IdleLooking");
		transform.rotation = originalRotation;
		transform.position = originalPosition;
		leftJoystick.SetActive(false);
		rightJoystick.SetActive(false);
		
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
	
	/// <summary>
	/// Starts flight on the launcher's zoom-ready event; this class plays no flight audio here and
	/// does not call SetBoundaries.
	/// </summary>
	private void StartFlight() {
		collisionDelayRemaining = collisionDelay;
		moveBird = true;
		crowAnimator.animation.Play("Crow_Flight2");
		if(!gameEngine.IsMobileBuild()) {
			rightJoystick.SetActive(false);
			leftJoystick.SetActive(false);
		} else {
			rightJoystick.SetActive(true);
			leftJoystick.SetActive(true);
		}
		
		scoutUi.gameObject.SetActive(true);
		scoutUi.SetActive(true, this);
		scoutUi.exitButton.target = gameObject;
		scoutUi.exitButton.functionName = "BreakAway";
		scoutUi.exitButton.gameObject.GetComponent<UIButton>().isEnabled = true;
		ModifyCamera();
		
		gameEngine.ScoutingStatusChanged(true);
	}
	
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

			// Speed starts at speed times the remaining seconds (75 with defaults) and eases to
			// speed; the flag clears once the timer drops below 0.
			if(fastStart) {
				if(fastStartRemaining > 1) {
					speedValue = speed * fastStartRemaining;
				} else {
					speedValue = speed;
				}
				
				fastStartRemaining -= Time.deltaTime;
			} else {
				speedValue = speed;			
			}
			
			if(fastStartRemaining < 0) {
				fastStart = false;
			}
			
			
			// Update collisionDelayRemain value.
			collisionDelayRemaining -= Time.deltaTime;

			float horizontal = Input.GetAxis ("Horizontal");
			float vertical = Input.GetAxis ("Vertical") ;

			// The right stick is read only when the matching axis is exactly zero.
			if(horizontal == 0) {
				horizontal = rightStick.position.x;
			}
			
			if(vertical == 0) {
				vertical = rightStick.position.y;
			}
			
			if(afterBurnState) {
				vertical = -1;
				horizontal = 0;
			}
			
			// peakModX drives pitch (rotation about x) and peakModY drives yaw.
			float peakModX = peakSpeed;
			float peakModY = rotateSpeed;

			// Example with defaults: vertical 0.4 pitches at 0.4 * 30 * 0.5 = 6 degrees per second
			// and vertical 0.6 at 0.6 * 30 = 18; yaw uses rotateSpeed the same way.
			if(((vertical > 0) && (vertical < 0.5f))
			   || ((vertical < 0) && (vertical > -0.5f))) {
				peakModX = peakSpeed * turnSpeedDecrease;
			}

			if(((horizontal > 0) && (horizontal < 0.5f))
			   || ((horizontal < 0) && (horizontal > -0.5f))) {
				peakModY = rotateSpeed * turnSpeedDecrease;
			}
			
			Vector3 localRotation = transform.localEulerAngles;

			localRotation.x += vertical * peakModX * Time.deltaTime;
			localRotation.y += horizontal * peakModY * Time.deltaTime;
			
			// Apply Z rotation.
			if(horizontal != 0) {
				// Rotating left/right.
				localRotation.z += -horizontal;

				// check bounds so it doesn't go past max controller deviation.
				if(localRotation.z  > 300) {
					// Crow is on the right side of the screen.
					if(localRotation.z < (360 - turnRotation)) {
						localRotation.z = 360 - turnRotation;
					}
				} else if(localRotation.z > turnRotation) {
					// Bank grows by the raw input each frame rather than per second, so horizontal
					// 0.5 reaches turnRotation (5 degrees) after about 10 frames and is held
					// there.
					localRotation.z = turnRotation;
				}
			} else {
				// not rotating left/right. Move z towards 0.
				float delta = Time.deltaTime * rotateBackSpeed;
				// With no turn input, bank returns to level at rotateBackSpeed degrees per second,
				// carrying values above 300 toward 360 and snapping the last 0.5 degrees to 0.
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
			
			
			// The bird moves forward along its facing at speedValue, and CharacterController.Move
			// resolves contacts.
			moveDirection = new Vector3(0, 0, 1);
			moveDirection = transform.TransformDirection(moveDirection);
			moveDirection *= speedValue;
			
			controller.Move(moveDirection * Time.deltaTime);
		}
		
		// The climb always ends by loading the world map, whether or not a report arrived.
		if(afterBurnState) {
			afterBurnPeriod -= Time.deltaTime;
			
			if(afterBurnPeriod <= 0) {
				afterBurnState = false;
				crowAnimator.animation.Stop();
				gameEngine.LoadWorldMap();
			}
		}
		
	}
	
	/// <summary>
	/// With defaults, 310 becomes 315, 50 becomes 45 and 20 stays.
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
	/// Reached from the exit button by name. In the player's own town it stops flight and zooms
	/// out. Elsewhere, unless the climb is already running, it disables exit and starts the climb
	/// facing scoutLookAt. It sends the hit table unless completion already did, then backs the
	/// camera away.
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
			if(!GameEngine.Instance().IsMyTown() && !scoutReportRequested) {
				gameEngine.Server().TownScout(gameEngine.CurrentTownX(), gameEngine.CurrentTownY(), 3, scoutedTargets);
			}
			
			cameraLauncher.BackAway();
		}
		gameEngine.ScoutingStatusChanged(false);
	}
	
	public void HandleMeshCollision(Collider other, bool enter) {
		if((collisionDelayRemaining < 0) && moveBird && enter) {
		}
	}
	
	/// <summary>
	/// Every entering contact with a target sets its hit flag, but the counter grows only for
	/// targets not yet destroying. Reaching scoutTargetCount ends scouting and sends the report in
	/// another town.
	/// </summary>
	public void HandlePointCollision(Collider other, bool enter) {
		LogError("ScoutBird - HandlePointCollision");
		if(moveBird) {
			ScoutTargetRotate targetRotate = other.gameObject.GetComponent<ScoutTargetRotate>();
			if((moveBird == true) && (targetRotate != null) && enter) {
				scoutedTargets[(byte)targetRotate.blockId] = 1;
				
				if(targetRotate.gameObject.activeSelf == true && !targetRotate.isDestoying) {
					targetRotate.DestroyTarget();
					LogError("Scouted target. Count is " + scoutedTargetCount);
					scoutedTargetCount++;
					
					if(scoutedTargetCount >= scoutTargetCount) {
						scoutUi.ForceEndScouting();
						if(!GameEngine.Instance().IsMyTown()) {
							gameEngine.Server().TownScout(gameEngine.CurrentTownX(), gameEngine.CurrentTownY(), 3, scoutedTargets);
						}
						scoutReportRequested = true;
					}
				}
			} else {
				// Other contacts, exits included, report slot -1.
				scoutUi.EnteredToSlot(-1);
			}
		}
	}
}
