/*
 * On Unity Awake, runs base Init, clears required buildings and attaches initialised
 * BlacksmithProducts; unlike ArmorsmithDetails, sets no building type.
 */
using UnityEngine;
using GameEngineLib;

public class BlacksmithDetails : BuildingDetails {
    public BlacksmithDetails() {
    }
    void Awake() {
        Init();
        neededBuildings = new NeededBuilding[0];
        productions = new BlacksmithProducts();
        productions.Init();

    }

    public override bool LaunchDialog()
    {
        Log("BlacksmithDetails::LaunchDialog");
        base.LaunchDialog();
        return true;
    }
}
