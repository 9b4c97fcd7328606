/*
 * Each frame, truncates every child building card's local x toward zero to a whole number, for
 * example 12.7 to 12, so the grid panel clips cards cleanly.
 */
using UnityEngine;

public class GridPixelPerfect : MonoBehaviour
{
	void LateUpdate ()
	{
		BuildingCardScript[] cards = GetComponentsInChildren<BuildingCardScript>();
		
		// Fix snap so the gridpanel clips cards properly
		foreach (BuildingCardScript card in cards)
		{
			Transform child = card.transform;
			short xPos = (short)child.localPosition.x;
			card.transform.localPosition = new Vector3(xPos, child.localPosition.y, child.localPosition.z);
		}
	}
}
