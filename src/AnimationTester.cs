/*
 * Crossfades to a clip on key R, T, Y or U over Value seconds, then starts a coroutine that waits
 * while the Animation component is playing and crossfades to the Y clip (after T or Y) or the U
 * clip (after R or U).
 */
using UnityEngine;
using System.Collections;
public class AnimationTester : MonoBehaviour {

	public AnimationClip AnimR;
	public AnimationClip AnimT;
	public AnimationClip AnimY;
	public AnimationClip AnimU;
	
	public float Value;
	

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		
		// GetKey is true on every frame the key is held, while GetKeyDown is true only on the
		// frame it is pressed.
		if(Input.GetKey(KeyCode.R)){
			animation.CrossFade( AnimR.name, Value);
				StartCoroutine(IdleUp());
			}
		if(Input.GetKeyDown(KeyCode.T)){
			animation.CrossFade( AnimT.name, Value);
				StartCoroutine(IdleDown());
			}
		
		if(Input.GetKey(KeyCode.Y)){
			animation.CrossFade( AnimY.name, Value);
				StartCoroutine(IdleDown());
			}

		if(Input.GetKeyDown(KeyCode.U)){
			animation.CrossFade( AnimU.name, Value);
				StartCoroutine(IdleUp());
			}
		}
		
		IEnumerator IdleDown()
    {
		while (animation.isPlaying){
       yield return null;
			
		}
		animation.CrossFade( AnimY.name, Value);
	}
	
		IEnumerator IdleUp()
    {
		while (animation.isPlaying){
       yield return null;
			
		}
		animation.CrossFade( AnimU.name, Value);
	}
}
