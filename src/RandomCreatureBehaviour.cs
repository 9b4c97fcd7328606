using UnityEngine;

/// <summary>
/// A creature that RandomCreatureEngine lets loose over the town: it flies forward at speed with a
/// slow turn and leaves after lifeTime seconds. One tied to real world time appears each day at the
/// time of day of randomCreatureRespawnTime; the others appear at random.
/// </summary>
public class RandomCreatureBehaviour : MonoBehaviour
{
	public bool isTiedToRealWorldTime = false;
	public System.DateTime randomCreatureRespawnTime;

	public float speed = 3f;
	public float turnSpeed = 10f;
	public float lifeTime = 60f;

	void Start()
	{
		Destroy(gameObject, lifeTime);
	}

	void Update()
	{
		transform.Rotate(0f, turnSpeed * Time.deltaTime, 0f);
		transform.position += transform.forward * (speed * Time.deltaTime);
	}
}
