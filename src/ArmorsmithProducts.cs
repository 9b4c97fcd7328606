/*
 * Builds the benefit table for engine product type 7, one row per level starting at the current
 * one. The row count and each value come from the engine's buildingProducts tables. Descriptions
 * are localized strings, and only the current level gets its own label.
 */
using GameEngineLib;

public class ArmorsmithProducts : BuildingProductionBase {
    public ArmorsmithProducts() {
    }
	public override void Init()
	{
        base.Init();
	} 
	
	public override void InitBuildingProduct(int currentLevel)
	{
        int benefits = GameEngine.Instance().buildingProducts.MaxBenefitsAtLevel(7, currentLevel);
        benefitList = new BuildingBenefit[benefits];
        ushort level = (ushort)currentLevel;
        for (int i=0; i<benefits; i++) {
            uint benefit = GameEngine.Instance().buildingProducts.ArmorsmithBenefitAtLevel(level);
            BuildingBenefit buildingBenefit = new BuildingBenefit();
            buildingBenefit.level = level;
            buildingBenefit.benefitValue = benefit;
            // Example: at currentLevel 3 with 4 benefits, rows cover levels 3, 4, 5 and 6, and
            // only the first row uses the current-level text.
            if (level==currentLevel) {
                buildingBenefit.description = Language.Get("%%PROD_ARMORSMITH_CURRENT");
            } else {
                buildingBenefit.description = string.Format(Language.Get("%%PROD_AT_LEVEL"), level);
            }
            buildingBenefit.valueDescription = string.Format(Language.Get("%%PROD_SMITH_VALUE"), benefit);
            benefitList[i] = buildingBenefit;
            level++;
        }
	}
}
