/*
 * Spins a logo's center and ring by degrees-per-second vectors while rotating is true; when it is
 * false, both parts ease back to the rotations recorded in Start.
 */
using UnityEngine;

public class RotateLogoV2 : MonoBehaviour {

	public GameObject logoCenter;
	public GameObject logoRing;
	
	public bool rotating = true;
	
	public float speed = 10f;
	
	public Vector3 speedVectorCenter;
	public Vector3 speedVectorRing;
	
	Quaternion initCenter;
	Quaternion initRing;
	Quaternion endCenter;
	Quaternion endRing;
	// Use this for initialization
	void Start () 
	{
		initCenter = logoCenter.transform.rotation;
		initRing = logoRing.transform.rotation;
  	}
	// Update is called once per frame
	void Update () 
	{
		if(rotating)
		{
			logoCenter.transform.Rotate(speedVectorCenter.x * Time.deltaTime, speedVectorCenter.y * Time.deltaTime, speedVectorCenter.z * Time.deltaTime);
			logoRing.transform.Rotate(speedVectorRing.x * Time.deltaTime, speedVectorRing.y * Time.deltaTime, speedVectorRing.z * Time.deltaTime);
		}
		
		
		if(!rotating)
		{
			endCenter = logoCenter.transform.rotation;
			// Slerp with t = speed × deltaTime closes that fraction of the remaining angle each
			// frame, e.g. 10 × 0.016 ≈ 0.16, so the return slows near the start.
			logoCenter.transform.rotation = Quaternion.Slerp(endCenter, initCenter,speed * Time.deltaTime);
			endRing = logoRing.transform.rotation;
			logoRing.transform.rotation = Quaternion.Slerp(endRing, initRing,speed*Time.deltaTime);
		}
	}
}
