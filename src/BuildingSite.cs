/*
 * Keeps a fixed table of 15 slot poses, 9 building sites followed by 6 wall sites.
 * InitBuildingSite creates one copy of buildingSlotPrefab per row and tags each copy with its row
 * index as the block id.
 */
using UnityEngine;

public class BuildingSite 
{
	public short [,]       BuildingSlotArray = {
		// building sites
		//     X   Y     Z   rX   rY  rZ
		{    0, 15,   0,   0,   0,  0}, // 0
		{   10, 15, -25,   0,  90,  0}, // 1
		{  -20, 15, -20,   0,   0,  0}, // 2
		{   30, 15, -15,   0, 147,  0}, // 3
		{   35, 15,  10,   0,   0,  0}, // 4
		{    0, 15,  30,   0, 180,  0}, // 5
		{  -30, 15,  15,   0,   0,  0}, // 6
		{   20, 15,  15,   0,   0,  0}, // 7
		{  -35, 15,  -5,   0,   0,  0}, // 8
        // wall sites
        {  -65,  20, -65,   0, 270, 0}, // 9
        {  -75,  20, -85,   0, 270, 0}, // 10
        {  -55,  20, -85,   0, 270, 0}, // 11
        { -110,  20, -55,   0, 270, 0}, // 12
        { -115,  15,  80,   0, 270, 0}, // 13
        {  -97,  15,  70,   0, 270, 0}, // 14
	};
	
	public GameObject buildingSlotPrefab;
	
	public GameObject [] InitBuildingSite(Quaternion baseRotation) 
	{
		// The array has one entry per table row.
		GameObject [] buildingsites = new GameObject[BuildingSlotArray.GetLength(0)];
		
		for (int i = 0; i < BuildingSlotArray.GetLength(0); i++)
		{
			Vector3 newVect = new Vector3(BuildingSlotArray[i,0], BuildingSlotArray[i,1], BuildingSlotArray[i,2]);
			
			// The rX, rY and rZ columns are Euler angles in degrees.
			Quaternion sitecrot = Quaternion.Euler(BuildingSlotArray[i,3], BuildingSlotArray[i,4], BuildingSlotArray[i,5]);
			
			buildingsites[i] = Object.Instantiate(buildingSlotPrefab, newVect, sitecrot) as GameObject;
			// The row index becomes the block id, so the order of rows fixes block numbering. The
			// prefab needs a BuildingBehavior component.
			buildingsites[i].GetComponent<BuildingBehavior>().blockIdNumber = i;
		}
		return buildingsites;
	}
}
