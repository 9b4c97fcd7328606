/*
 * Holds scout steering input: a position that ScoutJoystick writes, plus six direction flags set
 * and cleared by paired press and release handlers. StartControl zeroes the position and clears
 * every flag. Update is empty, so this class itself never reads them.
 */
using UnityEngine;

public class ScoutController : GameBaseObject
{
	/// <summary>
	/// Lies between -1 and 1 per axis while ScoutJoystick is dragged, and is reset to zero on
	/// release.
	/// </summary>
	public Vector2 position = Vector2.zero;

	private bool turnLeft;

	private bool leftUp;

	private bool leftDown;

	private bool turnRight;

	private bool rightUp;

	private bool rightDown;

	private void LeftPressed()
	{
		this.turnLeft = true;
	}

	private void LeftReleased()
	{
		this.turnLeft = false;
	}

	private void LeftDownPressed()
	{
		this.leftDown = true;
	}

	private void LeftDownReleased()
	{
		this.leftDown = false;
	}

	private void LeftUpPressed()
	{
		this.leftUp = true;
	}

	private void LeftUpReleased()
	{
		this.leftUp = false;
	}

	private void RightPressed()
	{
		this.turnRight = true;
	}

	private void RightReleased()
	{
		this.turnRight = false;
	}

	private void RightDownPressed()
	{
		this.rightDown = true;
	}

	private void RightDownReleased()
	{
		this.rightDown = false;
	}

	private void RightUpPressed()
	{
		this.rightUp = true;
	}

	private void RightUpReleased()
	{
		this.rightUp = false;
	}

	public void StartControl()
	{
		this.position = Vector2.zero;
		this.turnLeft = false;
		this.turnRight = false;
		this.leftUp = false;
		this.leftDown = false;
		this.rightUp = false;
		this.rightDown = false;
	}

	private void Update()
	{
	}
}
