/*
 * On Awake, instantiates each listed HUD prefab as a child of this object.
 */
using UnityEngine;

public class HudInitializer : GameBaseObject
{
	public GameObject[] hudElements;
	
	// Use this for initialization
	void Awake () 
	{
		foreach (GameObject obj in hudElements)
		{
			NGUITools.AddChild(gameObject, obj);
		}
	}
}
