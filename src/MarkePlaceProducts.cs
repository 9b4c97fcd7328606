#region


#endregion

/// <summary>
/// Constains details about the production of a Markeplace of a certain level
/// </summary>
public class MarkePlaceProducts : BuildingProductionBase
{
    public override void Init()
    {
        base.Init();
    }

    public override void InitBuildingProduct(int currentLevel)
    {
        //we dont need to set table upkeep and needed resources as they are added from the Buildingsoptions.json

        int benefitsMax = GameEngine.Instance().buildingProducts.MaxBenefitsAtLevel(4, currentLevel);
        // One row per level from the current level upward; the count comes from the shared table
        // for type 4, so the list may hold fewer rows near the top level.
        benefitList = new BuildingBenefit[benefitsMax];
        ushort levelTmp = (ushort) currentLevel;
        for (int benefit_index = 0; benefit_index < benefitsMax; benefit_index++)
        {
            uint benefit = GameEngine.Instance().buildingProducts.MarketplaceAtLevel(levelTmp);
            BuildingBenefit nextBenefit = new BuildingBenefit();
            nextBenefit.level = levelTmp;
            nextBenefit.benefitValue = benefit;
            // The first row is the current level and gets its own label; later rows are labelled
            // with their level number.
            if (levelTmp == currentLevel)
            {
                nextBenefit.description = Language.Get("%%PROD_MARKETPLACE");
            }
            else
            {
                nextBenefit.description = string.Format(Language.Get("%%PROD_AT_LEVEL"), levelTmp);
            }
            // Plain number with no unit or format string, unlike the other building types.
            nextBenefit.valueDescription = string.Empty + benefit;

            benefitList[benefit_index] = nextBenefit;

            levelTmp++;
        }
    }
}
