// Replacement for NGUI 2.x's UIPanel (the widgets' batch and clipping area): holds its alpha, kept
// between 0 and 1 as NGUI keeps it, and its clipping range. Nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;

	float mAlpha = 1f;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	// NGUI rebuilds the panel's draw calls here; nothing is drawn, so there is nothing to rebuild.
	public void Refresh()
	{
	}
}
