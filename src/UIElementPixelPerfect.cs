/*
 * Each LateUpdate truncates local x and y toward zero, e.g. 10.7 becomes 10.
 */
using UnityEngine;

public class UIElementPixelPerfect : MonoBehaviour 
{
	void LateUpdate() 
	{
		short y = (short)transform.localPosition.y;
		short x = (short)transform.localPosition.x;

		transform.localPosition = new Vector3(x, y, transform.localPosition.z);
	}
}
