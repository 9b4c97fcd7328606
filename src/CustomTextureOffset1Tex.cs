using UnityEngine;

public class CustomTextureOffset1Tex : MonoBehaviour {
	
	public string Texture1 = "_MainTex"; 
	public string Texture2 = "_Texture2"; 
	
	public float tex1X = 0.2F; 
	public float tex1Y = 0.2F;

	// Use this for initialization
	void  Start (){

	}
	
	// Update is called once per frame
	void  FixedUpdate (){
		// Only Texture1 scrolls; Texture2 is set but unused here.
		if(renderer.isVisible){
			// Based on Time.time, so hidden intervals are caught up when visible again.
			float offsetX1 = Time.time * tex1X;
			float offsetY1 = Time.time * tex1Y;
			
			renderer.material.SetTextureOffset (Texture1, new Vector2(offsetX1, offsetY1));
		}
	}
}
