/*
 * Zooms a camera by field of view from the scroll wheel, the plus/minus keys or a two-finger
 * pinch. It clamps the result, copies it to an optional second camera and raises fovChangedEvent
 * when it changed. If camTarget is set, the target is kept origDistance ahead of the camera on z
 * and the camera looks at it.
 */
using UnityEngine;

public class Move : MonoBehaviour
{
	public Camera cam;
	public Camera secondaryCam;
	public GameObject camTarget = null;
	private float origDistance;
	private float previousFOV;

	public int maxZoomOut = 70;
	public int maxZoomIn = 20;
	
	public float speed2= 5f;
	
	private float deltaDistance = float.NaN;
	
	public delegate void FovChanged(float fov,bool ignoreLimit);
	public event FovChanged fovChangedEvent;
	
	
	// Use this for initialization
	void Start ()
	{
		previousFOV = cam.fieldOfView;
		
		if( camTarget != null )
		{
			origDistance = Vector3.Distance(cam.transform.position, camTarget.transform.position);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		if( GameEngine.isCreatureZoomedIn ) { return; }
	
	
		float fov =     cam.fieldOfView + -Input.GetAxis("Mouse ScrollWheel") * speed2;
		// Key zoom overrides the wheel value with a 2 degree step per frame and is skipped while
		// UI input is active.
		if (!UIInputExtender.someInputActivated)
		{
			//Handle numeric keypad zooming
			if ( Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.Plus) || Input.GetKey("=") || Input.GetKey("[+]"))
			{
				fov = cam.fieldOfView-2;
			}
			else if ( Input.GetKey(KeyCode.KeypadMinus)|| Input.GetKey(KeyCode.Minus) || Input.GetKey("-") || Input.GetKey("[-]"))
			{
				fov = cam.fieldOfView+2;
			}
		}
		
		if( Input.touchCount != 2 )
		{
			// NaN means no pinch baseline, so the first two-finger frame only records the finger
			// distance and does not jump the zoom.
			deltaDistance = float.NaN;
		}
		if( Input.touchCount == 2 )
		{
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);
			float currDistance = Vector2.Distance(touchZero.position,touchOne.position);
			if(!float.IsNaN(deltaDistance))
			{
				float newFov = cam.fieldOfView;
				// The change in finger distance in pixels goes straight into FOV: fingers moving
				// from 300 to 280 apart raise FOV by 20, zooming out.
				if(deltaDistance > currDistance)
				{
					//Zooming out
					newFov += (deltaDistance-currDistance);
					deltaDistance = currDistance;
				}
				else if(deltaDistance < currDistance)
				{
					//Zooming in
					newFov -= (currDistance - deltaDistance);
					deltaDistance = currDistance;
				}
				fov = newFov;
			}
			else
			{
				deltaDistance = currDistance;
			}
		}
		// With the defaults the value is held within 20 to 70, so a computed 75 becomes 70.
		if( fov < maxZoomIn ) { fov = maxZoomIn; }
		else if( fov > maxZoomOut ) 	{ fov = maxZoomOut; }
		cam.fieldOfView = fov;
		if( secondaryCam != null) 
		{ 
			secondaryCam.fieldOfView = fov; 
		}
		
		// The comparison happens after clamping, so input that only pushes against a limit raises
		// no event.
		if(previousFOV != cam.fieldOfView && fovChangedEvent != null)
		{
			fovChangedEvent(cam.fieldOfView,false);
		}
		previousFOV = cam.fieldOfView;
		if ( camTarget != null ) 
		{ 
			camTarget.transform.position = new Vector3(camTarget.transform.position.x,
													   camTarget.transform.position.y,
													   cam.gameObject.transform.position.z + origDistance);
			cam.gameObject.transform.LookAt(camTarget.transform);
		}
		
	}
}
