/*
 * Turns this object toward target in LateUpdate, after other Update calls have moved things.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Look At CS")]
public class SmoothLookAt : MonoBehaviour 
{

	public Transform target;
public float damping = 6.0f;
public bool smooth = true;

public float minDistance = 10.0f;
public string property = string.Empty;
float alpha = 1; //always full alpha by default
Color color ;

private Transform _myTransform; 

void Awake() {
    _myTransform = transform;
}

// Use this for initialization
void Start () 
{

}

// Update is called once per frame
void Update () 
{

}

void LateUpdate () 
{
if (target) 
	{
    		if (smooth)
   		{
        		// Look at and dampen the rotation
        		Quaternion rotation = Quaternion.LookRotation(target.position - _myTransform.position);
        		// Slerp by deltaTime × damping eases the turn: damping 6 at 60 fps gives t 0.1, a
        		// tenth of the remaining angle per frame.
        		_myTransform.rotation = Quaternion.Slerp(_myTransform.rotation, rotation, Time.deltaTime * damping);
   		}
   		else 
		{
    
				// Otherwise the rotation snaps so local −forward points at the target, and alpha
				// eases toward 0 inside minDistance or toward 1 outside it.
				_myTransform.rotation = Quaternion.FromToRotation(-Vector3.forward, (new Vector3(target.position.x, target.position.y, target.position.z)- _myTransform.position).normalized);
			
	     			float heh = Vector3.Distance(target.position, _myTransform.position);
		      		if(heh < minDistance)
				{
		      	    		alpha = Mathf.Lerp(alpha, 0.0f, Time.deltaTime*2.0f);
		     		}
		      		else
				{
			 	    	alpha = Mathf.Lerp(alpha, 1.0f, Time.deltaTime*2.0f);
		      		}
	}
	}
	
	
	}
}
