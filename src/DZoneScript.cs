using UnityEngine;

/// <summary>
/// Holds the description and upgrade prefabs as inspector references only; Start and Update do
/// nothing.
/// </summary>
public class DZoneScript : GameBaseObject
{
	public GameObject descriptionDZonePrefab;
	public GameObject upgradeDZonePrefab;
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
