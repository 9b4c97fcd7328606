/*
 * Builds the cache's benefit rows from the stash capacity table, labelling the current level and
 * each later one.
 */
using UnityEngine;
using System;

public class CacheProducts : BuildingProductionBase
{
    public CacheProducts() { }

    public override void Init()
    {
        base.Init();
    }

    public override void InitBuildingProduct(int currentLevel)
    {
        // The row count follows MaxBenefitsAtLevel for the stash type, so there are at most 3 rows
        // and none past the max. At level 2 the first two values are 67 and 83.
        int count = GameEngine.Instance().buildingProducts.MaxBenefitsAtLevel((int)GameEngineLib.EnumBuildingIds.STASH, currentLevel);
        benefitList = new BuildingBenefit[count];
        ushort nextLevel = (ushort)currentLevel;

        for (int index = 0; index < count; index++)
        {
            uint value = GameEngine.Instance().buildingProducts.StashAtLevel(nextLevel);
            BuildingBenefit benefit = new BuildingBenefit();
            benefit.level = nextLevel;
            benefit.benefitValue = value;

            if (nextLevel == currentLevel)
                benefit.description = Language.Get("%%PROD_STASH_CURRENT");
            else
                benefit.description = String.Format(Language.Get("%%PROD_AT_LEVEL"), nextLevel);

            benefit.valueDescription = String.Format(Language.Get("%%PROD_WAREHOUSE_VALUE"), value);
            benefitList[index] = benefit;
            nextLevel++;
        }
	}
}
