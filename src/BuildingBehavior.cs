/*
 * Controls one building slot in the town scene: which model, empty site or construction scaffold
 * is shown, its floating info box, click-to-zoom and scouting markers. Server state enters through
 * InitBuildingArea, ConstructBuilding, FinishBuilding and ResetBuildingBlock. These set the type,
 * level, status and ready-time fields and then call UpdateBuilding, which rebuilds the scene
 * objects. The BuildingDetails component on the current object (myDetails) is shared state:
 * UpdateBuilding pushes slot values into it, and the type and level getters prefer its values. A
 * click leads to InitiateZoomIn, whose ready callback opens the dialog, and closing a dialog zooms
 * back out.
 */
using UnityEngine;
using GameEngineLib;

public class BuildingBehavior : TownClickObject {
    /// <summary>
    /// Slot index. Block 1 is always forced to type 9 and uses wall prefabs placed at the world
    /// origin, block 2 is always forced to type 15, and blocks 0 and 2 react to clicks even without
    /// a builders house.
    /// </summary>
    public int blockIdNumber;

    GameObject infoBox;
    BuildingInfoBox currentBuildingInfo;

    public bool constructing;

    protected LandscapeController controller;

    /// <summary>
    /// Raw server ready time handed to GameEngine.RemainingTime; 0 when nothing is pending.
    /// </summary>
    public uint timeAtReady;
    public System.DateTime dateTimeAtReady;

    Transform currentBuilding;
    Transform emptyBuilding;
    Transform constructingTransform;
    private Transform villageParent;

    BuildingDetails myDetails;
    /// <summary>
    /// -1 means no server data has been applied yet, so the first InitBuildingArea always sees a
    /// difference and rebuilds.
    /// </summary>
    int buildingType = -1;
    int buildingLevel = -1;
    /// <summary>
    /// Status 1 shifts the shown level up by one and status 2 shifts it down by one; 2 also counts
    /// as downgrading.
    /// </summary>
    byte buildingStatus;

    public bool hasBuilding;

    public bool disableZoomIn = false;
    private ZoomInBehaviour zoomIn;

    public GameObject scoutTargetPrefab;
    public ScoutTargetRotate scoutTarget;

    private bool thisClicked = false;

    /// <summary>
    /// Set when a scouting change arrives before the slot has a built level; InitBuildingArea then
    /// replays the event with active true.
    /// </summary>
    private bool activeTargetOnInit;
    /// <summary>
    /// Set when a zoom-in was asked for while the camera was not fully zoomed out; the camera state
    /// handler retries on ZOOMED_OUT.
    /// </summary>
    private bool zoomInRequested = false;

    public BuildingBehavior() {
    }
    public void SetBuildingType(int type) {
        buildingType = type;
    }
    /// <summary>
    /// Prefers the value on the attached details object and falls back to the slot's own field
    /// before one exists; BuildingLevel works the same way.
    /// </summary>
    public int BuildingType() {
        if (myDetails!=null) {
            return myDetails.buildingType;
        } else {
            return buildingType;
        }
    }
    public int BuildingLevel() {
        if (myDetails!=null) {
            return myDetails.buildingLevel;
        } else {
            return buildingLevel;
        }
    }

    public byte BuildingStatus() {
        return buildingStatus;
    }
    public void SetBuildingStatus(byte status) {
        buildingStatus = status;
    }
    public bool IsDowngrading() {
        return buildingStatus == 2;
    }
    public Transform EmptyBuildingTransform() {
        return emptyBuilding;
    }
    /// <summary>
    /// The scene must contain objects tagged Landscape, Village and ZoomInCamera, because their
    /// components are fetched without a null check on the found object.
    /// </summary>
    void Awake() {
        gameObject.tag = "BuildingArea";
        controller = GameObject.FindGameObjectWithTag("Landscape").GetComponent<LandscapeController>();
        villageParent = GameObject.FindGameObjectWithTag("Village").transform;
        Init();

        if (GameEngine.Instance()!=null) {
            // Both subscriptions are removed in OnDestroy, so any handler added here needs a
            // matching removal there.
            GameEngine.Instance().scoutingActiveChangedEvent+= new GameEngine.ScoutingActiveChanged(HandlescoutingActiveChangedEvent);
            GameEngine.Instance().warcasterControlModeChangedEvent+= new GameEngine.WarcasterControlModeChanged(WarcasterControlModeChanged);
        }

        zoomIn = GameObject.FindGameObjectWithTag("ZoomInCamera").GetComponent<ZoomInBehaviour>();
        if (zoomIn!=null) {
            zoomIn.cameraStateChangedEvent+= new ZoomInBehaviour.CameraStateChanged(HandleZoomIncameraStateChangedEvent);
        }
    }

    /// <summary>
    /// Clears the ready time and status, then redraws the slot; the constructing flag is left as it
    /// was.
    /// </summary>
    public void CancelFailedConstructionCommand() {
        timeAtReady =0;
        buildingStatus = 0;
        UpdateBuilding();
    }

    /// <summary>
    /// Hides the empty-site placeholder while the warcaster is controlled and shows it again
    /// afterwards; built models are untouched.
    /// </summary>
    private void WarcasterControlModeChanged() {
        if (GameEngine.warcasterUnderControl) {
            if (emptyBuilding!=null) {
                emptyBuilding.gameObject.SetActive(false);
            }
        } else {
            if (emptyBuilding!=null) {
                emptyBuilding.gameObject.SetActive(true);
            }
        }

    }
    /// <summary>
    /// Does nothing while the warcaster is controlled. Otherwise the placeholder hides while the
    /// camera zooms in on another slot (thisClicked false) and reappears when zooming out.
    /// </summary>
    private void HandleZoomIncameraStateChangedEvent(ZoomInBehaviour.CameraState state)
	{
        if (GameEngine.warcasterUnderControl==false) {
 		    if ((state==ZoomInBehaviour.CameraState.ZOOM_IN || state==ZoomInBehaviour.CameraState.ZOOMED)
                && emptyBuilding!=null && thisClicked==false) {
                emptyBuilding.gameObject.SetActive(false);
            } else if (emptyBuilding!=null &&
                (state==ZoomInBehaviour.CameraState.ZOOMED_OUT || state==ZoomInBehaviour.CameraState.ZOOM_OUT)) {
                emptyBuilding.gameObject.SetActive(true);
            } else if (zoomInRequested && state==ZoomInBehaviour.CameraState.ZOOMED_OUT) {
                // Reached only when emptyBuilding is null, since the branch above handles
                // ZOOMED_OUT whenever a placeholder exists.
                InitiateZoomIn();
            }
        }
	}
    /// <summary>
    /// Creates the scout marker once, on the first event after the slot has a built level, and
    /// places it above the building with per-type offsets. Only types 2, 3, 9 and the barracks
    /// types show the marker, following active; other types keep it hidden. Mesh colliders on the
    /// details object and on any scaffold are disabled while scouting is active. If there is no
    /// marker or no built level yet, the event is only remembered in activeTargetOnInit.
    /// </summary>
    private void HandlescoutingActiveChangedEvent(bool active)
	{
        bool createNew=false;
        if (scoutTarget==null  && buildingLevel>0) {
            scoutTarget = NGUITools.AddChild(gameObject, scoutTargetPrefab).GetComponent<ScoutTargetRotate>();        
            Vector3 scoutPosition=Vector3.zero;

            if (buildingType==2) {
                // Offsets are in world units from the slot; for example, type 2 at (10, 0, 5) puts
                // the marker at (9, 12, 7).
                scoutPosition = new Vector3(transform.position.x-1f, transform.position.y+12f, transform.position.z+2f);
                createNew = true;
            } else if (buildingType==3) {
                scoutPosition = new Vector3(transform.position.x+1f, transform.position.y+8f, transform.position.z+0.5f);
                createNew = true;
            } else if (buildingType==9) {
                scoutPosition = new Vector3(transform.position.x-5f, transform.position.y+13f, transform.position.z+3f);
                createNew = true;
            } else if (IsClassBarracks()) {
                scoutPosition = new Vector3(transform.position.x, transform.position.y+8f, transform.position.z);
                createNew = true;
            } else {
                scoutPosition = new Vector3(transform.position.x, transform.position.y+8f, transform.position.z);
            }
            scoutTarget.transform.position = scoutPosition;
        }
        createNew = buildingType==2 || buildingType==3 || buildingType==9 || IsClassBarracks();
        if (scoutTarget!=null && buildingLevel>0) {
            // createNew is true only for the types given their own offset, so other types hide
            // it.
            if (createNew) {
                scoutTarget.blockId = blockIdNumber;
                scoutTarget.gameObject.SetActive(active);
            } else {
                scoutTarget.gameObject.SetActive(false);
            }

            // add/remove mesh colliders
            if (active==false) {
                scoutTarget.gameObject.SetActive(active);
            }
            // Disabling colliders on both the building and the scaffold keeps the two in the same
            // clickable state.
            MeshCollider[] colliders = myDetails.GetComponentsInChildren<MeshCollider>();
            foreach(MeshCollider c in colliders) {
                c.enabled = !active;
            }
            if (constructingTransform!=null) {
                colliders = constructingTransform.GetComponentsInChildren<MeshCollider>();
                foreach(MeshCollider c in colliders) {
                    c.enabled = !active;
                }
            }

        } else {
            activeTargetOnInit = true;
        }
	}
    /// <summary>
    /// True for types 17 through 23 inclusive.
    /// </summary>
    private bool IsClassBarracks() {
        if (buildingType == 21 ||
            buildingType == 22 ||
            buildingType == 23 ||
            buildingType == 17 ||
            buildingType == 18 ||
            buildingType == 19 ||
            buildingType == 20 ) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Removal with newly created delegates still works, because C# delegate equality compares
    /// target and method.
    /// </summary>
    void OnDestroy() {
        if (GameEngine.Instance()!=null) {
            GameEngine.Instance().scoutingActiveChangedEvent-= new GameEngine.ScoutingActiveChanged(HandlescoutingActiveChangedEvent);
            GameEngine.Instance().warcasterControlModeChangedEvent-= new GameEngine.WarcasterControlModeChanged(WarcasterControlModeChanged);
        }
        if (zoomIn!=null) {
            zoomIn.cameraStateChangedEvent-= new ZoomInBehaviour.CameraStateChanged(HandleZoomIncameraStateChangedEvent);
        }
    }
    public BuildingDetails Details() {
        return myDetails;
    }

    /// <summary>
    /// Applies a stored server record to this slot, with blocks 1 and 2 overriding the record's
    /// type before comparing. The slot is rebuilt only when type, level or status differ, or time
    /// remains. A positive remaining time starts construction; otherwise the building is finished.
    /// Example: a record equal to the current state with timeRemaining 0 changes nothing.
    /// </summary>
    public void InitBuildingArea(LandscapeBuildings.StoredBuilding sb) {

        if (blockIdNumber == 1) {
            sb.buildingType = 9;
        }
        if (blockIdNumber == 2) {
            sb.buildingType = 15;
        }
        LogWarning("BuildingBehavior::InitBuildingArea - current type: "+buildingType+", level: "+buildingLevel+", status: "+buildingStatus);
        LogWarning("BuildingBehavior::InitBuildingArea - new type: "+sb.buildingType+", level: "+sb.buildingLevel+", time: "+sb.timeRemaining+", status: "+sb.buildingStatus);

        if (buildingType!=sb.buildingType || buildingLevel!=sb.buildingLevel ||
            sb.timeRemaining>0 || sb.buildingStatus!=buildingStatus) {
            buildingType = sb.buildingType;
            buildingLevel = sb.buildingLevel;
            buildingStatus = sb.buildingStatus;
            if (sb.timeRemaining>0) {
                ConstructBuilding(sb.timeRemaining);
            } else {
                FinishBuilding();
            }
        }
        // Replays a scouting activation that arrived before the building existed.
        if (activeTargetOnInit) {
            activeTargetOnInit = false;
            HandlescoutingActiveChangedEvent(true);
        }
    }
    /// <summary>
    /// Clicks react only when the town has a builders house, or on blocks 0 and 2.
    /// </summary>
    protected override void ObjectClickedStart() {
        if (townServer.HasBuildersHouse() || blockIdNumber==0 ||
            blockIdNumber==2) {
            thisClicked = true;
            ZoomIn();
        }

    }
    /// <summary>
    /// Block 2 without a builders house falls to the last branch and always zooms, whatever
    /// disableZoomIn is. In every other case, disableZoomIn opens the dialog directly without
    /// moving the camera.
    /// </summary>
    public void ZoomIn() {
        Log("Zooming in");
        if (blockIdNumber!=2 || townServer.HasBuildersHouse()) {
            if (disableZoomIn==false) {
                InitiateZoomIn();
            } else {
                if (myDetails!=null) {
                    myDetails.LaunchDialog();
                }
            }
        } else if (blockIdNumber==2 || blockIdNumber==0) {
            InitiateZoomIn();
        }
    }
    /// <summary>
    /// Acts only when the camera is zoomed in on this block. It then removes the two dialog-closed
    /// handlers added by InitiateZoomIn and clears thisClicked.
    /// </summary>
    void ZoomOut()
	{
        if (zoomIn!=null && zoomIn.IsZoomedIn((ushort)blockIdNumber)==true) {
            zoomIn.ZoomOut();
            zoomIn.enabled = false;
            townServer.GetComponent<TownUIManager>().dialogClosedEvent-= new TownUIManager.DialogClosed(ZoomOut);
            GameEngine.Instance().uiManager.dialogClosedEvent-= new UIManager.DialogClosed(ZoomOut);
            townServer.GetComponent<TownUIManager>().RemoveGuiObject();
            thisClicked = false;
        }
	}
    /// <summary>
    /// Starts only from a fully zoomed-out camera; otherwise it sets zoomInRequested so the camera
    /// state handler retries later. Handlers added here are removed in ZoomInReady and ZoomOut.
    /// Without a details object, the camera offsets and hero position stay at zero vectors.
    /// </summary>
    void InitiateZoomIn()
	{
        if (zoomIn==null) {
            zoomIn = GameObject.FindGameObjectWithTag("ZoomInCamera").GetComponent<ZoomInBehaviour>();
        }
        if (zoomIn!=null && zoomIn.currentState == ZoomInBehaviour.CameraState.ZOOMED_OUT) {
            zoomIn.enabled = true;
            zoomIn.zoomedIn+= new ZoomInBehaviour.ZoomInReady(ZoomInReady);
            townServer.GetComponent<TownUIManager>().dialogClosedEvent+= new TownUIManager.DialogClosed(ZoomOut);
            GameEngine.Instance().uiManager.dialogClosedEvent+= new UIManager.DialogClosed(ZoomOut);
            
            Vector3 cameraPostion=Vector3.zero;
            Vector3 cameraRotation=Vector3.zero;
            Vector3 heroPosition = Vector3.zero;

            if (myDetails!=null) {
                cameraPostion = myDetails.zoomInPosition;
                cameraRotation = myDetails.zoomInRotation;
                if (myDetails.heroPosition!=null) {
                    heroPosition = myDetails.heroPosition.transform.position;
                }
            }
            zoomInRequested = false;
            zoomIn.ZoomIn(transform.position, transform.rotation, cameraPostion, cameraRotation, (ushort)blockIdNumber, heroPosition, false);
        } else {
            zoomInRequested = true;
        }
        Log("ZoomIn item in "+blockIdNumber+" is "+zoomIn);
	}
    /// <summary>
    /// Detaches itself first, so each zoom-in opens the dialog once.
    /// </summary>
    void ZoomInReady() {
        zoomIn.zoomedIn-=new ZoomInBehaviour.ZoomInReady(ZoomInReady);
        if (myDetails!=null) {
            // launch OSD
            if (!myDetails.LaunchDialog()) {
                // Old OSD layer
                LogWarning("BuildingBehaviour::ZoomInReady - Using old OSD Layer!");
            }
        }
    }
    protected override void ObjectClicked() {
        Log("Mouse clicked item number "+blockIdNumber);
    }
    protected override void ObjectClickedEnd() {

    }
    /// <summary>
    /// Hands InitConstructing the level being moved toward. Example: level 3 with status 2 passes
    /// 2, and with status 1 passes 4.
    /// </summary>
    public void InitBuilding() {
        UpdateBuilding();
        int level = BuildingLevel();
        if (buildingStatus==2) {
            level--;
        } else if (buildingStatus==1) {
            level++;
        }
        controller.InitConstructing(blockIdNumber, buildingType, level);
    }
    /// <summary>
    /// If the ready time has already passed (RemainingTime not positive), it finishes at once
    /// instead of showing construction.
    /// </summary>
    public void ConstructBuilding(uint timeRemaining) {
        LogError("CuildingBehaviour::ConstructBuilding - time remaining: "+timeRemaining);
        timeAtReady = timeRemaining;
        GameEngine ge = GameEngine.Instance();
        int secs = ge.RemainingTime(timeRemaining);
        if (secs>0) {
            // Example: 90 remaining seconds at game time 12:00:00 gives a dateTimeAtReady of
            // 12:01:30.
            System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(ge.RemainingTime(timeAtReady));
            dateTimeAtReady = ge.GameTime().GetCurrentGameTime()+timeSpan;
            constructing = true;
            UpdateBuilding();
        } else {
            FinishBuilding();
        }
        Log("Constructing, time remaining: "+secs+", original: "+timeAtReady);
    }

    public void SetBuildingLevel(int level) {
        buildingLevel = level;
    }
    /// <summary>
    /// When the details report status 2 at level 1, the downgrade removes the building. The model
    /// and info box are destroyed, the level drops to 0 and the server slot is reset, while block 1
    /// keeps its type. Status, the construction flag and the ready time are then cleared before
    /// UpdateBuilding redraws.
    /// </summary>
    public void FinishBuilding() {
        if (myDetails!=null) {
            Log("Finish building, status: "+myDetails.buildingStatus+" level: "+myDetails.buildingLevel);
            if (myDetails.buildingStatus==2
            && myDetails.buildingLevel==1) {
                if (blockIdNumber!=1) {
                    buildingType = 0;
                }
                Destroy(currentBuilding.gameObject);
                Destroy(currentBuildingInfo.gameObject);
                currentBuildingInfo = null;
                currentBuilding = null;
                buildingLevel = 0;
                townServer.ResetBuildingSlotAt((ushort)blockIdNumber);
            }
            myDetails.buildingStatus=0;
        }
        buildingStatus = 0;
        constructing = false;
        timeAtReady = 0;
        UpdateBuilding();
    }
    /// <summary>
    /// Of the empty placeholders, only block 1's is removed here; other slots keep theirs.
    /// </summary>
    public void ResetBuildingBlock() {
        if (currentBuilding!=null) {
            Destroy(currentBuilding.gameObject);
        }
        if (emptyBuilding!=null && blockIdNumber==1) {
            Destroy(emptyBuilding.gameObject);
            emptyBuilding = null;
        }
        if (currentBuildingInfo!=null) {
            Destroy(currentBuildingInfo.gameObject);
        }
        currentBuildingInfo = null;
        currentBuilding = null;
        buildingLevel = 0;
        townServer.ResetBuildingSlotAt((ushort)blockIdNumber);
        // Blocks 1 and 2 go back to -1 so the next InitBuildingArea always rebuilds the walls and
        // the builders house site.
        if (blockIdNumber==1 || blockIdNumber==2) {
            buildingLevel = -1;
        }
    }

    /// <summary>
    /// Brings the scene objects in line with the fields. Without a built model, the first matching
    /// case creates: the empty site for type 0 (own town only), the building prefab when level is
    /// above 0, empty walls for block 1 at level 0, or the empty site for block 2 at level 0 (own
    /// town only). It then adds or removes the scaffold according to constructing, pushes slot
    /// state into myDetails and refreshes the info box.
    /// </summary>
    protected virtual void UpdateBuilding() {
        // This whole block runs only while currentBuilding is null, so changing type on a built
        // slot needs the old model destroyed first, as FinishBuilding and ResetBuildingBlock do.
        if (currentBuilding==null) {
            // init the blank buildings
            if (buildingType==0) {
                // Placeholders for empty sites appear only in the player's own town.
                if (emptyBuilding==null	&& GameEngine.Instance().IsMyTown()) {
                    emptyBuilding = Instantiate(controller.GetEmptyBuilding(), transform.position, transform.rotation) as Transform;
                    myDetails = emptyBuilding.GetComponent<BuildingDetails>();
                    emptyBuilding.transform.parent = villageParent;
                }
            } else if (buildingLevel>0) {
                if (emptyBuilding!=null) {
                    Destroy(emptyBuilding.gameObject);
                    emptyBuilding = null;
                }

                Log("BuildingBehaviour::UpdateBuilding - Instantiating building to "+transform.position);
                currentBuilding = Instantiate(controller.GetBuildingPrefab(buildingType), transform.position, transform.rotation) as Transform;
                currentBuilding.transform.parent = villageParent;
                // Block 1's model is placed at the world origin instead of at the slot position.
                if (blockIdNumber==1) {
                    currentBuilding.transform.position = Vector3.zero;
                    currentBuilding.transform.rotation = new Quaternion(0,0,0,0);
                }
                myDetails = currentBuilding.GetComponent<BuildingDetails>();
            } else if (blockIdNumber==1 && buildingLevel==0
                 && emptyBuilding==null) {
                LogError("************** BuildingBehavior - Empty walls!!! *************");
                emptyBuilding = Instantiate(controller.GetEmptyWall()) as Transform;
                emptyBuilding.transform.parent = villageParent;
                emptyBuilding.transform.position = Vector3.zero;
                emptyBuilding.transform.rotation = new Quaternion(0,0,0,0);
            } else if (blockIdNumber==2 && buildingLevel==0
                 && emptyBuilding==null && GameEngine.Instance().IsMyTown()) {
                emptyBuilding = Instantiate(controller.GetEmptyBuilding(), transform.position, transform.rotation) as Transform;
                emptyBuilding.transform.parent = villageParent;
            } 
        }
        // An upgrade scaffold is used when a level already exists. Otherwise a new-construction
        // scaffold replaces the empty site and becomes myDetails.
        if (constructing==true) {
            if (constructingTransform==null) {
                if (buildingLevel>0) {
                    if (blockIdNumber==1) {
                        // The wall upgrade scaffold depends on the current level.
                        constructingTransform = Instantiate(controller.GetUpgradeWallConstructPrefab(buildingLevel)) as Transform;
                    } else {
                        constructingTransform = Instantiate(controller.GetUpgradeConstructPrefab(), transform.position, transform.rotation) as Transform;
                    }
                    constructingTransform.parent = villageParent;
                    if (blockIdNumber==1) {
                        constructingTransform.transform.position = Vector3.zero;
                        constructingTransform.transform.rotation = new Quaternion(0,0,0,0);
                    }
                } else {
                    if (emptyBuilding!=null) {
                        Destroy(emptyBuilding.gameObject);
                        emptyBuilding = null;
                    }
                    if (blockIdNumber==1) {
                        constructingTransform = Instantiate(controller.GetConstructWallConstructPrefab()) as Transform;
                    } else {
                        constructingTransform = Instantiate(controller.GetConstructPrefab(), transform.position, transform.rotation) as Transform;
                    }
                    constructingTransform.parent = villageParent;
                    if (blockIdNumber==1) {
                        constructingTransform.transform.position = Vector3.zero;
                        constructingTransform.transform.rotation = new Quaternion(0,0,0,0);
                    }
                    // The scaffold's details get slot values and are initialised here, because at
                    // level 0 no built model supplies another details object.
                    myDetails = constructingTransform.GetComponent<BuildingDetails>();
					myDetails.blockId = blockIdNumber;
					myDetails.buildingLevel = buildingLevel;
					myDetails.buildingType = buildingType;
                    myDetails.Init();
                }
            }
        } else {
            if (constructingTransform!=null) {
                Destroy(constructingTransform.gameObject);
                constructingTransform = null;
            }
        }
        // Pushes slot values into whichever details object is current; the level is set and
        // BuildingLevelChanged is notified before the status is written.
        if (myDetails!=null) {
            myDetails.blockId = blockIdNumber;
            myDetails.buildingLevel = buildingLevel;
            myDetails.timeAtReadyTicks = timeAtReady;
            myDetails.BuildingLevelChanged(myDetails.buildingLevel);
			myDetails.buildingStatus = buildingStatus;
            myDetails.myBuildingSlot = this;

        }
        // A slot under construction counts as having a building even at level 0.
        hasBuilding =  (buildingLevel>0) ? true : false;
        if (constructing==true) {
            hasBuilding = true;
        }

        if (hasBuilding && myDetails!=null) {

            if (infoBox==null) {
                infoBox = controller.GetInfoBoxPrefab();
             }
            if (currentBuildingInfo==null) {
                 currentBuildingInfo = ((GameObject)(Instantiate(infoBox))).GetComponent<BuildingInfoBox>();
                currentBuildingInfo.transform.position = transform.position;
                currentBuildingInfo.transform.parent = townServer._3dGuiPanel.transform;
                // The info box sits one unit above the slot and four units toward -z.
                currentBuildingInfo.transform.position = new Vector3(currentBuildingInfo.transform.position.x, currentBuildingInfo.transform.position.y+1, currentBuildingInfo.transform.position.z-4);
			}
            string name = myDetails.buildingName;
            int actualLevel = myDetails.buildingLevel;
            // The shown level reflects the target level, while costs are always looked up for one
            // level above the details' level.
            if (buildingStatus==2) {
                actualLevel--;
            } else if (buildingStatus==1) {
                actualLevel++;
            }
            ConstructionCosts.BuildingCost cost = townServer.GetBuildingCosts((ushort)(myDetails.buildingType), (ushort)(myDetails.buildingLevel+1));
            currentBuildingInfo.SetText(name, actualLevel, buildingType, buildingStatus, cost);
        }
    }
    /// <summary>
    /// Reads the details' status, which can differ from buildingStatus; returns 0 when there is no
    /// details object.
    /// </summary>
    public byte Status() {
        if (myDetails!=null) {
            return myDetails.buildingStatus;
        }
        return 0;
    }

}
