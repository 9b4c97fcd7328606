/*
 * Holds the heal, damage and healing-attack effects that FormationUnitStack plays.
 */
using UnityEngine;

public class UnitDamageHealEffect : MonoBehaviour
{
	public ParticleSystem healEffect;

	public ParticleSystem damageEffect;

	public GameObject iAmHealing;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
