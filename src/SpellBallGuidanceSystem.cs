using UnityEngine;

/// <summary>
/// Flies a spell ball: a guided ball follows its target, an unguided one keeps its launch
/// direction towards where the target was. The ball is removed on arrival or after lifeTime
/// seconds.
/// </summary>
public class SpellBallGuidanceSystem : MonoBehaviour
{
	public float speed = 20f;
	public float lifeTime = 5f;

	private Transform target;
	private bool guided;

	public void SetTarget(Transform t, bool b)
	{
		target = t;
		guided = b;
		if (target != null)
		{
			transform.LookAt(target);
		}
		Destroy(gameObject, lifeTime);
	}

	void Update()
	{
		if (guided && target != null)
		{
			transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
			if (transform.position == target.position)
			{
				Destroy(gameObject);
			}
		}
		else
		{
			transform.position += transform.forward * (speed * Time.deltaTime);
		}
	}
}
