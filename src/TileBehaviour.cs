/*
 * Base for clickable map tiles, holding each tile's grid coordinates.
 */
using UnityEngine;

public class TileBehaviour : ClickObject
{
	public ushort locationX;
	public ushort locationY;
	
	void Start ()
	{
		
	}
}
