/*
 * Pulses the _TintColor of two lightning materials between colorStart and colorEnd every frame,
 * with separate ping-pong periods so the two flashes drift out of step.
 */
using UnityEngine;

public class LightningAnimator : MonoBehaviour {

	
	public GameObject lightning1;
	public GameObject lightning2;
	
	int fireStarter;
	public float duration = 0.2F;		
	public float duration2 = 0.3F;		
	bool check1;
	public Material material1;
	public Material material2;
	public Color colorStart;
	public Color colorEnd;
	bool check2 = true;
	bool check3 = true;

	float countdownTime;
	float randomTime;
	
	void Start () {
		lightning1.renderer.material.SetColor("_TintColor", colorStart);
		lightning2.renderer.material.SetColor("_TintColor", colorStart);
	}
	
	// Update is called once per frame
	void Update () {
		

		
		if(lightning1.renderer.material.GetColor("_TintColor") == colorStart 
		     && lightning2.renderer.material.GetColor("_TintColor") == colorStart && check2)
		{
			Debug.Log("CHECKED!");
			check1=true;
		}
		
		// PingPong divided by its length gives t rising from 0 to 1 and back: with duration 0.2 a
		// cycle takes 0.4 s, and Time.time 0.3 gives 0.1/0.2 = 0.5.
		float t = Mathf.PingPong(Time.time, duration) / duration;
		
		float t2 = Mathf.PingPong(Time.time, duration2) / duration2;
		
		lightning1.renderer.material.SetColor("_TintColor", Color.Lerp(
									new Color(colorStart.r,colorStart.g,colorStart.b,colorStart.a),
									new Color(colorEnd.r,colorEnd.g,colorEnd.b,colorEnd.a), t));
		lightning2.renderer.material.SetColor("_TintColor", Color.Lerp(
									new Color(colorStart.r,colorStart.g,colorStart.b,colorStart.a),
									new Color(colorEnd.r,colorEnd.g,colorEnd.b,colorEnd.a), t2));
									
		
		
		check2 = true;

	}
	
}
