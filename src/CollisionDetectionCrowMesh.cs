using UnityEngine;

/// <summary>
/// Sits on one of the scout crow's trigger colliders and passes each collider entering or leaving
/// it to collisionEvent, with entered true on enter and false on exit.
/// </summary>
public class CollisionDetectionCrowMesh : MonoBehaviour
{
	public delegate void CollisionDetected(Collider other, bool entered);
	public event CollisionDetected collisionEvent;

	void OnTriggerEnter(Collider other)
	{
		if (collisionEvent != null)
		{
			collisionEvent(other, true);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (collisionEvent != null)
		{
			collisionEvent(other, false);
		}
	}
}
