using UnityEngine;
using Xunit;

// Buying moonstones as a user does it, from the HUD against the server stand-in. The billing stand-in
// and the stand-in's verification answer unpaid; only this test's own calls set them to pay.
public class PurchaseJobTests : JobTest
{
	[Fact]
	public void MoonstonesAreAddedOnlyForAPaidPurchase()
	{
		StandIn.Town mine = InTownWith("una@example.org");
		Run("send GlobalResourceOSD MoonstoneClicked");
		RunUntil(() => Run("tree PurchaseScrollDownOSD/purchaseList").Contains("3 [PurchaseListItemScript]"));

		Run("click PurchaseScrollDownOSD/purchaseList/2/buyButton");
		RunUntil(() => GameObject.Find("purchaseFailedDialog(Clone)") != null);
		Assert.Equal(StandIn.World.StartMoonstones, mine.owner.virtualMoney);

		try
		{
			AndroidPurchaseHandler.billingAnswersPaid = true;
			server.World.purchasesPaid = true;
			Run("click PurchaseScrollDownOSD/purchaseList/2/buyButton");
			RunUntil(() => GameObject.Find("purchaseSuccessDialog(Clone)") != null);
		}
		finally
		{
			AndroidPurchaseHandler.billingAnswersPaid = false;
		}
		Assert.Equal(StandIn.World.StartMoonstones + 120, mine.owner.virtualMoney);
		RunUntil(() => Script<GameEngine>("GameEngine(Clone)").PlayerDetails().virtualMoney == mine.owner.virtualMoney);
		Assert.Empty(Engine.Exceptions);
	}
}
