// Replacement for NGUI 2.x's UIPanel (the widgets' batch and clipping area): holds its alpha and
// clipping range. Nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 clipRange;

	// NGUI rebuilds the panel's draw calls here; nothing is drawn, so there is nothing to rebuild.
	public void Refresh()
	{
	}
}
