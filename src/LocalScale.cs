/*
 * At start, multiplies X and Y local scale by the UI manager's width and height change factors and
 * leaves Z. For example, scale 2 with factor 1.5 becomes 3.
 */
using UnityEngine;


public class LocalScale : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{

		// New scale for buttons
		UIManager uimanager = GameEngine.Instance().uiManager;
		this.transform.localScale = new Vector3(transform.localScale.x * uimanager.widthChangePercent, 
		                                        transform.localScale.y * uimanager.heightChangePercent, 
		                                        transform.localScale.z);
	}
}
