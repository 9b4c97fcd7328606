/*
 * Base class for store handlers. It keeps the list of purchasable items, exposes events for
 * verify, success, failure and initialization, and opens the verify, success and failure dialogs.
 * Subclasses override ConnectToMarket, PurchaseItem and ConsumeItem, and call the protected
 * helpers to raise the events. Init must run before any items are added, because it creates the
 * lists. The verify dialog opened by VerifyPurchase is kept so that the success or error dialog
 * can close it before opening.
 */
using System.Collections;
using UnityEngine;

public class PurchaseHandler : GameLogObject {
    public bool storeInitialized = false;
    public string partOfSomething = string.Empty;
    public string store_backend = string.Empty;

    /// <summary>
    /// Holds PurchaseItem objects that are unique by productId, and stays null until Init runs.
    /// </summary>
    protected ArrayList purchaseItems;
    protected ArrayList purchaseHistory;
    private PurchaseVerifyDialogScript verifyDialogScript;

    public delegate void PurchaseEvent(PurchaseItem item);
    
    public event PurchaseEvent purchaseVerify;
    public event PurchaseEvent purchaseSuccessfull;
    public event PurchaseEvent purchaseFailed;
    
    public delegate void PurchaseInitReady();

    public event PurchaseInitReady purchaseInitialized;

    public PurchaseHandler() {
    }

    public virtual void Init() {
        purchaseItems = new ArrayList();
        purchaseHistory = new ArrayList();
    }

    public virtual void ConnectToMarket() {
    }

    public ArrayList GetPurchaseItems()
    {
        return purchaseItems;
    }

    public virtual void PurchaseDialogClosed() {
    }

    /// <summary>
    /// Searches the list for the same product id and adds the new item only when none matches, so
    /// the first copy of a product is the one kept.
    /// </summary>
    public void AddPurchaseItem(PurchaseItem item)
    {
        PurchaseItem tempItem = null;
        foreach (PurchaseItem purchaseItem in purchaseItems)
        {
            if (purchaseItem.productId == item.productId)
            {
                tempItem = purchaseItem;
                break;
            }
        }

        if (tempItem == null)
        {
            purchaseItems.Add(item);
        }
    }

    public virtual void PurchaseItem(PurchaseItem item) {
    }
    public virtual void ConsumeItem(string productId) {
    }

    /// <summary>
    /// Returns the first item whose productId equals id, or null when nothing matches or the list
    /// is empty or not yet created.
    /// </summary>
    public PurchaseItem GetItemByProductId(string id)
    {
        PurchaseItem thisItem = null;

        if (purchaseItems != null && purchaseItems.Count > 0)
        {
            foreach (PurchaseItem item in purchaseItems)
            {
                if (id == item.productId)
                {
                    thisItem = item;
                    break;
                }
            }
        }
        return thisItem;
    }

    /// <summary>
    /// Works like GetItemByProductId but matches on amount, so when several items share an amount
    /// the earliest one in the list is returned.
    /// </summary>
    public PurchaseItem GetItemByAmount(int amount) {
        PurchaseItem thisItem = null;

        if (purchaseItems != null && purchaseItems.Count > 0) {
            foreach (PurchaseItem item in purchaseItems) {
                if (amount == item.amount) {
                    thisItem = item;
                    break;
                }
            }
        }
        return thisItem;
    }

    protected void VerifyPurchase(PurchaseItem item) {
        UIManager uiManager = GameEngine.Instance().uiManager;
        verifyDialogScript = uiManager.LaunchPurchaseVerifyDialog();
        verifyDialogScript.titleLabel.text = Language.Get("%%TITLE_PURCHASE_VERIFY");
        // The localized text is used as a format string, and the item's amount fills its format
        // slot after the leading plus sign.
        verifyDialogScript.productLabel.text = string.Format("+" + Language.Get("%%PURCHASE_SUCCESS_ITEM"), item.amount);
        verifyDialogScript.descriptionLabel.text = Language.Get("%%PURCHASE_VERIFY_DESCR");
        if (purchaseVerify != null) {
            purchaseVerify(item);
        }
    }

    protected void PurchaseSuccess(PurchaseItem item)
    {
        // Player data is requested before any listeners of the success event are notified.
        GameEngine.Instance().GetPlayerData(false);
        if (purchaseSuccessfull != null)
        {
            purchaseSuccessfull(item);
        }
    }

    protected void PurchaseFailed(PurchaseItem item)
    {
        if (purchaseFailed != null)
        {
            purchaseFailed(item);
        }
    }

    protected void PurchaseInitialized() {
        if (purchaseInitialized != null) {
            purchaseInitialized();
        }
    }

    /// <summary>
    /// Closes any open verify dialog first, so only the failure dialog is left on screen. The
    /// contact description is shown only when a contact string is given, and an empty contact
    /// clears it.
    /// </summary>
    public void LaunchErrorDialog(string error, string productId, uint serverTime, string contact = "") {
        UIManager uiManager = GameEngine.Instance().uiManager;
        CloseVerifyDialog();
        PurchaseFailedDialogScript dialogScript = uiManager.LaunchPurchaseFailedDialog();
        dialogScript.descriptionLabel.text = error;
        dialogScript.titleLabel.text = Language.Get("%%TITLE_PURCHASE_FAILED");
        if (contact != string.Empty) {
            dialogScript.contactDescription.text = Language.Get("%%PURCHASE_CONTACT");
        }
        else {
            dialogScript.contactDescription.text = string.Empty;
        }

        dialogScript.error = error;
        dialogScript.serverTime = serverTime;
        dialogScript.contactLabel.text = contact;
    }

    public void LaunchSuccessDialog(PurchaseItem purchasedItem) {
        UIManager uiManager = GameEngine.Instance().uiManager;
        // Like the error dialog, this removes the verify dialog before showing the result.
        CloseVerifyDialog();
        PurchaseSuccessDialogScript dialogScript = uiManager.LaunchPurchaseSuccessDialog();
        dialogScript.titleLabel.text = Language.Get("%%TITLE_PURCHASE_SUCCESS");
        dialogScript.productLabel.text = string.Format("+" + Language.Get("%%PURCHASE_SUCCESS_ITEM"), purchasedItem.amount);
        dialogScript.descriptionLabel.text = Language.Get("%%PURCHASE_SUCCESS_ADDED");
    }

    /// <summary>
    /// Clearing the reference makes any later close call do nothing until a new verify dialog is
    /// opened.
    /// </summary>
    private void CloseVerifyDialog() {
        if (verifyDialogScript != null) {
            LogError("PurchaseManager::CloseVerifyDialog");
            UIManager uiManager = GameEngine.Instance().uiManager;
            uiManager.RemoveGuiObject(verifyDialogScript.gameObject);
            verifyDialogScript = null;
        }
    }
}
