using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The app store stand-in answers unpaid: a purchase fails with the failed-purchase dialog, and a
// verified reply for it completes nothing.
public class AndroidPurchaseHandlerTests
{
	static UILabel Label(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<UILabel>();
	}

	[Fact]
	public void TheStoreAnswersUnpaid()
	{
		Engine.Reset();
		GameObject root = new GameObject("UIRoot");
		root.tag = "UIRoot";
		GameObject centerPanel = new GameObject("centerPanel");
		root.AddComponent<UIRootPanels>().centerPanel = centerPanel;

		GameObject engineObject = new GameObject("GameEngine");
		engineObject.SetActive(false);
		engineObject.AddComponent<PlayerData>();
		engineObject.AddComponent<GameTime>();
		engineObject.AddComponent<GameEngine>().versionFile = new TextAsset("1.0.0");
		engineObject.SetActive(true);

		GameObject dialog = new GameObject("purchaseFailedDialog");
		PurchaseFailedDialogScript failedScript = dialog.AddComponent<PurchaseFailedDialogScript>();
		failedScript.descriptionLabel = Label(dialog, "descriptionLabel");
		failedScript.titleLabel = Label(dialog, "titleLabel");
		failedScript.contactDescription = Label(dialog, "contactDescription");
		failedScript.contactLabel = Label(dialog, "contactLabel");
		GameObject uiObject = new GameObject("UIManager");
		uiObject.SetActive(false);
		uiObject.AddComponent<UIManager>().purchaseFailedDialog = Engine.MakePrefab(dialog);
		uiObject.SetActive(true);

		AndroidPurchaseHandler handler = new AndroidPurchaseHandler();
		handler.Init();
		PurchaseItem item = new PurchaseItem();
		item.productId = "moonstones_50";
		item.amount = 50;
		handler.AddPurchaseItem(item);
		List<string> events = new List<string>();
		handler.purchaseFailed += failed => events.Add("failed " + failed.productId);
		handler.purchaseSuccessfull += paid => events.Add("paid " + paid.productId);

		handler.PurchaseItem(item);
		handler.ConsumeItem(item.productId);

		Assert.Equal(new[] { "failed moonstones_50" }, events);
		PurchaseFailedDialogScript shown = centerPanel.GetComponentInChildren<PurchaseFailedDialogScript>();
		Assert.Equal("Store error: the purchase was not paid", shown.descriptionLabel.text);
		Assert.Empty(Engine.Exceptions);
	}
}
