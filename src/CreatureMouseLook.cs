/*
 * Mouse-drag camera look for a creature. Start records the starting angles, and Update turns the
 * object while the left button is held. Dragging horizontally changes yaw, and dragging vertically
 * changes pitch, which is clamped. ResetToOriginal or a button release can restore the angles
 * recorded in Start. In this document PcCameraScript switches it on and off and calls
 * ResetToOriginal and SetStartingRotation.
 */
using UnityEngine;

public class CreatureMouseLook : MonoBehaviour
{
	public enum RotationAxes
	{
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2
	}

	public CreatureMouseLook.RotationAxes axes;

	public float sensitivityX = 15f;

	public float sensitivityY = 15f;

	public float minimumX;

	public float maximumX = 360f;

	public float minimumY = -60f;

	public float maximumY = 15f;

	/// <summary>
	/// Accumulated pitch in degrees, where positive means looking up. It is written to the X angle
	/// negated and is kept within minimumY..maximumY.
	/// </summary>
	private float rotationY;

	public bool requireMousePress = true;

	public bool resetOnMouseRelease;

	public Camera heroCamera;

	private Vector3 originalEulerAngles;

	/// <summary>
	/// Start writes this value into the X angle before it records originalEulerAngles.
	/// </summary>
	private float startRotationOffset;

	public void SetStartingRotation(float y)
	{
		base.transform.localEulerAngles = new Vector3(this.startRotationOffset, base.transform.localEulerAngles.y, base.transform.localEulerAngles.z);
		this.startRotationOffset = y;
	}

	private void Update()
	{
		// When resetOnMouseRelease is set, releasing the button snaps back to the angles recorded
		// in Start and skips rotation for that frame.
		if (this.requireMousePress && Input.GetMouseButtonUp(0) && this.resetOnMouseRelease)
		{
			base.transform.localEulerAngles = this.originalEulerAngles;
			return;
		}
		if (Input.GetMouseButtonUp(0))
		{
			return;
		}
		if (this.requireMousePress && !Input.GetMouseButton(0))
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			// When a drag begins, rotationY is synced to the current pitch so the clamp continues
			// from where the object faces. For example, an X angle of 350 gives DeltaAngle(0, 350)
			// = -10, so rotationY is 10.
			this.rotationY = -Mathf.DeltaAngle(0f, base.transform.localEulerAngles.x);
		}
		if (this.axes == CreatureMouseLook.RotationAxes.MouseXAndY)
		{
			float d = base.transform.localEulerAngles.y + Input.GetAxis("Mouse X") * this.sensitivityX;
			this.rotationY += Input.GetAxis("Mouse Y") * this.sensitivityY;
			// With the defaults, pitch stays between -60 and 15 degrees. Yaw is not clamped.
			this.rotationY = Mathf.Clamp(this.rotationY, this.minimumY, this.maximumY);
			base.transform.localEulerAngles = new Vector3(-this.rotationY, d, 0f);
			return;
		}
		if (this.axes == CreatureMouseLook.RotationAxes.MouseX)
		{
			// MouseX mode turns only the Y axis through Rotate and leaves rotationY untouched.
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
		base.transform.localEulerAngles = new Vector3(this.startRotationOffset, base.transform.localEulerAngles.y, base.transform.localEulerAngles.z);
		this.originalEulerAngles = base.transform.localEulerAngles;
	}

	public void ResetToOriginal()
	{
		base.transform.localEulerAngles = this.originalEulerAngles;
	}
}
