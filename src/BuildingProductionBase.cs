/*
 * Base for per-building production data. Init finds Definitions and the town server by tag and
 * empties both lists. Subclasses override InitBuildingProduct to fill benefitList for a given
 * level. The protected helpers build benefit values either by repeated multiplication or from the
 * shared resource and maintenance tables.
 */
using UnityEngine;
using GameConstants;

public class BuildingProductionBase : GameLogObject 
{
    public struct BuildingProduct
    {
        public int type;
        public string name;
        public string details;
        public ConstructionCosts.BuildingCost neededResources;
        public ConstructionCosts.BuildingCost upkeepResources;
        public BuildingDetails.NeededBuilding[] neededBuildings;
        public bool enabled;
    }

    public struct BuildingBenefit
    {
        public ushort level;
        public string description;
        public uint benefitValue;
        public string valueDescription;
    }

    public BuildingProduct[] productList;
    public BuildingBenefit[] benefitList;

    protected Definitions definitions;
    protected TownGameServer townServer;
    

    public BuildingProductionBase() { }

    public virtual void Init()
    {
        // Unlike BuildingDetails.Init, there are no null checks here, so both tagged objects must
        // exist before this runs.
        definitions = GameObject.FindGameObjectWithTag(ObjectTags.GameEngineTag).GetComponent<Definitions>();
        townServer = GameObject.FindGameObjectWithTag(ObjectTags.LandScapeTag).GetComponent<TownGameServer>();

        productList = new BuildingProduct[0];
        benefitList = new BuildingBenefit[0];
    }

    public virtual void InitBuildingProduct(int currentLevel)
    {
        benefitList = new BuildingBenefit[0];
    }

    /// <summary>
    /// Returns benefit times multiplier to the power of currentLevel minus 1, and benefit unchanged
    /// at levels 0 and 1. For example, benefit 10 with multiplier 1.5 at level 3 gives 22.5.
    /// </summary>
    protected float CalculateBuildingBenefits(ushort currentLevel, ushort benefit, float multiplier)
    {
        float output = benefit;
        for (int index = 2; index <= currentLevel; index++)
        {
            output *= multiplier;
        }

        return output;
    }

    /// <summary>
    /// Fills count rows starting at currentLevel, from the resource table or, when maintenance is
    /// set, from the maintenance table. Levels beyond the building's max repeat the max value.
    /// </summary>
    protected void CalculateResourceBenefit(int count, int currentLevel, bool maintenance = false)
    {        
        benefitList = new BuildingBenefit[count];

        ushort base_level = 6;
        int multiplier = 116;
        float base_production_multiplier = multiplier /100.0f;
        LogWarning("Mutliplier: " + base_production_multiplier);
        ushort nextLevel = (ushort)currentLevel;

        for (int index = 0; index < count; index++)
        {
            ushort value = 0;
            if (!maintenance)
                value = GameEngine.Instance().buildingProducts.ResourceProductionAtLevel(nextLevel);
            else
                value = GameEngine.Instance().buildingProducts.MaintenanceProductionAtLevel(nextLevel);

            BuildingBenefit benefit = new BuildingBenefit();
            benefit.level = nextLevel;
            benefit.benefitValue = value;
            benefitList[index] = benefit;
            nextLevel++;
        }
    }
}
