/*
 * Scrolls two textures of this renderer's material on each physics step, but only while the
 * renderer is visible.
 */
using UnityEngine;

public class CustomOffsetFixedUpdate2Tex : MonoBehaviour {
	
	public string Texture1 = "_MainTex"; 
	public string Texture2 = "_Texture2"; 
	
	public float tex1X = 0.2F; 
	public float tex1Y = 0.2F;
	
	public float tex2X = 0.02F;
	public float tex2Y = 0.02F;

	// Use this for initialization
	void  Start (){

	}
	
	// Update is called once per frame
	void  FixedUpdate (){
		if(renderer.isVisible){
			// Offsets come from total time, not from per-step increments, so skipped steps cause
			// no drift. At Time.time 10 the first texture sits at (2, 2).
			float offsetX1 = Time.time * tex1X;
			float offsetY1 = Time.time * tex1Y;
			
			float offsetX2 = Time.time * tex2X;
			float offsetY2 = Time.time * tex2Y;
			
			renderer.material.SetTextureOffset (Texture1, new Vector2(offsetX1, offsetY1));
			renderer.material.SetTextureOffset (Texture2, new Vector2(offsetX2, offsetY2));
		}
	}
}
