/*
 * A click on the bare world map closes the world map dialog through WorldUIManager.
 */
using UnityEngine;

public class WorldMapClick: ClickObject 
{
	private ClickDetection clicked;
	
	void Awake()
	{	
		clicked = this.GetComponent<ClickDetection>();
		Log("Worldmapclick: ClickObject/ObjectClickedStart called!!");
	}
	
	protected override void ObjectClicked () 
	{
		WorldMapEngine.Instance().GetComponent<WorldUIManager>().CloseWorldMapdDialog();			
	}
	
}
