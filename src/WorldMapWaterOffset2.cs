/*
 * Scrolls the main texture sideways at a public, per-instance rate while visible.
 */
using UnityEngine;

public class WorldMapWaterOffset2 : MonoBehaviour {
	
	public float scrollSpeed = 0.02f;

   void Update() {
      if(renderer.isVisible) 
	  {
         float offset = Time.time * scrollSpeed;
         renderer.material.SetTextureOffset ("_MainTex", new Vector2(offset, 0));
      }
   }
}
