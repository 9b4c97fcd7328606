/// <summary>
/// Garrison production data with two empty benefit slots and one create-new-army product that has
/// no needed resources, no required buildings and a default upkeep cost.
/// </summary>
public class GarrisonProducts : BuildingProductionBase
{
	public GarrisonProducts()
		:base()
	{
	}

	public override void Init()
	{
		base.Init();
		this.benefitList = new BuildingBenefit[2];
		this.productList = new BuildingProduct[1];
		ConstructionCosts.BuildingCost cost = new ConstructionCosts.BuildingCost();
		
		BuildingDetails.NeededBuilding[] reqBuilding = new BuildingDetails.NeededBuilding[0];
		
		this.productList[0].type = 0;
		this.productList[0].name = Language.Get("%%TITLE_CREATE_NEW_ARMY");
		this.productList[0].details = string.Empty;
		this.productList[0].neededResources = null;
		this.productList[0].upkeepResources = cost;
		this.productList[0].neededBuildings = reqBuilding;
	}
}
