/*
 * Floating on-screen joystick that feeds ScoutController.position. On the first frame of a press
 * it moves to the press point and shows itself. While the button stays down, it clamps the stick
 * to the background's extent and writes the normalized offset, -1 to 1 per axis, to the
 * controller. Releasing hides it and zeroes the position. Start derives the geometry from the
 * background's local position and scale, and runs again on each new press.
 */
using UnityEngine;

public class ScoutJoystick : MonoBehaviour
{
	private class Boundary
	{
		public Vector2 min = Vector2.zero;

		public Vector2 max = Vector2.zero;
	}

	public ScoutController controller;

	public UISprite joystick;

	public UISprite background;

	private Rect defaultRect;

	private Vector3 touchOffset = Vector2.zero;

	private Vector2 center = Vector2.zero;

	private Vector3 stickDefault;

	private int fingerCount;

	private float screenWidth;

	private Vector3 screenOffset = Vector2.zero;

	private ScoutJoystick.Boundary boundary;

	private Vector3 mouseDownPosition = Vector3.zero;

	private Vector2 screenSize = Vector2.zero;

	public Vector2 position = Vector2.zero;

	private Vector3 mousePoint = Vector3.zero;

	/// <summary>
	/// touchOffset is the background position plus half its scale. center and boundary are derived
	/// from it, so the stick may move within the background position plus or minus touchOffset.
	/// </summary>
	private void Start()
	{
		this.screenWidth = (float)Screen.currentResolution.width;
		this.stickDefault = this.joystick.transform.localPosition;
		this.defaultRect.x = this.background.transform.localPosition.x;
		this.defaultRect.y = this.background.transform.localPosition.y;
		this.defaultRect.width = this.background.transform.localScale.x;
		this.defaultRect.height = this.background.transform.localScale.y;
		this.boundary = new ScoutJoystick.Boundary();
		this.touchOffset.x = this.defaultRect.x + this.defaultRect.width * 0.5f;
		this.touchOffset.y = this.defaultRect.y + this.defaultRect.height * 0.5f;
		this.screenOffset.x = base.transform.localPosition.x + this.screenWidth * 0.5f;
		this.screenOffset.y = base.transform.localPosition.y + (float)Screen.height * 0.5f;
		this.screenSize.x = this.screenWidth;
		this.screenSize.y = (float)Screen.height;
		this.center.x = this.defaultRect.x + this.touchOffset.x;
		this.center.y = this.defaultRect.y + this.touchOffset.y;
		this.boundary.min.x = this.defaultRect.x - this.touchOffset.x;
		this.boundary.max.x = this.defaultRect.x + this.touchOffset.x;
		this.boundary.min.y = this.defaultRect.y - this.touchOffset.y;
		this.boundary.max.y = this.defaultRect.y + this.touchOffset.y;
	}

	private void ResetJoystick()
	{
		this.joystick.transform.localPosition = this.stickDefault;
		// Called every frame while nothing is held, so the joystick stays hidden and the
		// controller stays at zero.
		this.fingerCount = -1;
		this.controller.position = Vector2.zero;
		this.mouseDownPosition = Vector3.zero;
		this.joystick.gameObject.SetActive(false);
		this.background.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (!Input.GetMouseButton(0))
		{
			this.ResetJoystick();
		}
		else if (this.mouseDownPosition == Vector3.zero)
		{
			// A zero mouseDownPosition means no press is in progress. The press point is converted
			// to coordinates centered on the screen, the joystick is moved there, and screenOffset
			// is refreshed to match.
			this.Start();
			this.mouseDownPosition = Input.mousePosition;
			this.screenWidth = (float)Screen.currentResolution.width;
			this.mouseDownPosition.x -= this.screenWidth * 0.5f;
			this.mouseDownPosition.y -= (float)Screen.height * 0.5f;
			base.transform.localPosition = this.mouseDownPosition;
			this.screenOffset.x = base.transform.localPosition.x + this.screenWidth * 0.5f;
			this.screenOffset.y = base.transform.localPosition.y + (float)Screen.height * 0.5f;
			this.joystick.gameObject.SetActive(true);
			this.background.gameObject.SetActive(true);
		}
		else
		{
			Vector3 mousePosition = Input.mousePosition;
			this.mousePoint = Input.mousePosition;
			// Offset from the joystick's screen position, clamped per axis and divided by
			// touchOffset. Example: with background x 0 and width 100, touchOffset.x is 50; a drag
			// of 80 clamps to 50 and writes 1, and a drag of -25 writes -0.5.
			Vector3 vector = mousePosition - this.screenOffset;
			Vector3 zero = Vector3.zero;
			zero.x = Mathf.Clamp(vector.x, this.boundary.min.x, this.boundary.max.x);
			zero.y = Mathf.Clamp(vector.y, this.boundary.min.y, this.boundary.max.y);
			this.joystick.transform.localPosition = zero;
			this.controller.position.x = (this.joystick.transform.localPosition.x + this.touchOffset.x - this.center.x) / this.touchOffset.x;
			this.controller.position.y = (this.joystick.transform.localPosition.y + this.touchOffset.y - this.center.y) / this.touchOffset.y;
		}
	}
}
