/*
 * Moves this object through the shared WaypointCam.waypoints array in a loop. Each frame it turns
 * partway toward the current waypoint and moves forward along its own facing, so its path curves
 * rather than going straight. When close enough it moves on to the next waypoint, wrapping from
 * the last back to the first.
 */
using UnityEngine;

public class FlyCam : MonoBehaviour
{
    int currentWaypoint = 0;
	public float rotateSpeed = 1;
	public float moveSpeed = 10;
	public float magnitudeMax = 10;

    void Update ()
    {
		if(WaypointCam.waypoints.Length > 0)
			{
				// The waypoint's local-space offset is taken before this frame's turn and move, so
				// the arrival check below uses the frame-start position.
				Vector3 relativePos = transform.InverseTransformPoint(new Vector3(WaypointCam.waypoints[currentWaypoint].position.x,
																					WaypointCam.waypoints[currentWaypoint].position.y,
																					WaypointCam.waypoints[currentWaypoint].position.z));
				Vector3 waypointPos = new Vector3(WaypointCam.waypoints[currentWaypoint].position.x,
																					WaypointCam.waypoints[currentWaypoint].position.y,
																					WaypointCam.waypoints[currentWaypoint].position.z);
				Quaternion newTransform = Quaternion.LookRotation(waypointPos - transform.position);
				transform.rotation = Quaternion.Slerp(transform.rotation, newTransform, Time.deltaTime * rotateSpeed);
				
				Vector3 forward = transform.TransformDirection(Vector3.forward);
				transform.position += forward * moveSpeed  * Time.deltaTime;
					
				if(relativePos.magnitude < magnitudeMax)
				{
					currentWaypoint++;
					
					// With 4 waypoints, reaching index 3 makes this 4, which is not below 4, so it
					// restarts at 0.
					if(currentWaypoint >= WaypointCam.waypoints.Length)
					{
						currentWaypoint = 0;
					}
				}
			}
    }
}
