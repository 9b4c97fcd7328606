using UnityEngine;

/// <summary>
/// Holds speed2 and mouseW but does nothing each frame.
/// </summary>
public class Move2 : MonoBehaviour {
	
	public float speed2;
	
	private float mouseW;
	
	// Use this for initialization
	void Start () {
	
		
	}
	
	// Update is called once per frame
	void Update () {
	
		}
}
