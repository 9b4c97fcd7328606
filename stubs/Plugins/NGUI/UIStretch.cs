// Replacement for NGUI 2.x's UIStretch (sizes an object to the screen or to a widget): holds its
// settings. There is no screen to follow, so nothing is resized.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
	}

	public Camera uiCamera;
	public UIWidget widgetContainer;
	public Style style = Style.None;
	public Vector2 relativeSize = Vector2.one;
}
