/*
 * Fills the benefit table for engine product type 12 through the base CalculateResourceBenefit,
 * then labels each row. The current level gets its own text, other rows the level-format text, and
 * values show as an hourly amount.
 */
using GameEngineLib;

public class BlacksmithProducts : BuildingProductionBase {
    public BlacksmithProducts() {
    }
	public override void Init()
	{
        base.Init();
     } 
	public override void InitBuildingProduct(int currentLevel)
	{
        int benefits = GameEngine.Instance().buildingProducts.MaxBenefitsAtLevel(12, currentLevel);
        CalculateResourceBenefit(benefits, currentLevel, false);
        for (int i=0; i<benefitList.Length; i++) {
            if (benefitList[i].level==currentLevel) {
                benefitList[i].description = Language.Get("%%PROD_IRON_CURRENT");
            } else {
                benefitList[i].description = string.Format(Language.Get("%%PROD_AT_LEVEL"), benefitList[i].level);
            }
            // Example: a benefitValue of 120 displays as "120/h".
            benefitList[i].valueDescription = benefitList[i].benefitValue+"/h";
        }
	}
}
