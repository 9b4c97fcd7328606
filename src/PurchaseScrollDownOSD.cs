/*
 * Store panel that slides down to show and slides up to hide, listing one buy row for each
 * purchase item. On start it gets the shared purchase handler, subscribes to its events and hides
 * itself. Rows are built when the handler reports that it is initialized, or at once if items
 * already exist. Show and HideDetails set a target one background X-scale away and a move status,
 * and Update moves the panel at scrollSpeed until it reaches the target within half a unit. When a
 * hide finishes, the panel deactivates, tells the handler the dialog closed and restores the
 * countdown display.
 */
using UnityEngine;


public class PurchaseScrollDownOSD : OSD
{
    public UITable purchaseList;
    public GameObject purchaseListItem;
    public GameObject purchaseListItemWeb;

    public GameObject backgroundElement;
    public UISprite backGround;
    public float scrollSpeed = 2500.0f;

    public UILabel purchaseDescription;
    public UILabel title;

    public ButtonInitScript closeCollider;

    public enum MoveStatus
    {
        Idle,
        Hiding,
        Showing
    }

    public GlobalCountDownOSD countdownObject;
    public TopLeftHintsDialog hintsDialog;

    /// <summary>
    /// Set when a hide is requested while the panel is moving or already closed.
    /// </summary>
    private bool moveBackRequested = false;
    /// <summary>
    /// True only from the moment a show finishes until a hide finishes.
    /// </summary>
    public bool opened = false;
    /// <summary>
    /// Update reads only the Y component of the target, so the panel keeps its own X and Z.
    /// </summary>
    private Vector3 targetPosition;

    private PurchaseHandler purchaseHandler;
    public MoveStatus moveStatus = MoveStatus.Idle;

    void Start()
    {
        LogError("PurchaseScrollDownOSD - Initializing purchase list!");
        if (countdownObject == null)
        {
            // When none is assigned in the inspector, falls back to a countdown component found
            // under the parent.
            countdownObject = transform.parent.GetComponentInChildren<GlobalCountDownOSD>();
        }

        GuiCoreInit();
        gameEngine.PurchaseEngine().Init();
        purchaseHandler = gameEngine.PurchaseEngine().PurchaseHandler();
        purchaseHandler.purchaseFailed += PurchaseFailed;
        purchaseHandler.purchaseSuccessfull += PurchaseSuccess;
        purchaseHandler.purchaseInitialized += SetupPurchaseItems;

        title.text = Language.Get("%%TITLE_MOONSTONE");

        // The panel starts hidden, and Show reactivates it.
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // Unsubscribes so that the handler, which PurchaseEngine keeps, stops calling into this
        // destroyed panel.
        if (purchaseHandler != null)
        {
            purchaseHandler.purchaseFailed -= PurchaseFailed;
            purchaseHandler.purchaseSuccessfull -= PurchaseSuccess;
            purchaseHandler.purchaseInitialized -= SetupPurchaseItems;
        }
    }

    private void SetupPurchaseItems()
    {
        if (purchaseHandler == null) return;

        // Existing rows are cleared first, so a rebuild after another initialized event does not
        // duplicate them.
        CommonUtils.ClearUITable(purchaseList);

        foreach (PurchaseItem item in purchaseHandler.GetPurchaseItems())
        {
            GameObject pLi = NGUITools.AddChild(purchaseList.gameObject, purchaseListItem);
            PurchaseListItemScript itemScript = pLi.GetComponent<PurchaseListItemScript>();
            // Each row is named by its one-based listIndex.
            itemScript.gameObject.name = item.listIndex + string.Empty;
            itemScript.amountLabel.text = item.amount + string.Empty;
            itemScript.buyButton.buttonLabel.text = item.price;
            // The product id becomes the button's id string, and BuyButtonPressed receives it to
            // look the item up.
            itemScript.buyButton.buttonIdStr = item.productId;
            itemScript.buyButton.buttonClickedEventStr += BuyButtonPressed;
            // Enables the row child named Moonstone_ plus the index, for example Moonstone_2 for
            // the second item.
            itemScript.transform.FindChild("Moonstone_" + item.listIndex).gameObject.SetActive(true);
        }

        purchaseList.Reposition();
    }

    protected void BuyButtonPressed(string id)
    {
        LogError("PurchaseScrollDownOSD - Buying product " + id);
        PurchaseItem item = purchaseHandler.GetItemByProductId(id);
        if (item != null)
        {
            purchaseHandler.PurchaseItem(item);
        }
        else
        {
            Debug.LogError("Trying to buy unknown product! " + id);
        }
    }

    protected void PurchaseFailed(PurchaseItem failedItem)
    {
        LogError("PurchaseScrollDownOSD - Purchase failed with item " + failedItem.productId);
    }

    protected void PurchaseSuccess(PurchaseItem successItem)
    {
        LogError("PurchaseScrollDownOSD - Purchase success with item " + successItem.productId);
    }

    void Update()
    {
        if (moveStatus == MoveStatus.Showing)
        {
            transform.localPosition += -Vector3.up * (Time.deltaTime * scrollSpeed);
            // The panel stops once it is less than 0.5 above the target and then snaps to it. For
            // example, with a target of -400 at 60 frames per second, each step moves about 41.7
            // units, and the first frame below -399.5 snaps the panel to exactly -400.
            if (transform.localPosition.y - targetPosition.y < 0.5)
            {
                moveStatus = MoveStatus.Idle;
                transform.localPosition = new Vector3(transform.localPosition.x, targetPosition.y, transform.localPosition.z);
                opened = true;
            }
        }
        else if (moveStatus == MoveStatus.Hiding)
        {
            transform.localPosition += Vector3.up * (Time.deltaTime * scrollSpeed);
            if (targetPosition.y - transform.localPosition.y < 0.5)
            {
                moveStatus = MoveStatus.Idle;
                transform.localPosition = new Vector3(transform.localPosition.x, targetPosition.y, transform.localPosition.z);

                opened = false;
                gameObject.SetActive(false);

                // The handler is told the dialog closed only after the hide movement ends, which
                // lets the web handler check a pending purchase.
                purchaseHandler.PurchaseDialogClosed();
                // The countdown display comes back only when it has items to show.
                countdownObject.gameObject.SetActive(countdownObject.CurrentItemCount() > 0);
            }
        }
    }

    /// <summary>
    /// This is called after Web purchase has been completed
    /// </summary>
    public void HideDetails()
    {
        // A hide starts only from a panel that is fully open and idle, and any other call just
        // sets the request flag.
        if (moveStatus == MoveStatus.Idle && opened)
        {
            LogError("Purchase dialog hide details");
            moveStatus = MoveStatus.Hiding;
            // The target is the current Y plus the background's X scale, which reverses the offset
            // that Show subtracts.
            targetPosition = new Vector3(0, transform.localPosition.y + backGround.transform.localScale.x, 0);
        }
        else
        {
            moveBackRequested = true;
        }
    }

    public void Show()
    {
        // Does nothing while the panel is already open.
        if (!opened)
        {
            LogError("Purchase dialog Show details");
            gameObject.SetActive(true);
            moveStatus = MoveStatus.Showing;

            // The store may be opened before the purchase handler has been set up,
            // so make sure it is initialized here
            InitPurchaseHandler();

            // INIT MOVEMENT
            targetPosition = new Vector3(0, transform.localPosition.y - backGround.transform.localScale.x, 0);

            // Hide countdown OSD
            countdownObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Initializes puchase handler
    /// </summary>
    private void InitPurchaseHandler()
    {
        // On first use, gets the handler and subscribes to its events. If its items have already
        // arrived, the rows are built now, otherwise building waits for the initialized event.
        if (purchaseHandler == null)
        {
            gameEngine.PurchaseEngine().Init();
            purchaseHandler = gameEngine.PurchaseEngine().PurchaseHandler();
            purchaseHandler.purchaseFailed += PurchaseFailed;
            purchaseHandler.purchaseSuccessfull += PurchaseSuccess;
            if (purchaseHandler.GetPurchaseItems().Count > 0)
            {
                SetupPurchaseItems();
            }
            else
            {
                purchaseHandler.purchaseInitialized += SetupPurchaseItems;
            }
        }
        else if (purchaseList.transform.childCount == 0)
        {
            // An existing handler with an empty table rebuilds the rows, for example when the
            // panel is shown before any initialized event has filled them.
            SetupPurchaseItems();
        }
    }

    /// <summary>
    /// This will show/hide purchase dialog idlefields
    /// </summary>
    public void ShowDetails()
    {
        // Toggles the panel: an idle closed panel shows, an idle open panel hides, and a panel
        // that is moving ignores the call.
        if (moveStatus == MoveStatus.Idle && !opened)
        {
            Show();
        }
        else if (moveStatus == MoveStatus.Idle)
        {
            HideDetails();
        }
    }
}
