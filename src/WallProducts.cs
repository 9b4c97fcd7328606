/// <summary>
/// Constains details about the production of a Wall of a certain level.
/// </summary>
public class WallProducts : BuildingProductionBase
{
    public override void Init()
    {
        base.Init();
    }

    public override void InitBuildingProduct(int currentLevel)
    {
        //we dont need to set table upkeep and needed resources as they are added from the Buildingsoptions.json

        int benefitsMax = GameEngine.Instance().buildingProducts.MaxBenefitsAtLevel(9, currentLevel);
        // One row per level from the current level up; the count comes from the table for type 9.
        benefitList = new BuildingBenefit[benefitsMax];
        ushort levelTmp = (ushort) currentLevel;
        for (int benefit_index = 0; benefit_index < benefitsMax; benefit_index++)
        {
            uint benefit = GameEngine.Instance().buildingProducts.WallAtLevel(levelTmp);
            BuildingBenefit nextBenefit = new BuildingBenefit();
            nextBenefit.level = levelTmp;
            nextBenefit.benefitValue = benefit;
            // The current level gets its own label; later rows are labelled by level number.
            if (levelTmp == currentLevel)
            {
                nextBenefit.description = Language.Get("%%PROD_WALL_CURRENT");
            }
            else
            {
                nextBenefit.description = string.Format(Language.Get("%%PROD_AT_LEVEL"), levelTmp);
            }
            // Value is shown through the wall format string with the benefit as argument.
            nextBenefit.valueDescription = string.Format(Language.Get("%%PROD_WALL_VALUE"), benefit);

            benefitList[benefit_index] = nextBenefit;

            levelTmp++;
        }
    }
}
