using UnityEngine;

/// <summary>
/// Turns to face target every frame. targetCamera and targetPos are not read here.
/// </summary>
public class CameraLookAt : MonoBehaviour
{
	public Transform target;
	public Transform targetCamera;
	private Vector3 targetPos;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		transform.LookAt(target);
	}
}
