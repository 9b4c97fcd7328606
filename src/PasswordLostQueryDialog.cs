/*
 * Popup that collects an email address for a lost-password request. ResetContent runs in Start and
 * on every enable; it fills the localized texts, copies originalEmail into email and shows the OK
 * and close buttons while hiding closeOkButton. OkPressed stores the address on gameEngine and,
 * when a server address is set, calls RequestLostPassword. Success switches the popup to a sent
 * state with only closeOkButton shown; failure shows the field again with an error message.
 */
using UnityEngine;

public class PasswordLostQueryDialog : Popup
{
    public UILabel yesLabel;
    public UILabel noLabel;
    public UILabel header;
    public UILabel confirmLabel;
    public UILabel closeLabel;
    public UIButton okButton;
    public UIButton closeButton;
    public UIButton closeOkButton;
    public UIInput originalEmail;
    public UIInput email;

    void Awake()
    {
        GuiCoreInit();
    }
	
	void Start()
    {
        LogError("PasswordLostQueryDialog::Start");
        ResetContent();
	}
    void ResetContent()
    {
        LogError("PasswordLostQueryDialog::ResetContent");
        confirmLabel.GetComponent<UIFontStyle>().DisableSetColor();
        closeLabel.text = Language.Get("%%BTN_OK");
        yesLabel.text = Language.Get("%%BTN_OK");
        noLabel.text = Language.Get("%%BTN_CANCEL");
        header.text = Language.Get("%%TITLE_FORGOT_PWD");
        confirmLabel.text = Language.Get("%%TITLE_EMAIL_ADDR");

        // Each field may carry a UIInputExtender; when one is present and enabled, its GetText or
        // SetText is used instead of the UIInput text.
        UIInputExtender originalExtender = originalEmail.gameObject.GetComponent<UIInputExtender>();
        string originalText = string.Empty;
        if (originalExtender != null && originalExtender.enabled)
        {
            originalText = originalExtender.GetText();
        }
        else
        {
            originalText = originalEmail.text;
        }

        UIInputExtender emailExtender = email.gameObject.GetComponent<UIInputExtender>();
        if (emailExtender != null && emailExtender.enabled)
        {
            emailExtender.SetText(originalText, false);
        }
        else
        {
            email.text = originalText;
        }

        // The field is shown again here because OkPressed hides it while a request is made.
        email.gameObject.SetActive(true);

        confirmLabel.GetComponent<UIFontStyle>().DisableSetColor();
        okButton.isEnabled = true;
        okButton.gameObject.SetActive(true);
        closeButton.isEnabled = true;
        closeButton.gameObject.SetActive(true);
        closeOkButton.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        LogError("PasswordLostQueryDialog::OnEnable");
        ResetContent();
    }

    /// <summary>
    /// Hiding the popup closes it, and the next enable runs ResetContent, so the popup reopens in
    /// its asking state.
    /// </summary>
    void ExitPressed()
    {
        this.gameObject.SetActive(false);
    }

    void OkPressed()
    {
        LogError("PasswordLostQueryDialog::OkPressed");
        UIInputExtender emailExtender = email.gameObject.GetComponent<UIInputExtender>();
        string emailString = string.Empty;
        if (emailExtender != null && emailExtender.enabled)
        {
            emailString = emailExtender.GetText();
        }
        else
        {
            // Without an enabled extender the address comes straight from the email field.
            emailString = email.text;
        }

        LogError("PasswordLostQueryDialog::OkPressed - emailToInsert: " + emailString);
        gameEngine.emailAddr = emailString;

        // When no server address is set, no request is made: a no-server error is shown and OK
        // stays enabled so the user can retry.
        if (GameEngine.serverIp != string.Empty)
        {
            // OK is disabled and the field hidden before the call, and both come back only on
            // failure.
            okButton.isEnabled = false;
            confirmLabel.text = Language.Get("%%STR_REQUESTING_PWD");
            email.gameObject.SetActive(false);

            // The returned flag alone decides which branch follows: sent state or invalid-address
            // error.
            bool isValidEmail = gameEngine.RequestLostPassword(GameEngine.serverIp);

            if (isValidEmail)
            {
                LogError("PasswordLostQueryDialog::OkPressed - valid email address");
                confirmLabel.GetComponent<UIFontStyle>().DisableSetColor();
                confirmLabel.text = Language.Get("%%STR_EMAIL_SENT");
                okButton.gameObject.SetActive(false);
                closeButton.gameObject.SetActive(false);
                closeOkButton.gameObject.SetActive(true);
            }
            else
            {
                LogError("PasswordLostQueryDialog::OkPressed - NOT valid email address");
                email.gameObject.SetActive(true);
                confirmLabel.text = Language.Get("%%LOGIN_INVALID_EMAIL");
                okButton.isEnabled = true;
                // The error color is set after the message; the success path and ResetContent call
                // DisableSetColor instead.
                confirmLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
            }
        }
        else
        {
            okButton.isEnabled = true;
            confirmLabel.GetComponent<UIFontStyle>().SetColor(UIFontStyle.ErrorFontColor(), true);
            confirmLabel.text = Language.Get("%%SERVER_CONNECTION_NO_LOGIN_SERVER");
        }
    }
}
