// Replacement for NGUI 2.x's UIRoot (the scale of the UI): holds its scaling settings. Nothing is drawn.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		PixelPerfect,
		FixedSize,
	}

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
}
