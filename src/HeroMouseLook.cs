/*
 * Drag-to-look for a hero preview camera. While the left button is held, the object turns. When
 * the button is released, the object returns to the angles recorded in Start. Holding the right
 * button turns heroCamera off.
 */
using UnityEngine;

public class HeroMouseLook : MonoBehaviour
{
	public enum RotationAxes
	{
		MouseXAndY,
		MouseX,
		MouseY
	}

	public HeroMouseLook.RotationAxes axes;

	public float sensitivityX = 15f;

	public float sensitivityY = 15f;

	public float minimumX;

	public float maximumX = 360f;

	public float minimumY = -60f;

	public float maximumY = 15f;

	/// <summary>
	/// Accumulated pitch, negated when written to the X angle. It is not reset when the object
	/// snaps back, so the next drag continues from this value.
	/// </summary>
	private float rotationY;

	public bool requireMousePress = true;

	public Camera heroCamera;

	private Vector3 originalEulerAngles;

	private void Update()
	{
		// With requireMousePress set, every left-button release restores the original angles and
		// skips rotation for that frame.
		if (this.requireMousePress && Input.GetMouseButtonUp(0))
		{
			base.transform.localEulerAngles = this.originalEulerAngles;
			return;
		}
		if (Input.GetMouseButton(1))
		{
			// Right-button handling comes before the left-button check, so holding the right
			// button disables the camera even in the middle of a drag.
			this.heroCamera.enabled = false;
			return;
		}
		if (this.requireMousePress && !Input.GetMouseButton(0))
		{
			return;
		}
		if (this.axes == HeroMouseLook.RotationAxes.MouseXAndY)
		{
			float d = base.transform.localEulerAngles.y + Input.GetAxis("Mouse X") * this.sensitivityX;
			this.rotationY += Input.GetAxis("Mouse Y") * this.sensitivityY;
			// With the defaults, pitch stays between -60 and 15 degrees; yaw is free.
			this.rotationY = Mathf.Clamp(this.rotationY, this.minimumY, this.maximumY);
			base.transform.localEulerAngles = new Vector3(-this.rotationY, d, 0f);
			return;
		}
		if (this.axes == HeroMouseLook.RotationAxes.MouseX)
		{
			base.transform.Rotate(0f, Input.GetAxis("Mouse X") * this.sensitivityX, 0f);
			return;
		}
		this.rotationY += Input.GetAxis("Mouse Y") * this.sensitivityY;
		this.rotationY = Mathf.Clamp(this.rotationY, this.minimumY, this.maximumY);
		base.transform.localEulerAngles = new Vector3(-this.rotationY, base.transform.localEulerAngles.y, 0f);
	}

	private void Start()
	{
		if (base.rigidbody != null)
		{
			base.rigidbody.freezeRotation = true;
		}
		// The angles recorded here are the ones that each release returns to.
		this.originalEulerAngles = base.transform.localEulerAngles;
	}
}
