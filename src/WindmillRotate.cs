/*
 * Spins the object 10 degrees per second about Y while visible.
 */
using UnityEngine;

public class WindmillRotate : MonoBehaviour {
	void Start () 
	{
	
	}
	void Update () 
	{
		if (renderer.isVisible)
			transform.Rotate (0,Time.deltaTime*10,0);
	}
}
