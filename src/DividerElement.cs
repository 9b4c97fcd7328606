/*
 * Holds the sprite, points label and level number of one divider marker in the forge grid.
 */
using UnityEngine;

public class DividerElement : MonoBehaviour
{
	public UISprite 		divider	= null;
	public UILabel			points	= null;
	public int				dividerLevel  = 0;
}
