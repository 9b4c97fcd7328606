/*
 * Places a copy of the hero prefab under a placeholder in the details dialog. The copy gets layer
 * 8 on every object, its CharacterController is turned off, and its local transform is reset so it
 * sits at the placeholder's origin.
 */
using System;
using UnityEngine;

public class HeroDetailsDialogHeroMod : MonoBehaviour
{
	public GameObject heroPrefab;

	public GameObject heroIconPlaceholder;

	private GameObject heroInstance;

	public bool heroInstantiated;

	public void InitializeHero()
	{
		this.heroInstance = (UnityEngine.Object.Instantiate(this.heroPrefab, Vector3.zero, Quaternion.identity) as GameObject);
		this.ModifyChildren(this.heroInstance);
		// Layers are changed before parenting, so the whole copied hierarchy, including its root,
		// gets layer 8 on every object.
		this.heroInstance.transform.parent = this.heroIconPlaceholder.transform;
		this.heroInstance.transform.localScale = new Vector3(1f, 1f, 1f);
		this.heroInstance.transform.localPosition = Vector3.zero;
		this.heroInstance.transform.localEulerAngles = Vector3.zero;
		this.heroInstantiated = true;
	}

	private void ModifyChildren(GameObject target)
	{
		// This always looks up the controller on heroInstance, not on target, so only the root's
		// controller is disabled. The lookup repeats on every recursive call.
		CharacterController component = this.heroInstance.GetComponent<CharacterController>();
		if (component != null)
		{
			component.enabled = false;
		}
		target.layer = 8;
		// The recursion walks every descendant depth-first.
		int childCount = target.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			this.ModifyChildren(target.transform.GetChild(i).gameObject);
		}
	}
}
