/*
 * Store handler for browser builds that sells through an external web pay page. PurchaseItem
 * builds a signed page address carrying the login session, the server code and the player id, and
 * asks the hosting page through Application.ExternalCall to open it. Results come from the game
 * server: ConnectToMarket and PurchaseDialogClosed each send a verify request with empty order
 * fields. The reply reaches ConsumeItem carrying a total amount instead of a product id, and that
 * amount is matched to an item.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class WebPurchaseHandler : PurchaseHandler
{
    private string projectId = "YOUR_PROJECT_ID";
    
    private bool purchasing;

    public WebPurchaseHandler() {
    }

    public override void Init() {
        // Once ConnectToMarket has set the flag, a later Init leaves the existing lists and
        // backend name untouched.
        if (storeInitialized == false) {
            base.Init();
            store_backend = "xsolla";
        }
    }

    public override void ConnectToMarket() {
        if(storeInitialized == false) {
            storeInitialized = true;
        }
        // The initialized event is raised on every call, even when the store is already
        // initialized, so the store list rebuilds each time.
        PurchaseInitialized();
        GameEngine gameEngine = GameEngine.Instance();
        gameEngine.Server().PurchaseVerify(gameEngine.PlayerId(), store_backend, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
    }

    public override void PurchaseItem(PurchaseItem item) {
        string login = GameEngine.Instance().Server().loginServerSessionID;
        string code = GameEngine.Instance().currentServerCode;
        string id = string.Empty + GameEngine.Instance().PlayerId();
        string theme = "115"; // viking theme
        string apiKey = "YOUR_API_KEY";
        string url = "https://secure.xsolla.com/paystation2/?";
        url += "marketplace=paydesk";
        url += "&project=" + projectId;
        url += "&theme=" + theme;
        // The signature is the MD5 hex digest of the parameter names and values joined in a fixed
        // order with no separators and followed by the API key, and the query then repeats those
        // same values.
        url += "&sign=" + CreateHash(
                "project=" + projectId +
                "theme=" + theme +
                "v1=" + login +
                "v2=" + code +
                "v3=" + id +
                apiKey);
        url += "&v1=" + login;
        url += "&v2=" + code;
        url += "&v3=" + id;
        url += "&hidden=v1,v2,v3";
        url += "&pid=26";

        // Marks a purchase as in progress, so closing the store panel sends a verify request.
        purchasing = true;
        // Open xsolla web purchase
        Application.ExternalCall("openXsollaPayStation", url);
    }

    /// <summary>
    /// Joins the decimal value of each UTF-8 byte with no separators, so "AB" becomes "6566".
    /// </summary>
    private string ToUtf8(string input) {
        byte[] bytes = Encoding.UTF8.GetBytes(input);
        
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        for (int i = 0; i < bytes.Length; i++) {
            builder.Append(bytes[i].ToString());
        }
        Debug.Log("Converted: " + input + " to: " + builder.ToString());
        return builder.ToString();
    }

    /// <summary>
    /// Returns the MD5 digest of the UTF-8 input as 32 lowercase hex characters, two per byte.
    /// </summary>
    private string CreateHash(string input) {
        Debug.Log("Creating hash");
        MD5 md5 = MD5.Create();
        byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++) {
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }
    
    public override void PurchaseDialogClosed() {
        Log("Web purchase - Purchase dialog closed");
        // Only the first close after a purchase sends a verify request, because the flag is
        // cleared before sending.
        if (purchasing) {
            purchasing = false;
            GameEngine gameEngine = GameEngine.Instance();
            gameEngine.Server().PurchaseVerify(gameEngine.PlayerId(), store_backend, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Here the argument is a total amount, not a product id. Text that cannot be parsed logs an
    /// error, and a zero or negative amount does nothing.
    /// </summary>
    public override void ConsumeItem(string totalAmount) {
        Log("Web purchase - Purchase verified: " + totalAmount);
        int thisAmount = 0;
        bool parseOk = int.TryParse(totalAmount, out thisAmount);
        if (thisAmount > 0) {
            // An exact match on amount counts as a single item purchase.
            PurchaseItem item = GetItemByAmount(thisAmount);
            if (item != null) {
                PurchaseSuccess(item);
                LaunchSuccessDialog(item);
                GA_WarCaster.DesignEvent("Purchase:" + item.productId); // For all purchases
                GA_WarCaster.BusinessEvent("PurchaseBE", "EUR", item.priceInCents);  // For specific item IAP
            }
            else {
                // Possibly multiple items purchased
                int itemsCount = thisAmount/50;
                // With no exact match, the item with amount 50 is reused and its stored amount is
                // replaced by the total, and one analytics pair is sent for each whole 50. For
                // example, a total of 120 sends two pairs.
                item = GetItemByAmount(50);
                item.amount = thisAmount;
                PurchaseSuccess(item);
                LaunchSuccessDialog(item);
                for (int i = 0; i < itemsCount; i += 1) {
                    GA_WarCaster.DesignEvent("Purchase:" + item.productId); // For all purchases
                    GA_WarCaster.BusinessEvent("PurchaseBE", "EUR", item.priceInCents);  // For specific item IAP
                }
            }
        }else if (!parseOk) {
            Debug.LogError("Web purchase - Unable to consume item: " + totalAmount);
        }
    }
}
