/*
 * Rounds the local Y position toward zero to a whole number and leaves X and Z as they are.
 */
using UnityEngine;

public class BaseDialogElement: GameBaseObject 
{
	public void MakePixelPerfect()
	{
		short newY = (short) transform.localPosition.y;
		Vector3 localPos = transform.localPosition;
		transform.localPosition = new Vector3(localPos.x, (float)newY, localPos.z);
	}
}
