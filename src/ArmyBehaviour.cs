/*
 * Drives one army marker on the world map from an ArmyDetails record. Init subscribes to the
 * record's update event and places the marker along its start-to-destination line by elapsed time.
 * ChangeStatus then picks banner plates and a routine for the record's state. For travelling
 * states, ActivateArmyMoving spawns a destination transform and derives a per-second speed, which
 * Update uses to slide the marker toward it and write the position back into the record. Clicks
 * and a global force-arrows event toggle a target indicator, and UpdateArrowAndPathIndicators
 * builds or removes the arrows and path strip to match it.
 */
using UnityEngine;

public class ArmyBehaviour : TileBehaviour
{
	
	/// <summary>
	/// Record driving this marker; Init moves the update subscription from any previous record to
	/// the new one.
	/// </summary>
	private ArmyDetails myData;
	
	public Transform targetLocationPrefab;
	
	public GameObject targetIndicator;
	public GameObject selectedIndicator;
	public GameObject directionArrowPrefab;
	public GameObject pathPrefab;

	public GameObject friendlyPlate;
	public GameObject enemyPlate;
	public GameObject reinforcePlate;
	public GameObject heroMissionBanner;
	public GameObject friendlyReturn;
	public GameObject friendlyAttack;
	public GameObject friendlyRob;
	public GameObject friendlyReinforce;
	public GameObject enemyAttack;
	public GameObject enemyRob;
	public GameObject merchantBanner;
	/// <summary>
	/// Set in Awake when no WarBanner child exists; such prefabs use the plate GameObjects above
	/// instead of found child transforms.
	/// </summary>
	private bool newUnitPrefab = false;
	
	public Material bannerMaterialIdle;
	public Material bannerMaterialAttack;

	public UILabel myArmyName;	
	
	private Transform warBanner;
	private Transform bannerPlateIdle;
	private Transform bannerPlateActive;
	
	/// <summary>
	/// Spawned at the destination by ActivateArmyMoving and recreated on every call; Update moves
	/// the marker toward it.
	/// </summary>
	private Transform target;
	
	/// <summary>
	/// Non-null means the indicator is shown, and UpdateArrowAndPathIndicators creates or removes
	/// arrows and path based on this alone.
	/// </summary>
	private GameObject targetIndicatorInstance;
	
	private GameObject startDirectionArrow;
	private GameObject endDirectionArrow;
	private GameObject pathToTarget;
	
	private string warBannerBaseName = "WarBanner";
	private string warBannerName = "Banner";
	private string bannerIdleName = "BannerBasePassive";
	private string bannerActiveName = "BannerBaseActive";
	
	private float originalActivePlateZRotation;
	
	/// <summary>
	/// Last state ChangeStatus acted on; ChangeStatus does nothing while the record's state equals
	/// it, so setting it to UNDEFINED forces a full refresh.
	/// </summary>
	private byte currentStatus;

	/// <summary>
	/// Heading in degrees applied as the active plate's Z rotation, e.g. travel straight up (dx 0,
	/// dy 1) gives Atan2 0, plus 180, so 180.
	/// </summary>
	public float targetAngle;
	
	/// <summary>
	/// Map units per second; Update moves nothing while this is zero or negative.
	/// </summary>
	private float armySpeed;
	
	/// <summary>
	/// Goal offset; currentSpreadVector eases toward it at up to one unit per second in Update.
	/// </summary>
	private Vector2 spreadOutVector;
	private Vector2 currentSpreadVector;
	
	/// <summary>
	/// Unoffset travel position, advanced separately while spreading so the offset sits on top of
	/// the real path.
	/// </summary>
	private Vector3 positionBeforeSpread = Vector3.zero;

	private SpreadDirection currentDirection = SpreadDirection.Idle;
	
	public int spreadId = 0;

	private bool forceArrowsOn = false;
	
	private enum SpreadDirection {
		Idle,
		Spreading,
		Returning
	};
	
	void Awake()
	{
		Log("ArmyBehaviour::Awake - start");
		// Older prefabs hold the banner and both plates under a WarBanner child; its absence marks
		// the newer prefab.
		Transform warBannerTransform = transform.Find(warBannerBaseName);
		gameObject.collider.enabled = true;

		currentStatus = (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_UNDEFINED;

		// Removed again in OnDestroy.
		GameEngine.Instance().forceWorldMapArrowsEvent += HandleforceWorldMapArrowsEvent;

		if(warBannerTransform != null){
			warBanner = warBannerTransform.Find(warBannerName);
			bannerPlateIdle = warBannerTransform.Find(bannerIdleName);
			bannerPlateActive = warBannerTransform.Find(bannerActiveName);	
		}
		else{
			newUnitPrefab = true;
		}
	}

	/// <summary>
	/// Turning on spawns the indicator for a moving army at target, so target must already exist
	/// from ActivateArmyMoving; turning off clears the reference so the arrows and path go in the
	/// same call.
	/// </summary>
	void HandleforceWorldMapArrowsEvent (bool force)
	{
		LogError("ArmyBehaviour::HandleforceWorldMapArrowsEvent - show indicators: " + force);
		forceArrowsOn = force;

		selectedIndicator.SetActive(forceArrowsOn);

		if(forceArrowsOn){
			if(myData.IsArmyMoving() && targetIndicatorInstance == null)
				targetIndicatorInstance = Instantiate(targetIndicator, target.position, transform.rotation) as GameObject;
		}
		else{
			DestroyImmediate(targetIndicatorInstance);
			targetIndicatorInstance = null;
		}

		UpdateArrowAndPathIndicators();
	}
	
	/// <summary>
	/// Starts easing the marker from zero offset toward (x, y); Update only applies it while the
	/// army travels.
	/// </summary>
	public void SetSpreadOutOffset(double x, double y)
	{
		currentSpreadVector = Vector2.zero;
		spreadOutVector = new Vector2((float)x,(float)y);
		currentDirection = SpreadDirection.Spreading;
	}
	
	/// <summary>
	/// Eases the offset back to zero; Update snaps to the unoffset path and returns to Idle once
	/// within 0.05.
	/// </summary>
	public void ResetSpreadOut(){
		spreadId = 0;
		spreadOutVector = Vector2.zero;
		currentDirection = SpreadDirection.Returning;
	}
	
	public void Init(ArmyDetails data)
	{	
		Log("ArmyBehaviour::Init - " + data.armyData.armyId);
		
		// Unsubscribing first keeps one marker from reacting to two records.
		if(myData != null){
			myData.armyUpdateEvent -= ArmyDataUpdated;
		}

		// Runs on the incoming data before myData is replaced.
		UpdateTargetDatas(data);
		myData = data;
		myData.armyUpdateEvent += ArmyDataUpdated;
		
		ChangeStatus();
	}

	/// <summary>
	/// Positions the marker by elapsed fraction. Speed is per hour, hence the 3600 factor: 5 tiles
	/// at speed 10 take 1800 s; with 450 s left the fraction is 1 - 450/1800 = 0.75, placing the
	/// marker 3.75 tiles from the start. The fraction is clamped to 0..1.
	/// </summary>
	private void UpdateTargetDatas(ArmyDetails data)
	{
		float distance = Vector2.Distance(new Vector2(data.armyData.startX, data.armyData.startY), new Vector2(data.armyData.destinationX, data.armyData.destinationY));
		float totalTimeInSeconds = distance / data.armyData.speed;
		totalTimeInSeconds *= 60 * 60;
		int secondsToDestination = GameEngine.Instance().RemainingTime(data.armyData.timeAtDestination);
		float percentageTravelled = 1 - (secondsToDestination / totalTimeInSeconds);
		
		if(percentageTravelled < 0)
			percentageTravelled = 0;		
		if(percentageTravelled > 1)
			percentageTravelled = 1;
		
		Log("ArmyBehaviour::Init - totalTravelTime(s): " + totalTimeInSeconds + ", speed(t/s): " + data.armyData.speed + ", totalDistance(t): " + distance);
		Log("ArmyBehaviour::Init - percentage travelled: " + percentageTravelled);
		
		// Stationary armies and near-zero paths keep their current position.
		if(data.IsArmyMoving() && distance > 0.1f)
		{
			// Resetting to the start first makes MoveTowards measure the fraction from the start,
			// not from the marker's old spot.
			gameObject.transform.position = new Vector3(data.armyData.startX, data.armyData.startY, 0);
			gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, new Vector3(data.armyData.destinationX, data.armyData.destinationY, 0), distance * percentageTravelled);
		}
	}
	
	/// <summary>
	/// The helpers were instantiated without a parent, so they outlive the marker unless destroyed
	/// here.
	/// </summary>
	void OnDestroy()
	{
		myData.armyUpdateEvent -= ArmyDataUpdated;
		
		if(targetIndicatorInstance != null){
			Destroy(targetIndicatorInstance);
		}
		
		if(startDirectionArrow != null){
			Destroy(startDirectionArrow);
		}
		if(endDirectionArrow != null){
			Destroy(endDirectionArrow);
		}
		if(pathToTarget != null){
			Destroy(pathToTarget);
		}
		
		if(target != null){
			Destroy(target.gameObject);
		}

		if(GameEngine.Instance() != null){
			GameEngine.Instance().forceWorldMapArrowsEvent -= HandleforceWorldMapArrowsEvent;
		}
	}
	
	private void ArmyDataUpdated()
	{				
		// Temp Calling this causes it to keep the same state as last update.
		// This is a work around for ToggleHeroHireState, it calls armyUpdateEvent after setting HeroHireComplete and HeroHireComplete resets the army state back to idle.
		currentStatus = (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_UNDEFINED;

		LogError("ArmyBehaviour, hero updated, target x: " + myData.armyData.destinationX + ", y: " + myData.armyData.destinationY + ", start x: " + myData.armyData.startX + ", start y: " + myData.armyData.startY + ", state: " + myData.armyData.state + ", current status: " + currentStatus);
		// Repositions along the possibly new path, then ChangeStatus rebuilds target, speed and
		// visuals.
		UpdateTargetDatas(myData);
		ChangeStatus();
	}

	public void SimulateClick(){
		ObjectClicked();
	}

	/// <summary>
	/// Toggles the selection ring and, for a moving army, spawns or destroys the target indicator,
	/// then syncs arrows and path.
	/// </summary>
	protected override void ObjectClicked()
	{
		Log("ArmyBehaviour::ObjectClicked");

		selectedIndicator.SetActive(!selectedIndicator.activeSelf);
		
		if(myData.IsArmyMoving())
		{
			if(targetIndicatorInstance == null){
				targetIndicatorInstance = Instantiate(targetIndicator, target.position, transform.rotation) as GameObject;
			}
			else{
				DestroyImmediate(targetIndicatorInstance);
			}
		}
		
		UpdateArrowAndPathIndicators();
	}
	
	private void ChangeStatus()
	{
		// Runs only on a real state change; currentStatus is recorded at the end.
		if(myData != null && currentStatus != myData.armyData.state)
		{
			Log("ArmyBehaviour::ChangeStatus - state: " + myData.armyData.state);
			
			// Re-enabled because ArmyIdle turns the collider off for new prefabs.
			gameObject.collider.enabled = true;
			
			SetBannerPlates();
			
			switch(myData.armyData.state)
			{
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_IDLE: //Idle
				Log("ArmyBehaviour::ChangeStatus - Hero idle");	
				ArmyIdle();
				break;
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_MOVE: //Moving
				Log("ArmyBehaviour::ChangeStatus - Hero moving");	
				ArmyMoving(); 
				break;
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_UNIT_SINGLE: //Attacking
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_UNIT_MULTI:
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_BUILD_SINGLE:
				Log("ArmyBehaviour::ChangeStatus - Hero attacking");	
				ArmyAttacking(); 
				break;
			// Preparing states reuse the idle visuals, so the marker holds still without target
			// visuals.
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_UNIT_SINGLE_PREPARE: //Preparing to attack
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_UNIT_MULTI_PREPARE:
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_BUILD_SINGLE_PREPARE:
				Log("ArmyBehaviour::ChangeStatus - Hero Prepare");	
				ArmyIdle(); 
				break;
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_SIEGEING:
				Log("ArmyBehaviour::ChangeStatus - Hero Prepare");	
				LogError("ArmyBehaviour::GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_SIEGEING not yet implemented");
				break; 
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_MISSION01:
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_MISSION02:
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_MISSION03:
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_MISSION04:
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_MISSION_RETURN:
				Log("ArmyBehaviour::ChangeStatus - Hero on an epic quest");
				HeroOnMission();
				break;
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_CARAVAN:
			case (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_CARAVAN_RETURN:
				Log("ArmyBehaviour::ChangeStatus - Caravan");
				ArmyMoving();
				break;
			// Unknown states still count as attacking when the record reports a mission; otherwise
			// the marker is removed.
			default:
				LogError("ArmyBehaviour::ChangeStatus - Unkown Hero Status");
				if(myData.IsArmyOnMission())
				{
					ArmyAttacking();
				}
				else if(gameObject != null)
				{
					Destroy (gameObject);
				}
				break;
			}
			
			UpdateArrowAndPathIndicators();
			
			myArmyName.text = myData.armyName;
			
			currentStatus = myData.armyData.state;
		}
		else
		{
			LogWarning("ArmyBehaviour::ChangeStatus - ArmyData is null or status the same!");
		}
	}
		
	/// <summary>
	/// Older prefabs switch to the attack banner material; the movement setup is shared with moving
	/// and mission states.
	/// </summary>
	private void ArmyAttacking()
	{		
		if(warBanner != null &&  !newUnitPrefab){
			warBanner.renderer.material = bannerMaterialAttack;	
		}
		else{
		}
		
		ActivateArmyMoving();
	}
		
	/// <summary>
	/// Restores idle visuals and removes the target indicator, arrows and path; target itself is
	/// kept, but Update stops moving because the state is not a travelling one.
	/// </summary>
	private void ArmyIdle()
	{
		if(warBanner != null){
			warBanner.renderer.material = bannerMaterialIdle;
		}
		
		//Resetting any plates before the next status is calculated.
		
		if(bannerPlateActive != null && !newUnitPrefab){
			// Note: Doing a Quaternion modification in a layer such as this, maybe hard to find if problems occur in the future.
			bannerPlateActive.Rotate(new Vector3(0, 0, originalActivePlateZRotation));		
			bannerPlateActive.renderer.enabled = false;
		}

		// Idle markers of the newer prefab ignore clicks until ChangeStatus re-enables the
		// collider.
		if(newUnitPrefab){
			gameObject.collider.enabled = false;
		}
		
		if(bannerPlateIdle != null){
			bannerPlateIdle.renderer.enabled = true;
		}
				
		if(targetIndicatorInstance != null){
			Destroy(targetIndicatorInstance);
		}

		if(startDirectionArrow != null){
			Destroy(startDirectionArrow);
		}
		if(endDirectionArrow != null){
			Destroy(endDirectionArrow);
		}
		if(pathToTarget != null){
			Destroy(pathToTarget);
		}
	}
	
	private void ArmyMoving()
	{
		// Assumes Awake found the Banner child for older prefabs.
		if(!newUnitPrefab){
			warBanner.renderer.material = bannerMaterialIdle;
		}
		else{
		}
		
		ActivateArmyMoving();
	}

	private void HeroOnMission()
	{
		if(!newUnitPrefab){
			warBanner.renderer.material = bannerMaterialIdle;
		}
		else{
		}
		
		ActivateArmyMoving();
	}
	
	/// <summary>
	/// Old prefabs swap plate renderers. For new prefabs SetBannerPlates leaves bannerPlateActive
	/// null except for caravans, so a plate is chosen here: enemy for other players' non-caravan
	/// armies, reinforce for reinforcements or others' caravans, friendly otherwise.
	/// </summary>
	private void ActivateArmyMoving()	
	{
		Log("ArmyBehaviour::ActivateArmyMoving - Start");
		if(!newUnitPrefab){
			bannerPlateActive.renderer.enabled = true;
			bannerPlateIdle.renderer.enabled = false;		
		}
		else if(bannerPlateActive == null){
			if(!myData.isPlayerArmy && !myData.IsCaravan())
				bannerPlateActive = enemyPlate.transform;
			else if(myData.isReinforcement || !myData.isPlayerArmy && myData.IsCaravan())
				bannerPlateActive = reinforcePlate.transform;
			else
				bannerPlateActive = friendlyPlate.transform;
		}
		
		if(target != null)
			DestroyImmediate(target.gameObject);
		
		target = Instantiate(targetLocationPrefab, new Vector3(myData.armyData.destinationX, myData.armyData.destinationY, 0), transform.rotation) as Transform;
		
		// A shown indicator is moved to the new target by respawning it.
		if(targetIndicatorInstance != null){
			Destroy(targetIndicatorInstance);
			targetIndicatorInstance = Instantiate(targetIndicator, target.position, transform.rotation) as GameObject;			
		}
		
		if(target != null){
			Vector3 targetDirection = bannerPlateActive.position - target.position;
			Log("ArmyBehaviour::ArmyMoving - unit position is " + bannerPlateActive.position.ToString());
			Log("ArmyBehaviour::ArmyMoving - target position is " + target.position.ToString());
			Log("ArmyBehaviour::ArmyMoving - target direction is " + targetDirection.ToString());
					
			// Atan2(dx, dy) measures from the +Y axis; e.g. dx 1, dy 0 gives 90 degrees, plus 180
			// makes 270.
			targetAngle = Mathf.Atan2(myData.armyData.destinationX - myData.armyData.startX, myData.armyData.destinationY - myData.armyData.startY);
			Log("ArmyBehaviour::ArmyMoving - targetAngle is " + targetAngle);
			targetAngle *= 180 / Mathf.PI;
			targetAngle += 180;
					
			Log("ArmyBehaviour::ArmyMoving - targetAngle is " + targetAngle);

			Log("ArmyBehaviour::ArmyMoving - local euler angles are " + bannerPlateActive.localEulerAngles.ToString());
			Vector3 targetRotationTo = bannerPlateActive.localEulerAngles;
			Log("ArmyBehaviour::ArmyMoving - targetRotationTo is " + targetRotationTo.ToString());
			
			// Undoing the current Z angle first makes the following rotation absolute, so repeated
			// calls do not accumulate.
			bannerPlateActive.Rotate(new Vector3(0,0,-targetRotationTo.z));
					
			bannerPlateActive.Rotate(new Vector3(0,0,targetAngle));

			float distance = Vector3.Distance(target.transform.position, gameObject.transform.position);
			// Speed covers the remaining distance from the current spot in the remaining time,
			// e.g. 3 units with 60 s left gives 0.05 units per second.
			armySpeed = distance / GameEngine.Instance().RemainingTime(myData.armyData.timeAtDestination);
					
			Log("Distance (squares): " + distance + ", time remaining(sec): " + GameEngine.Instance().RemainingTime(myData.armyData.timeAtDestination));
			Log("Army speed, squares per sec: " + armySpeed);
		}
		else{
			LogError("ArmyBehaviour::ArmyMoving - Target is null");
		}
	}
	
	// Update is called once per frame
	void Update ()
	{	
		// Movement runs only for moving and attacking states, or when the record reports a mission
		// or caravan.
		if(currentStatus == (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_MOVE || 
		   currentStatus == (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_UNIT_SINGLE || 
		   currentStatus == (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_BUILD_SINGLE || 
		   currentStatus == (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_UNIT_MULTI || 
		   myData.IsArmyOnMission() || 
		   myData.IsCaravan())
		{
			if(target != null && myData != null)
			{								
				if(armySpeed > 0)
				{
					// MoveTowards never overshoots, so the marker stops exactly on target.
					gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, target.transform.position, armySpeed * Time.deltaTime);
					
					if(currentDirection == SpreadDirection.Idle){
						positionBeforeSpread = gameObject.transform.position;
					}
					
					// While spreading, the marker's position is rebuilt from the separately
					// advanced path point plus the eased offset, replacing the step above.
					if(currentDirection != SpreadDirection.Idle){
						positionBeforeSpread = Vector3.MoveTowards(positionBeforeSpread, target.transform.position, armySpeed * Time.deltaTime);
						float step = Time.deltaTime;
						currentSpreadVector = Vector2.MoveTowards(currentSpreadVector, spreadOutVector, step);
						gameObject.transform.position = new Vector3(positionBeforeSpread.x + currentSpreadVector.x, positionBeforeSpread.y + currentSpreadVector.y, gameObject.transform.position.z);
						// Only Returning ends spreading; a Spreading marker keeps its offset for
						// the rest of the trip.
						if(currentDirection == SpreadDirection.Returning && (Vector2.Distance(currentSpreadVector, spreadOutVector) < 0.05f)){
							currentDirection = SpreadDirection.Idle;
							gameObject.transform.position = positionBeforeSpread;
						}
					}

					// Writes back the drawn position, spread offset included.
					myData.current_location_x = gameObject.transform.position.x;
					myData.current_location_y = gameObject.transform.position.y;
				}
			}
		}
	}
	
	/// <summary>
	/// Arrows and path follow the indicator: without it all three are destroyed, with it each is
	/// created once and laid out along start to destination.
	/// </summary>
	private void UpdateArrowAndPathIndicators()
	{
		if(targetIndicatorInstance == null){
			if(startDirectionArrow != null){
				Destroy(startDirectionArrow);
			}
			if(endDirectionArrow != null){
				Destroy(endDirectionArrow);
			}
			if(pathToTarget != null){
				Destroy(pathToTarget);
			}
		}
		else{
			if(startDirectionArrow == null)
				startDirectionArrow = Instantiate(directionArrowPrefab) as GameObject;
			if(endDirectionArrow == null)
				endDirectionArrow = Instantiate(directionArrowPrefab) as GameObject;
			if(pathToTarget == null)
				pathToTarget = Instantiate(pathPrefab) as GameObject;
			

			float pathAngle = Vector2.Angle(new Vector2(myData.armyData.startX, myData.armyData.startY), new Vector2(myData.armyData.destinationX, myData.armyData.destinationY));

			// Same Atan2 convention as targetAngle, negated for the Z rotation; e.g. dx 1, dy 0
			// gives 90, used as -90.
			float angle = Mathf.Atan2(myData.armyData.destinationX - myData.armyData.startX, myData.armyData.destinationY - myData.armyData.startY);
			angle *= 180 / Mathf.PI;
			
			LogError("Atan Angle " + angle);
			pathAngle = angle;
			pathAngle *= -1;
			
			float arrowScale = 0.03f;
			
			startDirectionArrow.transform.localScale = new Vector3(arrowScale, arrowScale, arrowScale);
			endDirectionArrow.transform.localScale = new Vector3(arrowScale, arrowScale, arrowScale);
			
			// The child's Y scale is taken as the strip's unit length, e.g. a 4-tile path over a
			// child scale of 2 gives actualScale 2, doubling the prefab's Y and Z scale while X
			// stays 0.025.
			float pathToTargetScale = pathToTarget.transform.GetChild(0).localScale.y;
			float pathLength = Vector2.Distance(new Vector2(myData.armyData.destinationX, myData.armyData.destinationY), new Vector2(myData.armyData.startX, myData.armyData.startY));
			
			float actualScale = pathLength / pathToTargetScale;

			pathToTarget.transform.localScale = new Vector3(0.025f, pathPrefab.transform.localScale.y * actualScale, pathPrefab.transform.localScale.z * actualScale);
			

			startDirectionArrow.transform.rotation = directionArrowPrefab.transform.rotation * Quaternion.Euler(0, 0, pathAngle);
			endDirectionArrow.transform.rotation = directionArrowPrefab.transform.rotation * Quaternion.Euler(0, 0, pathAngle);
			pathToTarget.transform.rotation = pathPrefab.transform.rotation * Quaternion.Euler(0, 0, pathAngle);
			
			// The 0.5 offsets centre the visuals on tiles; arrows sit at z -0.1.
			endDirectionArrow.transform.position = new Vector3(myData.armyData.destinationX + 0.5f, myData.armyData.destinationY + 0.5f, -0.1f);
			startDirectionArrow.transform.position = new Vector3(myData.armyData.startX + 0.5f, myData.armyData.startY + 0.5f, -0.1f);
			pathToTarget.transform.position = new Vector3(myData.armyData.destinationX + 0.5f, myData.armyData.destinationY + 0.5f, 0);

			// Arrows are laid out but kept hidden, so only the path strip shows.
			endDirectionArrow.gameObject.SetActive(false);
			startDirectionArrow.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Caravans get the merchant banner and use the friendly plate for the player's own, else the
	/// reinforce plate, as the active plate. Others get bannerPlateActive cleared and plates and
	/// badges set from ownership, reinforcement, mission and state: attack covers single-unit
	/// attack and its prepare state, robbery single-building attack and its prepare state.
	/// </summary>
	private void SetBannerPlates(){
		if(myData.IsCaravan())
		{
			if(myData.isPlayerArmy){
				friendlyPlate.SetActive(true);
				bannerPlateActive = friendlyPlate.transform;
			}
			else{
				reinforcePlate.SetActive(true);
				bannerPlateActive = reinforcePlate.transform;
			}
			
			merchantBanner.SetActive(true);
		}
		else{
			bannerPlateActive = null;
			
			enemyPlate.SetActive(!myData.isPlayerArmy);
			reinforcePlate.SetActive(myData.isReinforcement);
			friendlyPlate.SetActive(myData.isPlayerArmy && !myData.isReinforcement);
			heroMissionBanner.SetActive(myData.IsArmyOnMission());
			
			friendlyReinforce.SetActive(myData.isReinforcement);

			bool isAttackState = myData.armyData.state == (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_UNIT_SINGLE || myData.armyData.state == (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_UNIT_SINGLE_PREPARE;
			bool isRobberyState = myData.armyData.state == (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_BUILD_SINGLE || myData.armyData.state == (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_ATTACK_BUILD_SINGLE_PREPARE;
			bool isMovingState = myData.armyData.state == (byte)GameEngineLib.EnumArmyStateIds.g_ARMY_STATE_MOVE;

			enemyRob.SetActive(isRobberyState && !myData.isPlayerArmy);
			friendlyRob.SetActive(isRobberyState && myData.isPlayerArmy);

			enemyAttack.SetActive(isAttackState && !myData.isPlayerArmy);
			friendlyAttack.SetActive(isAttackState && myData.isPlayerArmy);

			// The return badge shows only for the player's own non-reinforcement armies in the
			// plain move state.
			friendlyReturn.SetActive(isMovingState && myData.isPlayerArmy && !myData.isReinforcement);
		}
	}
}
