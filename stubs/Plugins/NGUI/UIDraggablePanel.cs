// Replacement for NGUI 2.x's UIDraggablePanel, a scrolled view of its children. The view's place is
// kept as its vertical scroll bar's value: the mouse wheel (Scroll) moves it by delta times
// scrollWheelFactor, towards the start for a positive delta, and ResetPosition returns it to the start.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public UIScrollBar verticalScrollBar;
	public float scrollWheelFactor;

	public void ResetPosition()
	{
		if (verticalScrollBar != null)
		{
			verticalScrollBar.scrollValue = 0f;
		}
	}

	public void Scroll(float delta)
	{
		if (enabled && gameObject.activeInHierarchy && verticalScrollBar != null)
		{
			verticalScrollBar.scrollValue -= delta * scrollWheelFactor;
		}
	}
}
