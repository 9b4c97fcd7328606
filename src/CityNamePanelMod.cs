/*
 * Sizes a city name panel's UIStretch to 1.1 by 1.5 of its label once the label has text, and
 * keeps it at zero size while the text is empty.
 */
using System;
using UnityEngine;

public class CityNamePanelMod : GameBaseObject
{
	private UIStretch myStretch;
	private Vector2 relativeS;
	private bool dontModify = false;
	
	void Start () 
	{
		myStretch = gameObject.GetComponent<UIStretch>();
		relativeS = new Vector2(1.1f, 1.5f);
	}
	
	// Update is called once per frame
	void Update () 
	{
		try
		{
			if(myStretch != null && !dontModify)
			{
				UILabel labelT = myStretch.widgetContainer as UILabel;
				if(labelT != null)
				{
					if(labelT.text != string.Empty)
					{
						myStretch.relativeSize = relativeS;
						// Once set, the size is never recomputed, even if the text later changes
						// or empties.
						dontModify = true;
					}
					else
					{
						myStretch.relativeSize = Vector2.zero;	
					}		
				}
			}
		}
		catch(Exception e)
		{
			// Any exception collapses the panel to zero size.
			LogError("CityNamePanelMod - " + e.ToString());
			myStretch.relativeSize = Vector2.zero;
		}
	}
}
