/*
 * Hides the system cursor when the component starts.
 */
using UnityEngine;

public class HideMouse : MonoBehaviour {
	
	public HideMouse()
	{
		
	}

	void Start()
	{		Screen.showCursor = false;
	}

	void Update(){
	
	}
}
