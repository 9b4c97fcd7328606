using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Links path ends: arrays list paths reachable from each end, and the house flags mark ends where
/// villagers disappear.
/// </summary>
public class VillagerMovepathConnector : MonoBehaviour {

    public GameObject[] startConnectedTo;
    public GameObject[] endConnectedTo;

    public bool startConnectedToHouse;
    public bool endConnectedToHouse;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
