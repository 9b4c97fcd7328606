/*
 * Runs in edit mode and paints every child UILabel with one of three preset colors chosen by
 * selectColor. Setting changeColorNow reruns the pass on the next Update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FontColorScript : MonoBehaviour {

	public enum LabelColor{Yellow, White, Black};
	
	public LabelColor selectColor;
	
	public bool changeColorNow = false;
	
	bool mStarted = false;

	//gold/yellow - 236, 206, 137
	//white - 255, 255, 255
	//black - 0, 0, 0, alphas at 255
	Color32[] labelFonts =  new Color32[]{ new Color32(236, 206, 137, 255), 
										   new Color32(255, 255, 255, 255),
										   new Color32(0, 0, 0, 255)
									    };	
	
	// Use this for initialization
	void Start () {
		mStarted = true;
		ChangeFontColors();
	}
	
	// Update is called once per frame
	void Update () {
		if(changeColorNow == true){
			changeColorNow = false;
			ChangeFontColors();
		}
	}
	
	void ChangeFontColors(){
		
		// A call made before Start only raises the flag, so the recolor waits for an Update after
		// Start.
		if(!mStarted)
		{
			changeColorNow = true;
			return;
		}
		
		UILabel [] labels;
		labels = gameObject.GetComponentsInChildren<UILabel>();
		for(int i = 0; i < labels.Length; i++)
		{
			// The enum order Yellow, White, Black indexes labelFonts, so the two must stay in the
			// same order.
			labels[i].color = labelFonts[(int)selectColor];
		}
		
	}
	
}
