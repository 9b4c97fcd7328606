/*
 * Slides a hint panel down from the top left to show a title, icon and text for money, mana,
 * moonstone or game time, and slides it back up. ShowDetails decides whether to open the panel,
 * toggle it closed or hand moonstone off to the purchase drop-down, and then fills the labels.
 * Show and HideDetails only set a target y and moveStatus, and Update moves the transform each
 * frame until it reaches that target. The opened flag changes only when a slide finishes, so calls
 * made during a slide do not start a new one.
 */
using UnityEngine;

public class TopLeftHintsDialog : GameBaseObject
{
    private enum MoveStatus
    {
        Idle		= 0,
        Hiding,
        Showing,
    }

    /// <summary>
    /// Idle between slides; Showing and Hiding make Update move the panel each frame.
    /// </summary>
    private MoveStatus moveStatus;


    public UILabel description;
    public UILabel extraDescription;
    public UILabel extraDescription2;
    public UILabel title;
	public UISprite icon;
	public UISprite descriptionHighlight;
	public UISprite extraDescriptionHighlight;
	public UISprite extraDescriptionHighlight2;
    public UISprite listDivider;

	
	public enum LeftOsdDetails
	{
		None = 0,
		Money,
		Mana,
		Moonstone,
        GameTime
	}
    /// <summary>
    /// Which content is on the panel; Update resets it to None when a hide finishes, so the next
    /// ShowDetails of any kind opens the panel again.
    /// </summary>
    LeftOsdDetails currentDetails;
	
	bool moveBackRequested;
	
	/// <summary>
	/// True only after a show slide has snapped to its target and false after a hide has;
	/// ShowDetails and HideDetails read it to choose between opening and closing.
	/// </summary>
	bool opened;
    /// <summary>
    /// Slide speed in local units per second, scaled by Time.deltaTime in Update.
    /// </summary>
    public float scrollSpeed = 2500.0f;
	
	
    Vector3 targetPosition;

    public UISprite backGround;

    public PurchaseScrollDownOSD purchaseDialog;
    public ButtonInitScript closeCollider;

    void Start()
    {
        Log("TopLeftHintsDialog::Start");
        currentDetails = LeftOsdDetails.None;
        // Starts inactive, so Update does not run until Show reactivates the object.
        gameObject.SetActive(false);
    }
	
	
	
	public void ShowDetails (LeftOsdDetails details)
	{
        LogError("TopLeftHintsDialog::ShowDetails - details: " + details + " vs current details: " + currentDetails + ", status: " + moveStatus);

        // Outside alpha release, moonstone goes to the purchase drop-down; if that drop-down is
        // then showing, this panel hides, otherwise details becomes None and the switch below
        // leaves the labels as they are.
        if (details == LeftOsdDetails.Moonstone &&
            !GameEngine.Instance().IsAlphaRelease())
        {
            purchaseDialog.ShowDetails();
            if (purchaseDialog.moveStatus == PurchaseScrollDownOSD.MoveStatus.Showing)
            {
                HideDetails();
            }
            else
            {
                details = LeftOsdDetails.None;
            }
        }
        else if (currentDetails != details && moveStatus == MoveStatus.Idle && !opened)
        {
            // close purchase drop down if it is open and they clicked an other area
            if (purchaseDialog.moveStatus == PurchaseScrollDownOSD.MoveStatus.Idle && purchaseDialog.opened)
            {
                purchaseDialog.HideDetails();
            }
            // Opens only when at rest and closed; a different kind picked while the panel is
            // already open skips this and just swaps the content below in place.
            Show();
        }
        else if (moveStatus == MoveStatus.Idle && currentDetails == details)
        {
            // Picking the kind already shown while at rest toggles the panel closed.
            HideDetails();
        }

		currentDetails = details;
		
		// Removing the handler first keeps at most one subscription, because only the GameTime
		// case adds it back; removing a handler that is not attached does nothing.
		GameEngine.Instance().gameTime.OneSecChanged -= Refresh;
		
		switch (currentDetails)
		{
            case LeftOsdDetails.GameTime:
			{
				title.text = Language.Get("%%TITLE_GAMEWORLD_TIME");
                descriptionHighlight.gameObject.SetActive(true);
				description.text = GameEngine.Instance().GameTime().GetGameTimeString(LanguageWrapper.GetSelectedTimeFormat(true));
				// Keeps the clock text updating through Refresh while this kind stays selected.
				GameEngine.Instance().gameTime.OneSecChanged += Refresh;
				
                extraDescription.text = string.Empty;
                extraDescriptionHighlight.gameObject.SetActive(false);
                extraDescription2.text = string.Empty;
                extraDescriptionHighlight2.gameObject.SetActive(false);
				
                listDivider.gameObject.SetActive(false);
				icon.spriteName = "IconTime"; 
				
				break;
			}
			case LeftOsdDetails.Mana:
			{
				title.text = Language.Get("%%TITLE_MANA");
                descriptionHighlight.gameObject.SetActive(true);
				description.text = string.Format(Language.Get("%%MANA_DESCRIPTION"), GameEngine.Instance().PlayerDetails().mana_delta);
				
                extraDescription.text = string.Empty;
                extraDescriptionHighlight.gameObject.SetActive(false);
                extraDescription2.text = string.Empty;
                extraDescriptionHighlight2.gameObject.SetActive(false);
				
                listDivider.gameObject.SetActive(false);
				icon.spriteName = "IconMana"; 
				
				break;
			}
			case LeftOsdDetails.Money:
			{
				title.text = Language.Get("%%NAME_GOLD");
                description.text = string.Empty;
                descriptionHighlight.gameObject.SetActive(true);
                
				// Adds the maintenance cost to the gold delta; for example, gold_delta 100 and
				// maintenance 30 show an income of 130 and maintenance of -30.
				uint total = (uint)GameEngine.Instance().PlayerDetails().gold_delta +
					GameEngine.Instance().CapitalDetails().unit_maintenance_cost;
				
				description.text =  string.Format(Language.Get("%%GOLD_DESCRIPTION"), GameEngine.Instance().PlayerDetails().gold_delta);
                extraDescription2.text = string.Format(Language.Get("%%GOLD_MAINTENANCE"), -((long)GameEngine.Instance().CapitalDetails().unit_maintenance_cost));
                extraDescriptionHighlight2.gameObject.SetActive(true);
                extraDescription.text = string.Format(Language.Get("%%GOLD_CURRENT_INCOME"), total);
                extraDescriptionHighlight.gameObject.SetActive(true);
                listDivider.gameObject.SetActive(true);

				icon.spriteName = "IconMoney"; 
				
				break;
			}
			case LeftOsdDetails.Moonstone:
			{
				title.text = Language.Get("%%TITLE_MOONSTONE");

                descriptionHighlight.gameObject.SetActive(false);
				description.text = string.Empty;
				icon.spriteName = "IconMoonstone";
                listDivider.gameObject.SetActive(false);
				
                extraDescription.text = string.Empty;
                extraDescriptionHighlight.gameObject.SetActive(false);
                extraDescription2.text = string.Empty;
                extraDescriptionHighlight2.gameObject.SetActive(false);
				
				break;
			}
			default:
				break;
		}
		
		
	}

    public void HideDetails()
    {
        if (moveStatus == MoveStatus.Idle &&
            opened)
        {
            LogError("Hide left side details");
            moveStatus = MoveStatus.Hiding;
            
            // Mirrors Show: the target is 80% of the background's y scale above the current y, so
            // a full show and hide return the panel to where it started.
            targetPosition = new Vector3(0, transform.localPosition.y + backGround.transform.localScale.y * 0.8f, 0);
        }
        else
        {
            moveBackRequested = true;
        }
    }

    private void Show()
    {
        if (!opened)
        {
            gameObject.SetActive(true);
            moveStatus = MoveStatus.Showing;

            // The target lies 80% of the background's y scale below the current y; for example, y
            // 0 and scale 100 give -80.
            targetPosition = new Vector3(0, transform.localPosition.y - backGround.transform.localScale.y * 0.8f, 0);
        }        
    }

    /// <summary>
    /// Driven by the one-second game time event; it checks currentDetails because the handler stays
    /// attached after a hide resets the kind to None.
    /// </summary>
    private void Refresh()
    {
        if (currentDetails == LeftOsdDetails.GameTime)
        {
            description.text = GameEngine.Instance().GameTime().GetGameTimeString(LanguageWrapper.GetSelectedTimeFormat(true));
        }
    }

    void Update()
    {
        if (moveStatus == MoveStatus.Showing)
        {
            transform.localPosition += Vector3.up * -1 * (Time.deltaTime * scrollSpeed);

            // The difference turns negative once a frame overshoots. For example, at 2500 units/s
            // and 60 fps each step is about 41.7, so going from 0 to -80 overshoots on the second
            // step and the position is then snapped to the target.
            if (transform.localPosition.y - targetPosition.y < 0.5)
            {
                moveStatus = MoveStatus.Idle;
                transform.localPosition = new Vector3(transform.localPosition.x, targetPosition.y, transform.localPosition.z);
                opened = true;
            }
        }
        else if (moveStatus == MoveStatus.Hiding)
        {
            transform.localPosition += Vector3.up * 1 * (Time.deltaTime * scrollSpeed);

            if (targetPosition.y - transform.localPosition.y < 0.5)
            {
                moveStatus = MoveStatus.Idle;
                transform.localPosition = new Vector3(transform.localPosition.x, targetPosition.y, transform.localPosition.z);
                opened = false;

                // Clearing the kind here means the next ShowDetails of the same kind opens the
                // panel instead of toggling it closed.
                currentDetails = LeftOsdDetails.None;
                gameObject.SetActive(false);
            }
        }
    }
}
