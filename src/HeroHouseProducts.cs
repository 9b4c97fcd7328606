/*
 * Hero house production data. InitProducts must be called separately from Init and fills one
 * product whose type and name carry the hero id, with null resources, upkeep and required
 * buildings.
 */
using UnityEngine;

public class HeroHouseProducts : BuildingProductionBase
{
	public HeroHouseProducts()
		:base()
	{
	}

	public override void Init()
	{
		base.Init();
	}

	public void InitProducts(ushort heroId)
	{
		this.productList = new BuildingProduct[1];

		this.productList[0].type = heroId;
		this.productList[0].name = Language.Get("%%TITLE_HERO")+" "+heroId;
		this.productList[0].details = Language.Get("%%TITLE_HERO")+" "+heroId+" "+Language.Get("%%STR_DESCRIPTION");
		this.productList[0].neededResources = null;
		this.productList[0].upkeepResources = null;
		this.productList[0].neededBuildings = null;
	}
}
