/*
 * Scrolls the main texture sideways at a fixed static rate while the renderer is visible.
 */
using UnityEngine;

public class WorldMapWaterOffset : MonoBehaviour {
	
	private static float scrollSpeed = 0.02f;

   void Update() {
      if(renderer.isVisible) 
	  {
         float offset = Time.time * scrollSpeed;
         // The offset grows with game time: after 50 seconds at 0.02 it is 1.0, one full texture
         // width.
         renderer.material.SetTextureOffset ("_MainTex", new Vector2(offset, 0));
      }
   }
}
