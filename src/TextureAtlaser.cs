/*
 * Packs atlasTextures into one atlas of at most 8192 px with 2 px padding, keeping each texture's
 * UV rect in rects.
 */
using UnityEngine;

public class TextureAtlaser : MonoBehaviour {

	
	
	public Texture2D[] atlasTextures;
	
	public Rect[] rects;
	
	// Use this for initialization
	void Start () 
	{
		
		Texture2D atlas = new Texture2D(8192,8192);

		rects = atlas.PackTextures(atlasTextures, 2, 8192);
		
		
		
	}
}
