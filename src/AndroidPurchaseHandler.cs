using UnityEngine;

// Stand-in for the app store's billing service, which the Android build talks to and which is not
// rebuilt here. It answers unpaid: no purchase completes, ever, unless a test's own call sets
// billingAnswersPaid. Even then the purchase is verified by the game server before it completes.
public class AndroidPurchaseHandler : PurchaseHandler {
    /// <summary>
    /// The billing service's answer to a purchase: false, unpaid. Only a test sets it.
    /// </summary>
    public static bool billingAnswersPaid = false;

    private PurchaseItem itemVerifying;

    public AndroidPurchaseHandler() {
    }

    public override void Init() {
        base.Init();
        store_backend = "android";
    }

    public override void ConnectToMarket() {
        storeInitialized = true;
        PurchaseInitialized();
    }

    public override void PurchaseItem(PurchaseItem item) {
        LogError("AndroidPurchaseHandler::PurchaseItem " + item.productId);
        GameEngine gameEngine = GameEngine.Instance();
        if (!billingAnswersPaid) {
            PurchaseFailed(item);
            LaunchErrorDialog("Store error: the purchase was not paid", item.productId, gameEngine.GameTime().GetServerTicks());
            return;
        }

        VerifyPurchase(item);
        itemVerifying = item;
        gameEngine.Server().PurchaseVerify(gameEngine.PlayerId(), store_backend, string.Empty, item.productId, string.Empty, string.Empty, gameEngine.PlayerId().ToString(), string.Empty);
    }

    /// <summary>
    /// Called when the game server has verified a purchase; only the item sent for verification
    /// completes, once.
    /// </summary>
    public override void ConsumeItem(string productId) {
        if (itemVerifying != null && itemVerifying.productId == productId) {
            PurchaseItem item = itemVerifying;
            itemVerifying = null;
            PurchaseSuccess(item);
            LaunchSuccessDialog(item);
        }
    }
}
