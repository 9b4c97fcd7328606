/*
 * Flickers a light and a mesh colour together: one Perlin noise value per frame, read along a
 * random fixed row over time, drives both Lerps.
 */
using UnityEngine;

public class LightAnimator : MonoBehaviour 
{
	
	public Light sceneLight;
	public GameObject terrainLightMesh;
	public float minIntensity = 1;
	public float maxIntensity = 1.5f;
	float 	random;
	public Color minColor;
	public Color maxColor;

	void Start () 
	{
		random = Random.Range(0.0f,65535.0f);
    		
	}
	
	void Update () 
	{	
		float noise = Mathf.PerlinNoise(random,Time.time);
		sceneLight.intensity = Mathf.Lerp(minIntensity, maxIntensity, noise);
		terrainLightMesh.renderer.material.color = Color.Lerp(minColor, maxColor, noise);
	}
}
