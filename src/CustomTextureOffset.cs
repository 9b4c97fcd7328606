using UnityEngine;

public class CustomTextureOffset : MonoBehaviour {

	public string Texture1 = "_MainTex";  
	
	public float tex1X = 0.2F; 
	public float tex1Y = 0.2F;

	// Use this for initialization
	void  Start (){

	
	}
	
	// Update is called once per frame
	void  Update (){
		// Skipped while off screen; Time.time keeps the scroll position continuous.
		if(renderer.isVisible){
			// Offset 0.2 per second means one full texture repeat every 5 s.
			float offsetX1 = Time.time * tex1X;
			float offsetY1 = Time.time * tex1Y;
			
			renderer.material.SetTextureOffset (Texture1, new Vector2(offsetX1, offsetY1));
		}
	}
}
