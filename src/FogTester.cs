/*
 * Test helper that fades the scene fog colour toward one of three preset colours while key 1, 2 or
 * 3 is held. Each call blends from the last colour written, so holding a key steps the fog closer
 * every frame.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class FogTester : MonoBehaviour {
    public Color darkfog = new Color(50f, 50f, 50f, 0.5f);
    public Color brightfog = new Color(50f, 50f, 50f, 0.5f);
    public Color normalfog = new Color(50f, 50f, 50f, 0.5f);
    private Color currentFog;

	// Use this for initialization
	void Start () {
	    currentFog = RenderSettings.fogColor;
	}
	
	// Update is called once per frame
	void Update () {
	    if (Input.GetKey("1"))
	    {
	        Dark();
	    }
	    if (Input.GetKey("2"))
	    {
	        Bright();
	    }
	    if (Input.GetKey("3"))
	    {
            Normal();
	    }
	}

    public void Dark()
    {
        // The blend factor grows with time since start: at 4 s it is 0.2, so each frame covers a
        // fifth of the remaining gap; from 20 s on it is 1 and the fog jumps straight to the
        // target.
        RenderSettings.fogColor = Color.Lerp(currentFog, darkfog, Time.time * 0.05f);
        currentFog = RenderSettings.fogColor;
    }

    public void Bright()
    {
        RenderSettings.fogColor = Color.Lerp(currentFog, brightfog, Time.time * 0.05f);
        currentFog = RenderSettings.fogColor;
    }

    public void Normal()
    {
        RenderSettings.fogColor = Color.Lerp(currentFog, normalfog, Time.time * 0.05f);
        currentFog = RenderSettings.fogColor;
    }
}
