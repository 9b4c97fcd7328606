/*
 * Builds the market place's details dialog: Awake fills its stats from MarkePlaceProducts, and
 * LaunchDialog adds buy, sell and activity rows whose buttons each open a sub-dialog through
 * TownUIManager. Each sub-dialog's close event goes to CloseDialog, which undoes what the
 * launchers did. Two public flags, set before LaunchDialog, steer the caravan view:
 * launchCaravanActions opens it at once, and showIncoming picks its list filter.
 */
#region

using UnityEngine;

#endregion

/// <summary>
/// Main class for showing details when a market place is clicked.
/// </summary>
public class MarketPlaceDetails : BuildingDetails
{
    /// <summary>
    /// Row prefabs cloned by AddCustomHeroElement; each clone needs a HeroDetailsElement and a
    /// ButtonInitScript somewhere beneath it.
    /// </summary>
    public GameObject marketListBuy;
    public GameObject marketListSell;
    public GameObject marketListActivity;
    
    /// <summary>
    /// Sub-dialog prefabs opened by the three rows; caravanList must also carry a
    /// CaravanActivitiesDialog.
    /// </summary>
    public GameObject globalMarketDialog;
    public GameObject sellItemDialog;
    public GameObject caravanList;
    
    /// <summary>
    /// True if the the user requested caravan list screen from the globe
    /// </summary>
    public bool launchCaravanActions = false;

    /// <summary>
    /// Needed to set the action grid to outgoing or incoming in the caravan details
    /// </summary>
    public bool showIncoming = true;
    /// <summary>
    /// Set only while LaunchDialog auto-opens the activity list, so LaunchActivitiesDialog delays
    /// moving the action grid; RepositionActionGrid clears it again.
    /// </summary>
    private bool positionOnNextUpdate = false;

    private void Awake()
    {
        // Base setup runs first; the next lines then replace the building requirements with an
        // empty array and the productions with the market place table.
        Init();
        neededBuildings = new NeededBuilding[0];
        //check level & build list
        productions = new MarkePlaceProducts();
        productions.Init();
    }

    public override bool LaunchDialog()
    {
        LogError("GarrisonDetails::LaunchDialog");

        //populate the list
        base.LaunchDialog();

        GameObject addedUnitElement = baseDialogScript.AddCustomHeroElement(marketListBuy);
        HeroDetailsElement heroDetailsScript = addedUnitElement.GetComponent<HeroDetailsElement>();
        // The click handlers take an int they ignore; it is there only to match
        // buttonClickedEvent.
        addedUnitElement.GetComponentInChildren<ButtonInitScript>().buttonClickedEvent += LaunchMarketDialog;
        addedUnitElement.GetComponentInChildren<ButtonInitScript>().buttonLabel.text = string.Empty;
        heroDetailsScript.heroDetailsLabel.text = Language.Get("%%BTN_BUY");
        heroDetailsScript.heroDetailsDescLabel.text = string.Empty;
        
        GameObject addedUnitElementSell = baseDialogScript.AddCustomHeroElement(marketListSell);
        HeroDetailsElement heroDetailsScriptSell = addedUnitElementSell.GetComponent<HeroDetailsElement>();
        addedUnitElementSell.GetComponentInChildren<ButtonInitScript>().buttonClickedEvent += LaunchSellDialog;
        addedUnitElementSell.GetComponentInChildren<ButtonInitScript>().buttonLabel.text = string.Empty;
        heroDetailsScriptSell.heroDetailsLabel.text = Language.Get("%%BTN_SELL");
        heroDetailsScriptSell.heroDetailsDescLabel.text = string.Empty;

        GameObject addedUnitElementActivity = baseDialogScript.AddCustomHeroElement(marketListActivity);
        HeroDetailsElement heroDetailsScriptActivity = addedUnitElementActivity.GetComponent<HeroDetailsElement>();
        addedUnitElementActivity.GetComponentInChildren<ButtonInitScript>().buttonClickedEvent +=
            LaunchActivitiesDialog;
        addedUnitElementActivity.GetComponentInChildren<ButtonInitScript>().buttonLabel.text = string.Empty;
        heroDetailsScriptActivity.heroDetailsLabel.text = Language.Get("%%HEADER_ACTIONS_SUMMARY");
        heroDetailsScriptActivity.heroDetailsDescLabel.text = string.Empty;

        positionOnNextUpdate = false;
        if (launchCaravanActions)
        {
            positionOnNextUpdate = true; //delay because of the globe animation

            // The flag is cleared after use, so only the launch right after a request from the
            // globe jumps straight to the activity list.
            LaunchActivitiesDialog(0);
            launchCaravanActions = false;
        }

        return true;
    }

    private void LaunchMarketDialog(int ignore)
    {
        LogError("MarketPlaceDetails::LaunchMarketDialog");
        GameObject go = townServer.GetComponent<TownUIManager>().AddSubDialog(globalMarketDialog, false);
        go.GetComponent<SubDialog>().dialogClosedEvent += CloseDialog;
        baseDialogScript.SetActionGridToBottom();
    }

    private void RepositionActionGrid()
    {
        positionOnNextUpdate = false;

        baseDialogScript.SetActionGridToBottom();
    }

    private void LaunchSellDialog(int ignore)
    {
        LogError("MarketPlaceDetails::LaunchSellDialog");
        GameObject go = townServer.GetComponent<TownUIManager>().AddSubDialog(sellItemDialog, false);
        go.GetComponent<SubDialog>().dialogClosedEvent += CloseDialog;
        baseDialogScript.SetActionGridToBottom();
    }

    private void LaunchActivitiesDialog(int ignore)
    {
        LogError("MarketPlaceDetails::LaunchSellDialog");
        GameObject go = townServer.GetComponent<TownUIManager>().AddSubDialog(caravanList, false);

        go.GetComponent<SubDialog>().dialogClosedEvent +=
            CloseDialog;

        if (showIncoming)
        {
            go.GetComponent<CaravanActivitiesDialog>().currentFilter = CaravanActivitiesDialog.ListFilter.Incoming;
        }
        else
        {
            go.GetComponent<CaravanActivitiesDialog>().currentFilter = CaravanActivitiesDialog.ListFilter.Outgoing;
        }
        // Opened by a button, the grid moves at once; opened from LaunchDialog, the main elements
        // are hidden and the move waits half a second through Invoke, which finds
        // RepositionActionGrid by its name string, so renaming that method silently stops the
        // move.
        if (!positionOnNextUpdate)
        {
            baseDialogScript.SetActionGridToBottom();
        }
        else
        {
            baseDialogScript.HideMainDialogElements();
            Invoke("RepositionActionGrid", 0.5f);
        }
    }



    private void CloseDialog()
    {
        LogError("GarrisonDetails::CloseDialog");
        // Drops the top dialog and puts the action grid back where SetActionGridToBottom moved it.
        townServer.GetComponent<TownUIManager>().RemoveCurrentDialog();
        baseDialogScript.ResetActionGridPosition();
    }
}
