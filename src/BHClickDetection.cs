using UnityEngine;

public class BHClickDetection : ClickObject {

    public BuildersHouseSlotDetails details;
	
	/*
     * This is the derived class, after the base class ClickObject has been completed.
     */
	// Use this for initialization
	void Start () {
		//This class is used to handles the input on the mesh. Ensure the mesh has this script attached.
	}
	
	
	/// <summary>
	/// Only an empty slot in one's own town opens the builder's house details.
	/// </summary>
	protected override void  ObjectClickedStart () 
    {
			if(!GetComponent<BuildingBehavior>().hasBuilding && GameEngine.Instance().IsMyTown())
            {
                // hasBuilding is always false here, since the check above requires it.
                details.BuildersHouseClicked(GetComponent<BuildingBehavior>().hasBuilding);
            }
		
	}
}
