/// <summary>
/// Farmer's house with no required buildings and farmer's house production data.
/// </summary>
public class FarmersHouseDetails : BuildingDetails
{
	public FarmersHouseDetails()
		:base()
	{
	}

	private void Awake()
	{
		this.Init();
		this.neededBuildings = new NeededBuilding[0];
		this.productions = new FarmersHouseProducts();
		this.productions.Init();
	}
}
