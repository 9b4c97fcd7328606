// Replacement for NGUI 2.x's UIScrollBar: holds its scroll value, from 0 (start) to 1 (end).
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	float mScroll;

	public float scrollValue
	{
		get { return mScroll; }
		set { mScroll = Mathf.Clamp01(value); }
	}
}
