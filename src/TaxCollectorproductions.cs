/// <summary>
/// Constains details about the production of a Tax collector of a certain level
/// </summary>
public class TaxCollectorproductions : BuildingProductionBase
{
    public override void Init()
    {
        base.Init();
    }

    public override void InitBuildingProduct(int currentLevel)
    {
        //we dont need to set table upkeep and needed resources as they are added from the Buildingsoptions.json

        //tax collector lvl definitions is from 1 - 3
        benefitList = new BuildingBenefit[3];
        ushort levelTmp = (ushort) currentLevel;
        for (int benefit_index = 0; benefit_index < 3; benefit_index++)
        {
            // For levels past the defined range the value depends on what TaxCollectorAtLevel
            // returns there.
            uint benefit = GameEngine.Instance().buildingProducts.TaxCollectorAtLevel(levelTmp);
            BuildingBenefit nextBenefit = new BuildingBenefit();
            nextBenefit.level = levelTmp;
            nextBenefit.benefitValue = benefit;
            if (levelTmp == currentLevel)
            {
                nextBenefit.description = Language.Get("%%PROD_TAX_COLLECTOR_CURRENT");
            }
            else
            {
                nextBenefit.description = string.Format(Language.Get("%%PROD_AT_LEVEL"), levelTmp);
            }
            // Value is shown through a localized format string with the benefit number as
            // argument.
            nextBenefit.valueDescription = string.Format(Language.Get("%%PROD_TAX_COLLECTOR_VALUE"), benefit);

            benefitList[benefit_index] = nextBenefit;

            levelTmp++;
        }
    }
}
