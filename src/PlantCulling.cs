/*
 * On start, gives the camera per-layer cull distances: layers 12 and 13 get their own limits, and
 * the zero entries leave every other layer at the far clip plane.
 */
using UnityEngine;

public class PlantCulling : MonoBehaviour {

	// Use this for initialization
	void Start () {

        float[] distances = new float[32]; // one entry per layer

        // this camera will not show vegetation beyond 80 meters away
        distances[12] = 80; // single layer culling per layer index number

        // Here 200 meters
        distances[13] = 200;

        // attach culling distances to camera
        camera.layerCullDistances = distances;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
