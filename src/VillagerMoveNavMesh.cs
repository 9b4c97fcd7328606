/*
 * Drives a NavMeshAgent villager between randomly chosen building areas, choosing a new one on
 * arrival or when it stops making progress. Targets are gathered once, lazily, by whichever of
 * Start, TargetsCount or SpawnToRandomTarget runs first. Update checks arrival and stalling each
 * frame and calls SelectNextRandomtarget, which sets retry when it cannot give the agent a
 * destination so Update tries again next frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class VillagerMoveNavMesh : GameBaseObject
{
    public NavMeshAgent navAgent;

    private NavMeshObstacle currentTargetNav;
    private GameObject[] targets;
    private int target;
    private Vector3 previousPosition;
    private int nonAdvancingCount;
    /// <summary>
    /// Number of consecutive frames with almost no movement after which the villager is treated as
    /// stuck.
    /// </summary>
    public int nonAdvancingThreshold = 50;
    private bool retry = false;

    public Animation villagerAnimation;

    void Start()
    {
        if (targets == null)
        {
            CrateTargets();
        }

        navAgent.angularSpeed = navAgent.angularSpeed*2f;

        // Starts each clip at a random point so villagers are not in step; the length is truncated
        // first, so a 1.7 s clip gives (int)1.7 * 100 = 100 and a start time in [0, 1).
        villagerAnimation["CommonMan_Carry"].time = Random.Range(0f, (int)villagerAnimation["CommonMan_Carry"].length * 100f) / 100f;
        villagerAnimation["CommonMan_Walk"].time = Random.Range(0f, (int)villagerAnimation["CommonMan_Walk"].length * 100f) / 100f;
    }

    void Update()
    {
        if (retry)
        {
            retry = false;
            SelectNextRandomtarget();
        }

        if (navAgent != null && currentTargetNav != null)
        {
            bool advancing = true; 
            if (Vector3.Distance(navAgent.gameObject.transform.position, previousPosition) < 0.005f)
            {
                // Counts frames in which the agent moved under 0.005 units since the previous
                // frame; any larger move resets the count.
                nonAdvancingCount++;
            }
            else
            {
                nonAdvancingCount = 0;
            }

            // With the default threshold, 50 still frames in a row mark the agent as not advancing
            // and restart the count.
            if (nonAdvancingCount == nonAdvancingThreshold)
            {
                advancing = false;
                nonAdvancingCount = 0;
            }

            previousPosition = navAgent.gameObject.transform.position;

            // Arrival means being within both radii plus 2 units of the target; with agent radius
            // 0.5 and obstacle radius 3 that is under 5.5 units.
            if (Vector3.Distance(navAgent.gameObject.transform.position, targets[target].transform.position) < navAgent.radius + currentTargetNav.radius + 2 || !advancing)
            {
                SelectNextRandomtarget();
            }
        }

    }
    void CrateTargets()
    {
        // Only tagged objects that also carry a NavMeshObstacle are kept, since the arrival and
        // selection checks read that obstacle's radius.
        GameObject[]  tempTargets = GameObject.FindGameObjectsWithTag("BuildingArea");
        List<GameObject> filteredTargets = new List<GameObject>();

        foreach (GameObject tempTarget in tempTargets)
        {
            if (tempTarget.GetComponent<NavMeshObstacle>() != null)
                filteredTargets.Add(tempTarget);
        }

        targets = filteredTargets.ToArray();
    }

    public int TargetsCount()
    {
        if (targets == null)
        {
            CrateTargets();
            return targets.Length;
        }
        else
        {
            return  targets.Length;
        }
        
    }

    public void SpawnToRandomTarget(int avoidance)
    {
        if (targets == null)
        {
            CrateTargets();
        }
        gameObject.transform.position = targets[Random.Range(0, targets.Length)].transform.position;
        // Passed through as the agent's avoidance priority, which decides which agents yield when
        // they meet.
        navAgent.avoidancePriority = avoidance;
       
    }

    public void SelectNextRandomtarget()
    {
        if (navAgent != null && targets != null && targets.Length > 0)
        {
            target = Random.Range(0, targets.Length);
            currentTargetNav = targets[target].GetComponent<NavMeshObstacle>();

            while (currentTargetNav == null)
            {
                target = Random.Range(0, targets.Length);
                currentTargetNav = targets[target].GetComponent<NavMeshObstacle>();
            }

            int attempts = 0;
            // Re-rolls while the chosen target is within both radii plus 1 unit, i.e. already
            // reached; the cap is ten tries per target, e.g. 40 for 4 targets, after which the
            // last roll is kept.
            while (Vector3.Distance(navAgent.gameObject.transform.position, targets[target].transform.position) < navAgent.radius + currentTargetNav.radius + 1 && attempts < targets.Length * 10)
            {
                target = Random.Range(0, targets.Length);
                currentTargetNav = targets[target].GetComponent<NavMeshObstacle>();
                attempts++;
            }

            bool isValid = navAgent.SetDestination(targets[target].transform.position);//avoids exceptions on objects that wont have path due tu last minute repositioning of helpers
            if (!isValid)
            {
                // SetDestination returns false when no path can be set; retry makes Update choose
                // another target next frame.
                retry = true;
            }
        }
        else
        {
            // Without an agent or any targets, retry stays set every frame until targets exist.
            retry = true;
        }
        
    }
}
