/// <summary>
/// Constains details about the production of a Sawmill of a certain level
/// </summary>
public class SawmillProducts : BuildingProductionBase
{
    public override void Init()
    {
        base.Init();
    }

    public override void InitBuildingProduct(int currentLevel)
    {
        //we dont need to set table upkeep and needed resources as they are added from the Buildingsoptions.json

        int benefitsMax = GameEngine.Instance().buildingProducts.MaxBenefitsAtLevel(11, currentLevel);
        // Fills benefitList from the shared resource routine using the count for type 11; the rows
        // are then relabelled here.
        CalculateResourceBenefit(benefitsMax, currentLevel, false);
        for (int i = 0; i < benefitList.Length; i++)
        {
            // The row matching the current level gets the current lumber label; others show their
            // level.
            if (benefitList[i].level == currentLevel)
            {
                benefitList[i].description = Language.Get("%%PROD_LUMBER_CURRENT");
            }
            else
            {
                benefitList[i].description = string.Format(Language.Get("%%PROD_AT_LEVEL"), benefitList[i].level);
            }
            // Value is shown as an hourly rate, e.g. 120 becomes "120/h".
            benefitList[i].valueDescription = benefitList[i].benefitValue + "/h";
        }
    }
}
