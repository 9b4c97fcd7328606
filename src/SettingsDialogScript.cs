/*
 * Runs a three-tab dialog with settings, info and debugging panels, where the single currentFilter
 * value decides which panel is active, how the tab buttons are coloured and which localized title
 * goes into the parent's header. Awake reads the settings button's hover colour and initialises
 * the view, Start opens the Settings tab, and each tab handler sets the filter and then restyles
 * the buttons and switches the panels. A language change re-runs only the title step, and
 * OnDestroy removes that subscription.
 */
using UnityEngine;

/// <summary>
/// Settings dialog script.
/// </summary>
public class SettingsDialogScript : Popup
{
    public UIButton settingsBtn;

    public UIButton infoBtn;

    public UIButton debugBtn;

    public UILabel settingsBtnLabel;

    public UILabel infoBtnLabel;

    public UILabel debugBtnLabel;

    public GameObject settingsContent;

    public GameObject infoContent;

    public GameObject debugContent;

    /// <summary>
    /// The selected tab, read by SetCorrectContent, CheckFilterColorsAndTitle and CheckTitle.
    /// </summary>
    public SelectedFilter currentFilter;

    /// <summary>
    /// Green is used only until Awake replaces it with the settings button's hover colour, which
    /// then serves as the highlight colour for all three buttons.
    /// </summary>
    private Color origHoverColor = Color.green;

    private void Awake()
    {
        LogError("SettingsDialogScript::Awake");
        // This read must come before the first SettingsPressed call, because that call sets
        // settingsBtn.hover to white and a later read would capture white.
        origHoverColor = settingsBtn.hover;

        GuiCoreInit();

        if (gUIStateManager.state == ViewStates.viewStates.worldView) {
            GuiWorldViewInit();
        } else {
            GuiTownViewInit();
        }

        LanguageWrapper.languageChangedEvent += CheckTitle;
    }
    
    private void Start()
    {
        SettingsPressed();
    }

    private void OnDestroy()
    {
        LanguageWrapper.languageChangedEvent -= CheckTitle;
    }

    private void CloseDialog()
    {
        Log("SettingsDialogScript::CloseDialog");

        this.visibility = false;
        thisObject.SetActive(visibility);

        uiManager.RemoveCurrentDialog(true);
    }

    /// <summary>
    /// The debug panel relocalizes its labels and recalculates its values before it is shown, each
    /// time this tab is chosen.
    /// </summary>
    private void DebugPressed()
    {
        currentFilter = SelectedFilter.Debugging;

        debugContent.GetComponent<DebugContentScript>().LocalizeLabels();
        debugContent.GetComponent<DebugContentScript>().CalculateValues();

        CheckFilterColorsAndTitle();
        SetCorrectContent();
    }

    private void SettingsPressed()
    {
        currentFilter = SelectedFilter.Settings;

        CheckFilterColorsAndTitle();
        SetCorrectContent();
    }

    private void InfoPressed()
    {
        currentFilter = SelectedFilter.Info;

        CheckFilterColorsAndTitle();
        SetCorrectContent();
    }

    /// <summary>
    /// Each panel is compared with a different enum value, so exactly one of the three panels is
    /// active.
    /// </summary>
    private void SetCorrectContent()
    {
        settingsContent.gameObject.SetActive(currentFilter == SelectedFilter.Settings);
        infoContent.gameObject.SetActive(currentFilter == SelectedFilter.Info);
        debugContent.gameObject.SetActive(currentFilter == SelectedFilter.Debugging);
    }

    /// <summary>
    /// The colours are swapped for the selected tab: it gets a white hover colour and
    /// origHoverColor as its sprite and default colour, and the other tabs get the reverse. For
    /// example, with Info selected infoBtn hovers white and rests in origHoverColor, while
    /// settingsBtn and debugBtn hover in origHoverColor and rest white.
    /// </summary>
    private void CheckFilterColorsAndTitle()
    {
        settingsBtn.hover = (currentFilter == SelectedFilter.Settings ? Color.white : origHoverColor);
        infoBtn.hover = (currentFilter == SelectedFilter.Info ? Color.white : origHoverColor);
        debugBtn.hover = (currentFilter == SelectedFilter.Debugging ? Color.white : origHoverColor);

        settingsBtn.tweenTarget.GetComponent<UISprite>().color = (currentFilter == SelectedFilter.Settings ? origHoverColor : Color.white);
        infoBtn.tweenTarget.GetComponent<UISprite>().color = (currentFilter == SelectedFilter.Info ? origHoverColor : Color.white);
        debugBtn.tweenTarget.GetComponent<UISprite>().color = (currentFilter == SelectedFilter.Debugging ? origHoverColor : Color.white);

        settingsBtn.defaultColor = (currentFilter == SelectedFilter.Settings ? origHoverColor : Color.white);
        infoBtn.defaultColor = (currentFilter == SelectedFilter.Info ? origHoverColor : Color.white);
        debugBtn.defaultColor = (currentFilter == SelectedFilter.Debugging ? origHoverColor : Color.white);

        CheckTitle();
    }

    /// <summary>
    /// The title label belongs to the parent's MainLeftScrollDialogScript, so this dialog has to
    /// sit under an object with that component.
    /// </summary>
    private void CheckTitle()
    {
        Transform parent = this.gameObject.transform.parent;
        if (parent == null) {
            LogError("How the hell parent is still null?");
        }
        MainLeftScrollDialogScript scrollParent = parent.GetComponent<MainLeftScrollDialogScript>();

        UILabel title = scrollParent.dialogHeader;

        switch (currentFilter) {
            case SelectedFilter.Settings:
                title.text = Language.Get("%%TITLE_SETTINGS");
                break;
            case SelectedFilter.Info:
                title.text = Language.Get("%%TITLE_SETTINGS_INFO");
                break;
            case SelectedFilter.Debugging:
                title.text = Language.Get("%%TITLE_SETTINGS_RD");
                break;
            // The three enum values are all handled above, so this branch is reached only by a
            // value outside them and falls back to the settings title.
            default:
                title.text = Language.Get("%%TITLE_SETTINGS");
                break;
        }
    }

    public enum SelectedFilter
    {
        Settings,
        Info,
        Debugging
    }
}
