/*
 * Once initZoomOut is called, eases this object back to a stored pose each frame and then restores
 * clicks on the given controller. The lerp factors grow with elapsed time, position 1.5 times as
 * fast as rotation. Position therefore reaches the target about 0.67 seconds after the start, and
 * rotation after 1 second.
 */
using UnityEngine;

public class ZoomOutBehaviour : GameBaseObject
{
	#region Private Properties
	bool zoomingOut;

	Vector3 originalPosition;
	Quaternion originalRotation;
	
	float zoomOutStartTime;
	
	ClickDetectionTown mainCameraController;
	#endregion

	#region Public Methods
	public void initZoomOut(Vector3 targetPosition, Quaternion targetRotation, ClickDetectionTown mainCameraControl)
	{
		Log("Zooming out main camera!");
		
		zoomOutStartTime = Time.time;
		originalPosition = targetPosition;
		originalRotation = targetRotation;
		mainCameraController = mainCameraControl;
		zoomingOut = true;
	}
	#endregion
	
	void LateUpdate()
	{
		if(zoomingOut)
		{
			// The distance is measured before this frame's step, so the zoom ends on the frame
			// after the object comes within 0.1.
			float distance = Vector3.Distance(transform.position, originalPosition);
			Log("Zooming out, current distance is " + distance);

			// For example, 0.2 seconds in, t is 0.3, which covers 30% of the remaining gap in that
			// frame. Lerp clamps t at 1, which snaps the object into place.
			transform.position = Vector3.Lerp(transform.position, originalPosition, 1.5f * (Time.time - zoomOutStartTime));
			transform.rotation = Quaternion.Lerp(transform.rotation, originalRotation, (Time.time - zoomOutStartTime));
			if(distance <= 0.1f)
			{
				Log ("Main camera original rotation is " + originalRotation.ToString());
				// The rotation is set exactly, since the lerp may not have reached the target when
				// the distance check ends the zoom.
				transform.rotation = originalRotation;
				Log ("Main camera current rotation is " + transform.rotation.ToString());
				zoomingOut = false;
				mainCameraController.EnableClicks();
				Log("Zooming out main camera completed!");
			}
		}
	}	
}
