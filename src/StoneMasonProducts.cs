/// <summary>
/// Constains details about the production of a StoneMason of a certain level
/// </summary>
public class StoneMasonProducts : BuildingProductionBase
{
    public override void Init()
    {
        base.Init();
    }

    public override void InitBuildingProduct(int currentLevel)
    {
        //we dont need to set table upkeep and needed resources as they are added from the Buildingsoptions.json

        int benefitsMax = GameEngine.Instance().buildingProducts.MaxBenefitsAtLevel(13, currentLevel);

        // Fills benefitList from the shared resource routine using the count for type 13; the
        // labels are set below.
        CalculateResourceBenefit(benefitsMax, currentLevel, false);
        for (int i = 0; i < benefitList.Length; i++)
        {
            // The row for the current level gets the current stone label; other rows show their
            // level.
            if (benefitList[i].level == currentLevel)
            {
                benefitList[i].description = Language.Get("%%PROD_STONE_CURRENT");
            }
            else
            {
                benefitList[i].description = string.Format(Language.Get("%%PROD_AT_LEVEL"), benefitList[i].level);
            }
            // Value is shown as an hourly rate, e.g. 80 becomes "80/h".
            benefitList[i].valueDescription = benefitList[i].benefitValue + "/h";
        }
    }
}
