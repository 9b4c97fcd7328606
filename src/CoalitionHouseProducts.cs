/*
 * Builds three benefit rows for the coalition house at the current level and the next two. Each
 * row's numeric value comes from BuildersHouseAtLevel, while its value text is always formatted
 * with the fixed number 20.
 */
using UnityEngine;

public class CoalitionHouseProducts : BuildingProductionBase
{
	public CoalitionHouseProducts()
		:base()
	{
	}

	public override void Init ()
	{
		base.Init();
	}

	public override void InitBuildingProduct(int currentLevel)
	{
		this.benefitList = new BuildingBenefit[3];
		ushort level = (ushort)currentLevel;
		for(int i=0; i<3; ++i)
		{
			uint currentBenefit = GameEngine.Instance().buildingProducts.BuildersHouseAtLevel(level);
			BuildingBenefit benefit = new BuildingBenefit();
			benefit.level = level;
			benefit.benefitValue = currentBenefit;
			if(level == currentLevel)
			{
				benefit.description = Language.Get("%%PROD_COALITION_HOUSE");
			}
			else
			{
				benefit.description = string.Format(Language.Get("%%PROD_AT_LEVEL"), level);
			}
			benefit.valueDescription = string.Format(Language.Get("%%PROD_COALITION_HOUSE_VALUE"), 20);
			this.benefitList[i] = benefit;
			++level;
		}
	}

}
