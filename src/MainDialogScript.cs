using UnityEngine;

public class MainDialogScript : GameBaseObject
{
	public UISlicedSprite background;
	public GameObject elementTable;
	
	// Use this for initialization
	void Start () 
	{
		float scaleX = background.transform.localScale.x; // originalni velicina
		float scaleY = background.transform.localScale.y; // originalni visina

		float newWidth =  Screen.width/2; // 320, tj polovina mobilca bez menija
		float newHeight = Screen.height - 100;
		
		background.transform.localScale = new Vector3(newWidth, newHeight, 0);
		
		UISlicedSprite[] backgroundSprites = elementTable.GetComponentsInChildren<UISlicedSprite>();
		UILabel[] labels = elementTable.transform.parent.GetComponentsInChildren<UILabel>();

		float xRescale = newWidth/scaleX;
		float yRescale = newHeight/scaleY;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}	
}
