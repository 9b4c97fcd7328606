public class FarmersHouseProducts : BuildingProductionBase
{
	public FarmersHouseProducts()
		:base()
	{
	}

	public override void Init ()
	{
		base.Init();
	}

	public override void InitBuildingProduct (int currentLevel)
	{
		// The current level's production is the starting point for the next levels' figures.
		int initialBenefit = GameEngine.Instance().buildingProducts.MaxBenefitsAtLevel((int)BuildingType.Farm, currentLevel);
		
		//finds out what will be the benefit to generated for next three levels
		CalculateResourceBenefit(initialBenefit, currentLevel, true);

		//changes benefit name for current description
		for(int i=0; i<this.benefitList.Length; ++i)
		{
			if(this.benefitList[i].level == currentLevel)
			{
				this.benefitList[i].description = Language.Get("%%PROD_FOOD_CURRENT_PROD");
			}
			else
			{
				this.benefitList[i].description = string.Format(Language.Get("%%PROD_AT_LEVEL"), this.benefitList[i].level);
			}
			
			// Production is shown per hour, for example 120 becomes "120/h".
			this.benefitList[i].valueDescription = this.benefitList[i].benefitValue + "/h";
		}
	}
}
