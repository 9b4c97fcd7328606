/*
 * Forwards clicks on an empty wall slot in the player's own town to its WallSlotDetails.
 */
using UnityEngine;

public class WallClickDetection : ClickObject {
	
	public WallSlotDetails details;
	
	void Start()
	{
		
	}
	
	protected override void ObjectClickedStart () {		
		if(!GetComponent<BuildingBehavior>().hasBuilding && GameEngine.Instance().IsMyTown()) {
			details.WallClicked(GetComponent<BuildingBehavior>().hasBuilding);
		}
		
	}
}
