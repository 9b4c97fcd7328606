/*
 * Applies face-shape settings every frame: noseLenght and noseWidth set the nose's local x and z
 * scale while keeping its y, and chinScale scales the chin evenly on all axes.
 */
using UnityEngine;

public class PlayerCharacterEditor : MonoBehaviour {
	
	public Transform nose;
	public Transform chin;
	public SkeletonBone cheekLeft;
	public SkeletonBone cheekRight;
	public SkeletonBone lipLeft;
	public SkeletonBone lipRight;
	public SkeletonBone eyeLeft;
	public SkeletonBone eyeRight;
	
	
	
	public float noseRotation;
	public float noseWidth = 1f;
	public float noseLenght = 1f;
	public float nosePosition;
	public float chinScale = 1f;
	public float chinRotation;
	public float cheekLeftScale = 1f;
	public float cheekRightScale = 1f;
	public float eyeLightRotation;
	public float eyeLeftScale = 1f;
	public float eyeRightRotation;
	public float eyeRightScale = 1f;

	float noseRotationInit;
	// Use this for initialization
	void Start () {
		
		// Start replaces any inspector value of noseRotation with the nose's current local z
		// angle.
		noseRotation = nose.transform.localEulerAngles.z;
	}
	
	// Update is called once per frame
	void Update () {
		nose.transform.localScale = new Vector3(noseLenght, nose.transform.localScale.y, noseWidth);
		chin.transform.localScale = new Vector3(chinScale,chinScale,chinScale);
	}
}
