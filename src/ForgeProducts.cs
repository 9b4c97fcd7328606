/// <summary>
/// Forge production data with no products or benefits beyond base initialisation.
/// </summary>
public class ForgeProducts : BuildingProductionBase
{
	public ForgeProducts()
		:base()
	{
	}

	public override void Init ()
	{
		base.Init();
	}
}
