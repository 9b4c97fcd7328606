/*
 * Shows the top-left resource bar with system time, gold, virtual money and mana, refreshed on
 * every game-second tick and every GUI view change. Clicking a resource toggles which one is
 * selected in currentDetails. ShowHintsDialog then opens the hints dialog for it, dims the other
 * resources and hides the countdown OSD. The countdown comes back once the selection returns to
 * None or a close collider is clicked. Start must run before any click, because it finds the
 * hints, countdown and purchase dialogs and the zoom camera that those paths use.
 */
using System;
using UnityEngine;
using Object=UnityEngine.Object;


public class GlobalResourceOSD : OSD
{	
	public UILabel labelSystemTime;
	public UILabel labelGameMoney;
	public UILabel labelVirtualMoney;
	public UILabel labelMana;

	public UISlider manaSlider;

    public TopLeftHintsDialog hintsDialog;
    public PurchaseScrollDownOSD purchaseDialog;
    private GlobalCountDownOSD countdownOsd;
    public ResourceCollection timeCollection;
    public ResourceCollection goldCollection;
    /// <summary>
    /// The resource whose hint is open. None means nothing is selected, every resource keeps its
    /// normal colour and the countdown is shown.
    /// </summary>
    private TopLeftHintsDialog.LeftOsdDetails currentDetails=TopLeftHintsDialog.LeftOsdDetails.None;

    /// <summary>
    /// Applied to the background and icon of each unselected resource while a hint is open;
    /// normalResource is plain white.
    /// </summary>
    public Color32 dimmedResource = new Color32(145, 145, 145, 255);
    private Color32 normalResource = new Color32(255, 255, 255, 255);
    public float dimmedAlphaValue = 130f;

    public ResourceCollection moonstoneCollection;
    public ResourceCollection manaCollection;

    ZoomInBehaviour zoomIn;
   
    void Start()
    {
        if (labelSystemTime == null)
        {
            Debug.LogError("labelSystemTime not assigned. Check the inspector!!",this);
        }
        GuiCoreInit();
        gameEngine.gameTime.OneSecChanged += Refresh;
        gUIStateManager.GUIViewChanged += Refresh;
        // The sibling dialogs are looked up under the parent only when they are not set in the
        // inspector, and the close-collider handlers are attached only inside these lookup
        // branches.
        if (hintsDialog == null)
        {
            hintsDialog = transform.parent.GetComponentInChildren<TopLeftHintsDialog>();
            hintsDialog.closeCollider.buttonClickedEvent += CloseColliderClicked;
        }
        if (countdownOsd == null)
        {
            countdownOsd = transform.parent.GetComponentInChildren<GlobalCountDownOSD>();
        }
        if (purchaseDialog == null)
        {
            purchaseDialog = transform.parent.GetComponentInChildren<PurchaseScrollDownOSD>();
            purchaseDialog.closeCollider.buttonClickedEvent += CloseColliderClicked;
        }
        // zoomIn stays null when no object carries the ZoomInCamera tag, and ShowHintsDialog then
        // never holds back the dialog.
        GameObject zoomObj = GameObject.FindWithTag("ZoomInCamera");
        if (zoomObj != null)
        {
            zoomIn = zoomObj.GetComponent<ZoomInBehaviour>();
        }
    }
    
    void OnDestroy()
    {
        if (gameEngine != null)
        {
            gameEngine.gameTime.OneSecChanged -= Refresh;
        }
        if (gUIStateManager != null)
        {
            gUIStateManager.GUIViewChanged -= Refresh;
        }
    }
    
    private void Refresh()
    {
        SetSystemTimeText();
        SetGameMoneyText();
        SetVirtualMoneyText();
        SetManaText();
    } 
	
    private void SetSystemTimeText()
    {
		// The system-time flag sets the active state of the whole OSD object, not just the time
		// label, so turning it off hides every resource.
		if(gUIStateManager.showSystemTimeOSD)
		{
			visibility = true;
            labelSystemTime.text = string.Format(gameEngine.GameTime().GetGameTimeString(LanguageWrapper.GetShortTimeFormatLocalsensitive()));			
		}
		else
		{
			visibility = false;
		}

		thisObject.SetActive(visibility);
    }

    private void SetGameMoneyText()
    {
        // Gold is shown in red while its delta is negative and in black otherwise.
        if (gameEngine.PlayerDetails().gold_delta < 0)
        {
            labelGameMoney.color = Color.red;
        }
        else
        {
            labelGameMoney.color = Color.black;
        }
        labelGameMoney.text = "" + gameEngine.PlayerDetails().gold + string.Empty;
    }

    private void SetVirtualMoneyText()
    {
			labelVirtualMoney.text = "" + gameEngine.PlayerDetails().virtualMoney + string.Empty;
    }

    private void SetManaText()
    {
			labelMana.text = "" + gameEngine.PlayerDetails().mana + string.Empty;
			manaSlider.sliderValue = CalculateSliderValue(gameEngine.PlayerDetails().mana, gameEngine.PlayerDetails().mana_max);
    }

    /// <summary>
    /// Maps current/max into the range 0.25 to 0.75 so the slider never looks empty. For example,
    /// 50 of 100 gives 50 / 100 / 2 + 0.25 = 0.5, full mana gives 0.75, and a zero current or max
    /// returns 0.25.
    /// </summary>
    private float CalculateSliderValue(uint current, uint max)
    {		
		const float minValue = 0.25f;
		
		if(current == 0 || max == 0) // Avoid division by zero.
			return minValue;
		
		float result = (float)current / (float)max / 2.0f;
		
		result += minValue;
		
		return result;
    }

    private void ShowHintsDialog(TopLeftHintsDialog.LeftOsdDetails details)
    {
        bool hide = false;
        // While the zoom camera is not fully dezoomed, the dialog and colours are left as they
        // are. The engine visibility flag and the countdown are still updated below.
        if (zoomIn != null && zoomIn.currentState != ZoomInBehaviour.States.Dezoomed)
        { hide = true; }

        if (!hide)
        {
            // Receives the clicked resource, not currentDetails, so a second click on the same
            // resource passes that resource again even though the selection is now None.
            hintsDialog.ShowDetails(details);
            CheckColors();
        }
        GameEngine.Instance().TopLeftHintsVisibility(!(currentDetails == TopLeftHintsDialog.LeftOsdDetails.None));
        // The countdown shares this spot with the hints, so it is shown only when nothing is
        // selected.
        if (currentDetails == TopLeftHintsDialog.LeftOsdDetails.None)
        {
            LogError("GlobalResourceOSD::ShowHintsDialog - show countdown");
            countdownOsd.container.SetActive(true);
            countdownOsd.emptyBackgroundHandle.SetActive(true);
        }
        else
        {
            LogError("GlobalResourceOSD::ShowHintsDialog - hide countdown");
            countdownOsd.container.SetActive(false);
        }
    }
    private void MoneyClicked()
    {
        Log("MoneyClicked");
        // Clicking the selected resource again clears the selection, and clicking any other
        // resource switches to this one.
        if (currentDetails == TopLeftHintsDialog.LeftOsdDetails.Money)
            currentDetails = TopLeftHintsDialog.LeftOsdDetails.None;
        else
            currentDetails = TopLeftHintsDialog.LeftOsdDetails.Money;

        ShowHintsDialog(TopLeftHintsDialog.LeftOsdDetails.Money);
    }

    private void TimeClicked()
    {
        Log("TimeClicked");
        if (currentDetails == TopLeftHintsDialog.LeftOsdDetails.GameTime)
            currentDetails = TopLeftHintsDialog.LeftOsdDetails.None;
        else
            currentDetails = TopLeftHintsDialog.LeftOsdDetails.GameTime;

        ShowHintsDialog(TopLeftHintsDialog.LeftOsdDetails.GameTime);
    }
    
    private void ManaClicked()
    {
        Log("ManaClicked");
        if (currentDetails == TopLeftHintsDialog.LeftOsdDetails.Mana)
            currentDetails = TopLeftHintsDialog.LeftOsdDetails.None;
        else
            currentDetails = TopLeftHintsDialog.LeftOsdDetails.Mana;

        ShowHintsDialog(TopLeftHintsDialog.LeftOsdDetails.Mana);
    }
    private void MoonstoneClicked()
    {
        Log("MoonstoneClicked");
        bool hide = false;
        
        // Same toggle as the other click handlers.
        if (currentDetails == TopLeftHintsDialog.LeftOsdDetails.Moonstone)
            currentDetails = TopLeftHintsDialog.LeftOsdDetails.None;
        else
            currentDetails = TopLeftHintsDialog.LeftOsdDetails.Moonstone;

        if (hide)
        {
            CheckColors();
            GameEngine.Instance().TopLeftHintsVisibility(!(currentDetails == TopLeftHintsDialog.LeftOsdDetails.None));
        }
        else
        {
            ShowHintsDialog(TopLeftHintsDialog.LeftOsdDetails.Moonstone);
        }
    }
    private void CheckColors()
    {
        // A resource keeps its normal colour when it is the selection or when nothing is selected;
        // all the others are dimmed.
        ChangeResourceColors(timeCollection, currentDetails == TopLeftHintsDialog.LeftOsdDetails.GameTime || currentDetails == TopLeftHintsDialog.LeftOsdDetails.None);
        ChangeResourceColors(goldCollection, currentDetails == TopLeftHintsDialog.LeftOsdDetails.Money || currentDetails == TopLeftHintsDialog.LeftOsdDetails.None);
        ChangeResourceColors(moonstoneCollection, currentDetails == TopLeftHintsDialog.LeftOsdDetails.Moonstone || currentDetails == TopLeftHintsDialog.LeftOsdDetails.None);
        ChangeResourceColors(manaCollection, currentDetails == TopLeftHintsDialog.LeftOsdDetails.Mana || currentDetails == TopLeftHintsDialog.LeftOsdDetails.None);
    }

    private void ChangeResourceColors(ResourceCollection res, bool normal)
    {
        res.background.color = normal ? normalResource : dimmedResource;
        res.icon.color = normal ? normalResource : dimmedResource;

        // foreground is optional, and only its alpha changes, between 255 and dimmedAlphaValue.
        if (res.foreground != null)
        {
            res.foreground.alpha = normal ? 255.0f : dimmedAlphaValue;
        }
       
    }
    private void HideDetails()
    {
        // The dialog receives the selection before it is cleared; swapping these lines would pass
        // None instead.
        hintsDialog.ShowDetails(currentDetails);
        currentDetails = TopLeftHintsDialog.LeftOsdDetails.None;
        CheckColors();
    }
	
    /// <summary>
    /// The int argument is ignored. Closing always clears the selection and brings the countdown
    /// back.
    /// </summary>
    public void CloseColliderClicked(int ignore)
    {
        HideDetails();        
        countdownOsd.container.SetActive(true);
        countdownOsd.emptyBackgroundHandle.SetActive(true);
    }
}
