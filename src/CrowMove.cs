/*
 * Moves the troll object along a path that starts at its current position and then visits each
 * child of this object. The children are taken in shuffled order when israndom is set, and in
 * child order otherwise. Each pass takes 60 seconds, and its completion callback calls OnComplete
 * again, so a new path is built and started every time a pass ends.
 */
using UnityEngine;
using System.Collections;

public class CrowMove : MonoBehaviour {
	
	public GameObject troll; 
	
	public bool israndom = true;
	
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
		
		iTween.MoveTo(troll,iTween.Hash("path",m,"movetopath",true, "time",60,"orienttopath",true,"looptype",iTween.LoopType.none,"easetype",iTween.EaseType.linear,
			"lookahead",.01f,"looktime",.2f,"axis","y",
			"oncomplete","OnComplete",
			"oncompletetarget",gameObject
		));
	
	}

	void Update () {
	
	}
}
