/*
 * Walks a villager along a network of waypoint paths with iTween, picking each next path at random
 * when one ends. Each path is a child of movepaths whose own children are its waypoints, and its
 * VillagerMovepathConnector lists the paths joined at each end and whether that end leads into a
 * house. InitializeAndMove starts the first leg, MoveAlongPath builds and launches each leg, and
 * iTween then calls OnComplete, which chooses the next leg and calls MoveAlongPath again.
 * isReversing and currentConnector carry the finished leg's direction and path between these
 * calls.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class VillagerMoveGeneral : GameBaseObject {

    public GameObject movepaths;
    public GameObject villager;
    public float animationSpeed = 5.0f;
    public float lookTime = 0.2f;
    public float lookAheadDistance = 0.01f;
    public GameObject villagerRenderer;
    public GameObject villagerCrate;
    /// <summary>
    /// Bounds, in seconds, of the random time a villager stays hidden after entering a house.
    /// </summary>
    public float dissappearMax = 60f;
    public float dissappearMin = 10f;
    public iTween.EaseType easintType = iTween.EaseType.linear;

    private float dissappearCountdown;
    /// <summary>
    /// Set when the villager hides at a house end, so the next arrival at a dead end shows it and
    /// turns back instead of hiding again.
    /// </summary>
    private bool skipDissappearance = false;
    private VillagerMovepathConnector currentConnector;

    private bool isReversing = false;
    private System.DateTime timeNow;
    private bool isEvading = false;
    private Transform[] currentTransformPath;
    private Transform[] remainingTransformPath;
    public CreatureCameraLauncher cameraLauncher;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    if (skipDissappearance)
	    {
            dissappearCountdown -= Time.deltaTime;
            if (dissappearCountdown < 0)
            {
            }
	    }
	}

    /// <summary>
    /// pathPoint is a child index under movepaths; the villager is placed on that path's first
    /// waypoint and walks it forward.
    /// </summary>
    public void InitializeAndMove(int pathPoint)
    {
        GameObject path = movepaths.transform.GetChild(pathPoint).gameObject;


        MoveAlongPath(path, false, true);

    }

    void OnComplete()
    {
        // A forward leg ending where endConnectedTo is empty is a dead end: either hide in a house
        // or turn around on the same path.
        if (!isReversing && currentConnector.endConnectedTo.Length == 0) //at the end of the path
        {
            // Hides body and crate and starts the countdown; no new leg is started in this branch.
            if (!skipDissappearance && currentConnector.endConnectedToHouse)
            {
                dissappearCountdown = Random.Range(dissappearMin, dissappearMax);
                skipDissappearance = true;
                villagerRenderer.GetComponent<SkinnedMeshRenderer>().enabled = false;
                villagerCrate.GetComponent<MeshRenderer>().enabled = false;
                cameraLauncher.MeshStatusChanged(villagerRenderer.GetComponent<SkinnedMeshRenderer>().enabled);
            }
            else
            {
                // Shows the villager again and walks the same path back, reversed, from the
                // villager's current spot.
                villagerRenderer.GetComponent<SkinnedMeshRenderer>().enabled = true;
                villagerCrate.GetComponent<MeshRenderer>().enabled = true;
                cameraLauncher.MeshStatusChanged(villagerRenderer.GetComponent<SkinnedMeshRenderer>().enabled);
                skipDissappearance = false;
                MoveAlongPath(currentConnector.gameObject, true);
            }
        }
        else if (isReversing && currentConnector.startConnectedTo.Length == 0)//at the start of the path
        {
            // Mirror of the forward case for a reversed leg that ends at a path start with no
            // connections; here the turn-around walks forward.
            if (!skipDissappearance && currentConnector.startConnectedToHouse)
            {
                dissappearCountdown = Random.Range(dissappearMin, dissappearMax);
                skipDissappearance = true;
                villagerRenderer.GetComponent<SkinnedMeshRenderer>().enabled = false;
                villagerCrate.GetComponent<MeshRenderer>().enabled = false;
                cameraLauncher.MeshStatusChanged(villagerRenderer.GetComponent<SkinnedMeshRenderer>().enabled);
            }
            else
            {
                villagerRenderer.GetComponent<SkinnedMeshRenderer>().enabled = true;
                villagerCrate.GetComponent<MeshRenderer>().enabled = true;
                cameraLauncher.MeshStatusChanged(villagerRenderer.GetComponent<SkinnedMeshRenderer>().enabled);
                skipDissappearance = false;
                MoveAlongPath(currentConnector.gameObject, false);
            }
        }
        else
        {
            if (!isReversing)
            {
                // Random.Range with ints excludes the upper bound, so any connected path from
                // index 0 to Length-1 can be chosen.
                GameObject nextPath = currentConnector.endConnectedTo[Random.Range(0, currentConnector.endConnectedTo.Length)];

                MoveAlongPath(nextPath, CheckIfNeedToReverse(nextPath, isReversing));
            }
            else
            {
                GameObject nextPath = currentConnector.startConnectedTo[Random.Range(0, currentConnector.startConnectedTo.Length)];

                MoveAlongPath(nextPath, CheckIfNeedToReverse(nextPath, isReversing));
            }
        }
        
    }

    /// <summary>
    /// Returns true when the villager is nearer the path's last waypoint than its first, so the leg
    /// is walked from the nearer end; e.g. first point 4 units away and last 1 unit away gives
    /// true.
    /// </summary>
    bool CheckIfNeedToReverse(GameObject currentPath, bool reverse)
    {
        Transform firstTransform = currentPath.transform.GetChild(0);
        Transform lastTransform = currentPath.transform.GetChild(currentPath.transform.childCount - 1);

        //atempt to get the shortest distance instead of always entering at the start of the path
        float firstDist = Vector3.Distance(firstTransform.position, villager.transform.position);
        float lastDist = Vector3.Distance(lastTransform.position, villager.transform.position);
        if (firstDist > lastDist)
        {
            return true;
        }
        return false;
    }

    void MoveAlongPath(GameObject currentPath, bool reverse, bool resetPositionToStart = false)
    {

        isReversing = reverse;

        timeNow = System.DateTime.Now;
        int arraySize = currentPath.transform.childCount;
        int startIndex = 0;

        // When not teleporting, slot 0 is kept for the villager's own transform: a path with 3
        // waypoints gives [villager, w0, w1, w2] forward or [villager, w2, w1, w0] reversed.
        if (!resetPositionToStart)
        {
            arraySize += 1;
            startIndex+=1;
        }

        Transform[] tPath = new Transform[arraySize];

        if (!reverse)
        {
            for (int i = startIndex; i < (currentPath.transform.childCount) + startIndex; i++)
            {
                tPath[i] = currentPath.transform.GetChild(i - startIndex);
            }
        }
        else
        {
            int idx = startIndex;
            for (int i = currentPath.transform.childCount - 1; i >= 0; i--)
            {
                tPath[idx] = currentPath.transform.GetChild(i);
                idx += 1;
            }
        }
        // With a reset the array has no extra slot, so tPath[0] is the first waypoint and the
        // villager is moved onto it.
        if (resetPositionToStart)
        {
            villager.transform.position = tPath[0].position;
        }
        else
        {
            tPath[0] = villager.transform;
        }

        // The points spliced in for the previous leg belong to no path, so they are freed here.
        if (currentTransformPath != null)
        {
            foreach (Transform point in currentTransformPath)
            {
                if (point != null && point.parent == null && point != villager.transform)
                {
                    Destroy(point.gameObject);
                }
            }
        }

        // The returned array, not tPath, is what iTween follows and what the next call scans for
        // points to free.
        Transform[] evenPath = CommonUtils.EvenOutCheckpointsToShortest(villager.transform, tPath);
        currentTransformPath = evenPath;
        // Recorded after the tween is built, so when OnComplete runs it reads the connector of the
        // leg that has just finished.
        currentConnector = currentPath.GetComponent<VillagerMovepathConnector>();

        // iTween calls OnComplete on this object when the leg ends, which chains the next leg.
        iTween.MoveTo(villager, iTween.Hash(
            "path", evenPath, 
            "movetopath", true, 
            "speed", animationSpeed,
            "orienttopath", true, 
            "looptype", iTween.LoopType.none, 
            "easetype", easintType, 
            "lookahead", lookAheadDistance, 
            "looktime", lookTime, 
            "axis", "y", 
            "oncomplete", "OnComplete",
            "oncompletetarget", gameObject,
            "onupdate", "OnUpdate",
            "onupdatetarget", gameObject
            ));
    }

    void OnUpdate()
    {
    }

    public void StartEvading()
    {
    }

    void OnCompleteEvade()
    {
        isEvading = false;

    }

    public void StopEvading()
    {
    }
}
