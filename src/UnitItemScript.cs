/*
 * Builds a grid of unit entries. AddItem clones unitForArmyPrefab under the grid, fills its
 * UnitForAttackItem with type, maximum amount and speed, records it in unitItemList and
 * repositions the grid. ClearAll empties the list and removes every grid child.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitItemScript : GameBaseObject
{
    public GameObject unitForArmyPrefab;
    public UIGrid grid;

    public List<UnitForAttackItem> unitItemList = new List<UnitForAttackItem>();
    public void Awake()
    {

    }

    public void AddItem(int type, uint maxAmount, ushort unitSpeed)
    {
        Log("UnitItemScript::AddItem - Add unit item, type: " + type + ", max amount: " + maxAmount + " speed: " + unitSpeed);
        GameObject newItem = NGUITools.AddChild(grid.gameObject, unitForArmyPrefab);
        UnitForAttackItem itemData = newItem.GetComponent<UnitForAttackItem>();
        itemData.SetValues(type, maxAmount, unitSpeed);
        unitItemList.Add(itemData);
        grid.Reposition();
    }

    public void ClearAll()
    {
        unitItemList.Clear();

        for (int i = 0; i < grid.gameObject.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(grid.gameObject.transform.GetChild(i).gameObject);
        }

        // Destroy takes effect only at the end of the frame, so detaching the children right away
        // stops the grid from still holding them when new items are added.
        grid.gameObject.transform.DetachChildren();
    }
}
