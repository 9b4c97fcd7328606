using UnityEngine;

public class BuildingElementScript : ButtonInitScript
{
	public ButtonInitScript buildButton;
	public UILabel buildingNameLabel;
	
	// Use this for initialization
	void Start () 
	{
	}
}
