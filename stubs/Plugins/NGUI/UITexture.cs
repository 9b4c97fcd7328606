// Replacement for NGUI 2.x's UITexture (a widget that draws a texture): holds its material.
using UnityEngine;

public class UITexture : UIWidget
{
	public Material material;
}
