/// <summary>
/// Constains details about the production of a Wizard tower of a certain level
/// </summary>
public class WizardTowerProducts : BuildingProductionBase
{
    public override void Init()
    {
        base.Init();
    }

    public override void InitBuildingProduct(int currentLevel)
    {
        //we dont need to set table upkeep and needed resources as they are added from the Buildingsoptions.json
        //wizzard tower lvl definitions is from 1 - 3
        benefitList = new BuildingBenefit[3];
        ushort levelTmp = (ushort) currentLevel;
        for (int benefit_index = 0; benefit_index < 3; benefit_index++)
        {
            // Values above level 3 depend on what WizardTowerAtLevel returns there.
            uint benefit = GameEngine.Instance().buildingProducts.WizardTowerAtLevel(levelTmp);
            BuildingBenefit nextBenefit = new BuildingBenefit();
            nextBenefit.level = levelTmp;
            nextBenefit.benefitValue = benefit;
            if (levelTmp == currentLevel)
            {
                nextBenefit.description = Language.Get("%%PROD_WIZARD_TOWER_CURRENT");
            }
            else
            {
                nextBenefit.description = string.Format(Language.Get("%%PROD_AT_LEVEL"), levelTmp);
            }
            // Value is shown through the wizard tower format string.
            nextBenefit.valueDescription = string.Format(Language.Get("%%PROD_WIZARD_TOWER_VALUE"), benefit);

            benefitList[benefit_index] = nextBenefit;

            levelTmp++;
        }
    }
}
