/*
 * Copies the main camera's field of view onto this camera on every fixed update.
 */
using UnityEngine;

public class GUICameraFoVFixer : MonoBehaviour 
{
	public Camera mainCamera;
	
	void FixedUpdate()
	{
		camera.fieldOfView = mainCamera.fieldOfView;
	}
}
