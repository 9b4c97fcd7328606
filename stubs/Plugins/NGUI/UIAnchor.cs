// Replacement for NGUI 2.x's UIAnchor (keeps an object at a side of the screen or of a widget): holds
// its settings. There is no screen to follow, so nothing is moved.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public UIWidget widgetContainer;
	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;
}
