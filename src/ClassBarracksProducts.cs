/*
 * Builds the three-row benefit table that the class barracks shows for its current level and the
 * next two, reading each value from the game engine's building product tables.
 */
using UnityEngine;

public class ClassBarracksProducts : BuildingProductionBase
{
	public ClassBarracksProducts()
		:base()
	{
	}

    public override void Init()
    {
		base.Init();
    }

	public override void InitBuildingProduct(int currentLevel)
	{
		this.benefitList = new BuildingBenefit[3];
		ushort level = (ushort)currentLevel;
		for(int i=0; i<3; ++i)
		{
			// Unlike the loop counter, the lookup uses level-1, so for currentLevel 4 the rows for
			// levels 4, 5 and 6 read ClassBarrackAtLevel(3), (4) and (5).
			uint currentBenefit = GameEngine.Instance().buildingProducts.ClassBarrackAtLevel(level-1);
			BuildingBenefit benefit = new BuildingBenefit();
			benefit.level = level;
			benefit.benefitValue = currentBenefit;
			if(level == currentLevel)
			{
				benefit.description = Language.Get("%%PROD_CLASS_BARRACKS_CURRENT");
			}
			else
			{
				benefit.description = string.Format(Language.Get("%%PROD_AT_LEVEL"), level);
			}
			benefit.valueDescription = string.Format(Language.Get("%%PROD_CLASS_BARRACKS_VALUE"), currentBenefit);
			this.benefitList[i] = benefit;
			++level;
		}
	}
}
