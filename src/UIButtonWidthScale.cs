/*
 * Once at start, scales local x by widthChangePercent, truncated toward zero through short.
 */
using UnityEngine;

public class UIButtonWidthScale : MonoBehaviour 
{
	void Start()
	{
		UIManager uiManager = GameEngine.Instance().uiManager;
		short offsetx = (short)(transform.localPosition.x * uiManager.widthChangePercent);
		transform.localPosition = new Vector3(offsetx, transform.localPosition.y, transform.localPosition.z);
	}
}
