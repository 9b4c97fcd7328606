using UnityEngine;
/// <summary>
/// Shows layer 8 only while the field of view is below guiBorderValue.
/// </summary>
public class CameraCullingMask : MonoBehaviour {

	public Camera cam;
	public float guiBorderValue;
	private float fovTemp;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		fovTemp = cam.fieldOfView;
		
		// When the field of view equals guiBorderValue exactly, the mask is left unchanged.
		if(fovTemp < guiBorderValue)
		{
			camera.cullingMask = (1<<0)|(1<<1)|(1<<2)|(1<<3)|(1<<4)|(1<<8);
		}
		else if(fovTemp > guiBorderValue)
		{
			camera.cullingMask = (1<<0)|(1<<1)|(1<<2)|(1<<3)|(1<<4);
		}
	}
}
