/*
 * Simulates a store without any market connection. ConnectToMarket makes up prices and reports the
 * store as ready. PurchaseItem opens the verify dialog and counts ticks of the game clock, and
 * after ten seconds it sends a verification request with fixed dummy order data to the game
 * server. The server's verify reply comes back through PurchaseEngine to ConsumeItem, which raises
 * the success event and shows the success dialog.
 */
using UnityEngine;

public class DummyPurchaseHandler : PurchaseHandler {
    private PurchaseItem itemVerifying;
    /// <summary>
    /// Counts OneSecChanged ticks since the current purchase started, and PurchaseItem resets it to
    /// zero.
    /// </summary>
    private ushort verifyTimeElapsed = 0;
    private ushort waitInSeconds = 10;

    public DummyPurchaseHandler() {
    }

    public override void Init() {
        LogError("DummyPurchaseHandler::Init");
        base.Init();
        // Sent as the store backend name in every PurchaseVerify call this handler makes.
        store_backend = "dummy_ok";
    }

    public override void ConnectToMarket() {
        foreach (PurchaseItem purchaseItem in purchaseItems) {
            // For example, an item with amount 100 gets the price label "xx_100€".
            purchaseItem.price = "xx_" + purchaseItem.amount + "€";
        }
        InitReady();
    }

    public override void PurchaseItem(PurchaseItem item) {
        LogError("Purchased item " + item.productId);
        // CreatePurchaseVerifyDialog - Show wait circle and start counter
        // Loop every 1s for verification
        // - Check the game server for verification. Server polls from Google and flips the bit when verified
        // - If verified, move item over to player inventory and show PurchaseSuccessDialog
        // - If not verified, show a timeout dialog, which has error message that contact support if problem persists
        
        GameEngine gameEngine = GameEngine.Instance();
        VerifyPurchase(item); // Launches PurchaseVerifyDialogScript

        // Start timer for verifying
        itemVerifying = item;
        verifyTimeElapsed = 0;
        // The counter is reset before subscribing, so the first tick counts as one elapsed second.
        gameEngine.GameTime().OneSecChanged += WaitForVerify;
    }

    private void WaitForVerify() {
        verifyTimeElapsed += 1;
        // With waitInSeconds at 10, the server check runs on the tenth tick, and it unsubscribes
        // first so the check is sent only once for this purchase.
        if (verifyTimeElapsed >= waitInSeconds) {
            // Check server for examination
            GameEngine gameEngine = GameEngine.Instance();
            gameEngine.GameTime().OneSecChanged -= WaitForVerify;
            gameEngine.Server().PurchaseVerify(gameEngine.PlayerId(), store_backend, "dummyOrderId", itemVerifying.productId, "dummyTime", "dummyState", gameEngine.PlayerId().ToString(),"dummyToken");
        }
    }

    public override void ConsumeItem(string productId) {
        PurchaseItem item = GetItemByProductId(productId);
        if (item != null) {
            PurchaseSuccess(item);
            LaunchSuccessDialog(item);
        }
    }

    private void InitReady() {
        PurchaseInitialized();
    }
}
