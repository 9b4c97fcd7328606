/// <summary>
/// Confirmation popup for logging out: Start fills the button, title and text labels with localized
/// strings, and LogoutPressed asks the game engine to log out.
/// </summary>
public class LogOutConfirmDialog : Popup
{
    public UILabel yesLabel;
    public UILabel noLabel;
    public UILabel header;
    public UILabel confirmLabel;

    void Start()
    {
        yesLabel.text = Language.Get("%%BTN_OK");
        noLabel.text = Language.Get("%%BTN_CANCEL");
        header.text = Language.Get("%%TITLE_CONFIRM_LOG_OUT");
        confirmLabel.text = Language.Get("%%DESCR_CONFIRM_LOG_OUT");
    }

    private void LogoutPressed()
    {
        GameEngine.Instance().Logout();
    }
}
