/*
 * On Unity Awake, sets building type 7, runs base Init, requires no other buildings and attaches
 * an initialised ArmorsmithProducts table.
 */
using UnityEngine;
using GameEngineLib;

public class ArmorsmithDetails : BuildingDetails {
    public ArmorsmithDetails() {
    }
    void Awake() {
        buildingType = 7;
        Init();
        neededBuildings = new NeededBuilding[0];
        productions = new ArmorsmithProducts();
        productions.Init();
    }

    public override bool LaunchDialog() {
        Log("ArmorsmithDetails::LaunchDialog");
        base.LaunchDialog();
        return true;
    }
}
