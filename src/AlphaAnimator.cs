using UnityEngine;
/// <summary>
/// Fades the renderer colour back and forth between colorStart and colorEnd.
/// </summary>
public class AlphaAnimator : MonoBehaviour {

	public Color colorStart = Color.red;
	public Color colorEnd = Color.green;
	public float duration = 1.0F;
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		
		// t rises from 0 to 1 over duration seconds and falls back, e.g. duration 2 gives t = 0.5
		// at 1 s and at 3 s.
		float t = Mathf.PingPong(Time.time, duration) / duration;
		renderer.material.color = Color.Lerp(colorStart, colorEnd, t);

	}
}
