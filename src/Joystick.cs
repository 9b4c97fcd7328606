using UnityEngine;

/// <summary>
/// On-screen stick that the walking controllers read: position holds the stick's deflection, each
/// axis from -1 to 1, and springs back to zero while no finger touches the screen.
/// </summary>
public class Joystick : MonoBehaviour
{
	public Vector2 position = Vector2.zero;

	void Update()
	{
		if (Input.touchCount == 0)
		{
			position = Vector2.zero;
		}
	}
}
