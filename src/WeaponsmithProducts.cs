/// <summary>
/// Constains details about the production of a Weaponsmith of a certain level
/// </summary>
public class WeaponsmithProducts : BuildingProductionBase
{
    public override void Init()
    {
        base.Init();
    }

    public override void InitBuildingProduct(int currentLevel)
    {
        //we dont need to set table upkeep and needed resources as they are added from the Buildingsoptions.json

        int benefitsMax = GameEngine.Instance().buildingProducts.MaxBenefitsAtLevel(6, currentLevel);
        // One row per level from the current level up, counted from the table for type 6.
        benefitList = new BuildingBenefit[benefitsMax];
        ushort levelTmp = (ushort) currentLevel;
        for (int benefit_index = 0; benefit_index < benefitsMax; benefit_index++)
        {
            uint benefit = GameEngine.Instance().buildingProducts.WeaponsmithBenefitAtLevel(levelTmp);
            BuildingBenefit nextBenefit = new BuildingBenefit();
            nextBenefit.level = levelTmp;
            nextBenefit.benefitValue = benefit;
            // The current level gets its own label; later rows show the level number.
            if (levelTmp == currentLevel)
            {
                nextBenefit.description = Language.Get("%%PROD_WEAPONSMITH_CURRENT");
            }
            else
            {
                nextBenefit.description = string.Format(Language.Get("%%PROD_AT_LEVEL"), levelTmp);
            }
            // Uses the shared smith format string for the benefit value.
            nextBenefit.valueDescription = string.Format(Language.Get("%%PROD_SMITH_VALUE"), benefit);

            benefitList[benefit_index] = nextBenefit;

            levelTmp++;
        }
    }
}
