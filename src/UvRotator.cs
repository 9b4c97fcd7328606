/*
 * Animates this object's material every frame: a z rotation of Time.time × rotateSpeed degrees,
 * sent as the _Rotation matrix, and four offsets accumulated from their speeds.
 */
using UnityEngine;

public class UvRotator : MonoBehaviour {
	
	
	Quaternion rot;
	Matrix4x4 m;

	public float rotateSpeed;
	public float xSpeed1;
	public float ySpeed1;
	public float xSpeed2;
	public float ySpeed2;
	
	float Xmover1;
	float Ymover1;
	float Xmover2;
	float Ymover2;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		rot = Quaternion.Euler(0,0,Time.time * rotateSpeed);
		//       Rotation rotation around 0,0  Rotation speed      Scale
		m = Matrix4x4.TRS(Vector3.zero, rot, new Vector3(1,1,1));
		renderer.material.SetMatrix("_Rotation", m);
		
		// Offsets keep accumulating as long as the object runs: xSpeed1 0.5 reaches 30 after a
		// minute.
		Xmover1 += xSpeed1 * Time.deltaTime;
		renderer.material.SetFloat("_Xn1", Xmover1);
		Ymover1 += ySpeed1 * Time.deltaTime;
		renderer.material.SetFloat("_Yn1", Ymover1);
		Xmover2 += xSpeed2 * Time.deltaTime;
		renderer.material.SetFloat("_Xn2", Xmover2);
		Ymover2 += ySpeed2 * Time.deltaTime;
		renderer.material.SetFloat("_Yn2", Ymover2);
		
	}
}
