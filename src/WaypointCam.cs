/*
 * Collects every transform under this object, its own included, into a static array shared by all
 * instances. In the editor it draws a solid sphere and a wire sphere at each one while draw is
 * set.
 */
using UnityEngine;

public class WaypointCam : MonoBehaviour {

	public static Transform[] waypoints;
	
	public Color WaypointsColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
	
	public bool draw = true;
	

	void Awake() {
		waypoints = gameObject.GetComponentsInChildren<Transform>();
	}
	

	void OnDrawGizmos()
	{
		if (draw)
		{
			// The array is re-read on every gizmo pass, so moved or added children show at once.
			waypoints = gameObject.GetComponentsInChildren<Transform>();
		
			foreach (Transform waypoint in waypoints)
			{
				Gizmos.color = WaypointsColor;
				Gizmos.DrawSphere(waypoint.position, 1.0f);
			
				Gizmos.color = WaypointsColor;
				Gizmos.DrawWireSphere(waypoint.position, 6.0f);
			}
		}
	}
}
