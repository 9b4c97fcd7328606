/*
 * Owns the single purchase handler and routes the server's purchase replies to it. Init must run
 * before PurchaseHandler(), because the handler is created lazily from the engine and server
 * connector that Init caches. Creating the handler also asks the server for the player's purchase
 * items. The reply, passed to HandlePurchaseMessage, fills the handler's item list and starts its
 * market connection. A verify reply either consumes the product or shows a failure dialog that
 * carries the contact string.
 */
using UnityEngine;

public class PurchaseEngine : GameLogObject
{
    private PurchaseHandler purchaseHandler;
    private GameEngine gameEngine;
    private ServerConnector serverConnector;

    private string contactEmail = "support@studio.example";

    public PurchaseEngine()
    {
    }

    public void Init()
    {
        gameEngine = GameEngine.Instance();
        serverConnector = gameEngine.Server();
    }

    public PurchaseHandler PurchaseHandler() {
        return InitPurchaseHandler();
    }

    private PurchaseHandler InitPurchaseHandler()
    {
        // The handler is created only once, so later calls return the same instance with its items
        // and event subscriptions intact. Alpha releases get the dummy handler.
        if (purchaseHandler == null)
        {
            if (gameEngine.IsAlphaRelease()) {
                purchaseHandler = new DummyPurchaseHandler();
            } else {
                purchaseHandler = new AndroidPurchaseHandler();
            }
            purchaseHandler.Init();
            // Init runs before the items request, so the handler's item list already exists when
            // the reply arrives.
            serverConnector.PurchaseItemsGet(gameEngine.PlayerId());
        }
        return purchaseHandler;
    }

	public void HandlePurchaseMessage(GameEngineMsgBase msg)
	{
        switch (msg.messageId)
        {
            case 8273: {
                    var gMsg = (PlayerPurchaseItemsGetJSONMessage)msg;
                    LogError("PurchaseHandler - Purchase items response returned " + gMsg.purchaseItems.Length + " items");
                    if (gMsg.errorId == 0) {

                        for (int i = 0; i < gMsg.purchaseItems.Length; i++) {
                            PurchaseItem item = new PurchaseItem();
                            item.productId = gMsg.purchaseItems[i].productId;
                            item.amount = gMsg.purchaseItems[i].amount;
                            item.type = gMsg.purchaseItems[i].type.ToString();
                            item.expireTime = gMsg.purchaseItems[i].expires;
                            item.priceInCents = gMsg.purchaseItems[i].priceInCents;
                            // listIndex is one-based and follows the item's position in the reply,
                            // and the store list uses it to name each row and pick its icon.
                            item.listIndex = i + 1;
                            // AddPurchaseItem skips product ids that are already present, so a
                            // repeated reply does not duplicate entries.
                            purchaseHandler.AddPurchaseItem(item);
                        }
                        // The reply key is stored on the handler before ConnectToMarket runs.
                        purchaseHandler.partOfSomething = gMsg.key;
                        purchaseHandler.ConnectToMarket();
                    } else {
                        Debug.LogError("PurchaseHandler - Purchase items response returned error " + gMsg.errorId);
                        purchaseHandler.LaunchErrorDialog("Server error: " + gMsg.errorId, string.Empty, GameEngine.Instance().GameTime().GetServerTicks());
                    }
                    break;
                }
            case 8274: {
                    LogError("GameEngine::HandleMessages - MSG_PURCHASE_VERIFY_JSON_RESP, error: " + msg.errorId);
                    PlayerPurchaseVerifyJSONMessage verMsg = (PlayerPurchaseVerifyJSONMessage)msg;
                    // Error 510 is handled the same as success and consumes the product.
                    if (verMsg.errorId == 0 || verMsg.errorId == 510) {
                        purchaseHandler.ConsumeItem(verMsg.productId);
                    } else {
                        // Passing the contact string makes the failure dialog show its contact
                        // description line.
                        purchaseHandler.LaunchErrorDialog("Server error: Verification failed! " + verMsg.errorId, verMsg.productId, GameEngine.Instance().GameTime().GetServerTicks(), contactEmail);
                        Debug.LogError("PurchaseEngine - Verification failed!");
                        GA_WarCaster.DesignEvent("Purchase_verify_error:" + verMsg.productId);
                    }
                    break;
                }
        }
	}
}
