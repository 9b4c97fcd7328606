/*
 * Scrolls two shader textures continuously, setting each offset in FixedUpdate to elapsed time
 * multiplied by that texture's speeds.
 */
using UnityEngine;

public class WaterfallAnimator : MonoBehaviour 
{
	public float scrollSpeedTex1 = 0.8f;
	public float scrollSpeedTex1_y = 0.1f;
	public float scrollSpeedTex2 = 1.2f;
	public float scrollSpeedTex2_y = -0.1f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		float offset = Time.time * scrollSpeedTex1;
		float offset2 = Time.time * scrollSpeedTex2;
		float offset3 = Time.time * scrollSpeedTex1_y;
		float offset4 = Time.time * scrollSpeedTex2_y;
		
		// The x offset uses the _y speed and the y offset uses the other speed. At Time.time 10,
		// _Texture1 gets (1, 8) and _Texture2 gets (−1, 12).
		renderer.material.SetTextureOffset ("_Texture1", new Vector2(offset3, offset));
		renderer.material.SetTextureOffset ("_Texture2",new Vector2(offset4, offset2));
	}

}
