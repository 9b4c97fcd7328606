/*
 * Builds the builders hut benefit rows for its building dialog from the shared BuildingProducts
 * tables.
 */
using UnityEngine;
using System;

public class BuildersHouseProducts : BuildingProductionBase
{
    public BuildersHouseProducts() { }

    public override void Init ()
    {
        base.Init ();
    }

    public override void InitBuildingProduct (int currentLevel)
    {
        // There are always three rows: the current level and the next two. BuildersHouseAtLevel
        // caps the level at the hut's max, so rows past the max repeat the max value. At level 4,
        // with a high enough max, the values are 8, 10 and 12.
        benefitList = new BuildingProductionBase.BuildingBenefit[3];
		ushort nextLevel = (ushort)currentLevel;

        for (int index = 0; index < 3; index++)
        {
            uint value = GameEngine.Instance().buildingProducts.BuildersHouseAtLevel(nextLevel);

            BuildingBenefit benefit = new BuildingBenefit();
            benefit.level = nextLevel;
            benefit.benefitValue = value;
            
            if (nextLevel == currentLevel)
                benefit.description = Language.Get("%%PROD_BUILDERS_HOUSE_CURRENT");
            else
                benefit.description = String.Format(Language.Get("%%PROD_AT_LEVEL"), nextLevel);

            benefit.valueDescription = String.Format(Language.Get("%%PROD_BUILDERS_HOUSE_VALUE"), value);
            benefitList[index] = benefit;
            nextLevel++;
        }
    }
}
