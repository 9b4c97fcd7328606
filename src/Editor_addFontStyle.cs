/*
 * Runs in edit mode and adds a UIFontStyle set to selectLabel to each child UILabel that lacks
 * one. Labels that already have a style are left unchanged. Ticking changeLabelsNow in the
 * inspector reruns the pass on the next Update and clears the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Editor_addFontStyle : MonoBehaviour {
	
	public bool changeLabelsNow = false;
	
	public UIFontStyle.LabelDetails selectLabel = UIFontStyle.LabelDetails.ParagLight;
	
	bool mStarted = true;
	
	void Start(){
		mStarted = true;
		ChangeFontDetails();
	}
	
	void Update(){
		if(changeLabelsNow == true){
			changeLabelsNow = false;
			ChangeFontDetails();
		}
	}
	
	
	
	void ChangeFontDetails(){
		
		if(!mStarted)
		{
			changeLabelsNow = true;
			return;
		}
		
		UILabel [] labels;
		labels = gameObject.GetComponentsInChildren<UILabel>();
		for(int i = 0; i < labels.Length; i++)
		{
			if (labels[i].gameObject.GetComponent<UIFontStyle>() == null)
			{
				labels[i].gameObject.AddComponent<UIFontStyle>();
				labels[i].gameObject.GetComponent<UIFontStyle>().selectLabel = selectLabel;
			}
		}
		
	}
	
}
