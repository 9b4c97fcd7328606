/// <summary>
/// Mission "009" on path 0, claimable only when BuildingExists(4) holds and the trade engine lists
/// at least one item on sale.
/// </summary>
public class BuildMarketMission : MissionBase
{
	public BuildMarketMission()
	{	
		mission_path = 0;
		mission_id = 9;
		mission_fullid = "009";
		
		InitMission();
	}
	
	public override bool ReadyToClaim()
	{
		bool foundItem = false;
		TradeEngine tradeEngine = GameEngine.Instance().TradeEngine();
		foundItem = (tradeEngine.ItemsOnSale().Count > 0);
		return BuildingExists(4) && foundItem;
	}
}
