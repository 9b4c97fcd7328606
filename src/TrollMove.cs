/*
 * Moves the troll object along a path that starts at its current position and passes through each
 * child of this object. The children are shuffled when israndom is set and kept in child order
 * otherwise. A pass takes 60 seconds, isLooping picks the iTween loop type, and the completion
 * callback re-enters OnComplete to build and start a new path.
 */
using UnityEngine;
using System.Collections;

public class TrollMove : MonoBehaviour {
	
	public GameObject troll; 
	
	public bool israndom = true;
	
	public bool isLooping = true;
	
	// Use this for initialization
	void Start () {
		OnComplete();
	}
	
	void OnComplete () {
		// randomize path order
		Transform[] m = new Transform[transform.childCount + 1];
		if(israndom)
		{
			ArrayList arrayList = new ArrayList();
			for (int i = 0; i < transform.childCount; i++) 
			{
				arrayList.Add( transform.GetChild( i )); 
			}
			int element = 1;
			m[0] = troll.transform;
			while(arrayList.Count > 0)
			{
				int random = Random.Range(0, arrayList.Count - 1);
				m[element] = (Transform)arrayList[random];
				arrayList.RemoveAt(random);
				element++;
			}
		}
		else
		{
			m[0] =troll.transform;
			for (int i = 0; i < transform.childCount; i++) 
			{
				m[i + 1] =transform.GetChild( i ); 
			}
			
		}
		
		// The loop type defaults to loop. Clearing isLooping makes each pass stop at its end,
		// after which OnComplete builds a fresh path.
		iTween.LoopType looptype = iTween.LoopType.loop;
		if(!isLooping) looptype = iTween.LoopType.none;
		
		
		iTween.MoveTo(troll,iTween.Hash("path",m,"movetopath",true, "time",60,"orienttopath",true,"looptype",looptype,"easetype",iTween.EaseType.linear,
			"lookahead",.01f,"looktime",.2f,"axis","y",
			"oncomplete","OnComplete",
			"oncompletetarget",gameObject
		));
	
	}

	void Update () {
	
	}
}
