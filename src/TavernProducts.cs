/*
 * Builds two parallel arrays from the shared unit attribute table, one entry per row: productList
 * for the building's product view and heroList for recruitment, so index i in either refers to the
 * same class. Column 0 gives the class id, 5 speed, 6 loot maximum, 7 gold cost and 8 food upkeep.
 */
#region


#endregion

/// <summary>
/// Constains details about the heroes that can be recruited in a Tavern
/// </summary> 
public class TavernProducts : BuildingProductionBase
{
    public HeroDetails[] heroList;

    public override void Init()
    {
        base.Init();

        // generate the unit products and details        
        GameEngineLib.SharedConstantsUnitAttributes myConstTable = new GameEngineLib.SharedConstantsUnitAttributes();
        BuildingDetails.NeededBuilding[] empty = new BuildingDetails.NeededBuilding[0];
        // Both arrays are sized by the table's first dimension; an empty table yields empty arrays
        // and no loop pass.
        productList = new BuildingProduct[myConstTable.UnitAttributes.GetLength(0)];
        ConstructionCosts.BuildingCost myCost = new ConstructionCosts.BuildingCost();
        heroList = new HeroDetails[myConstTable.UnitAttributes.GetLength(0)];
        for (int i = 0; i < myConstTable.UnitAttributes.GetLength(0); i++)
        {
            ushort classId = (ushort) myConstTable.UnitAttributes[i, 0];
            productList[i].type = classId;
            productList[i].name = definitions.HeroName(classId);
            productList[i].details = definitions.HeroDescription(classId);

            myCost.cost_gold = (ushort) myConstTable.UnitAttributes[i, 7];
            productList[i].neededResources = myCost;
            productList[i].upkeepResources = null;
            productList[i].neededBuildings = empty;

            HeroDetails hero = new HeroDetails();
            hero.heroName = definitions.HeroName(classId); 
            hero.heroSlogan = definitions.HeroDescription(classId);

            // The hero id is set equal to the class id, and the level is fixed at 1 before the
            // values below use it.
            hero.heroData.classId = (byte) myConstTable.UnitAttributes[i, 0];
            hero.heroData.heroId = hero.heroData.classId;
            hero.heroIconName = definitions.HeroIconName(hero.heroData.classId);
            hero.heroData.level = 1;
            hero.cost_gold = (ushort) (myConstTable.UnitAttributes[i, 7]*hero.heroData.level);
            hero.upkeep_food = (ushort) (myConstTable.UnitAttributes[i, 8]);
            hero.heroSpeed = (ushort) myConstTable.UnitAttributes[i, 5];
            // Hit points start at six and add two per level, giving 8 at level 1, and hitPoints
            // starts full; gold cost is column 7 times the level, so level 1 keeps the table
            // value.
            hero.heroData.hitPointsMax = (byte)(6 + hero.heroData.level*2);
            hero.heroData.hitPoints = hero.heroData.hitPointsMax;
            hero.heroLootMax = (ushort) myConstTable.UnitAttributes[i, 6];
            hero.CalculateBattlePower();
            heroList[i] = hero;
        }
    }
}
