/*
 * Login screen links panel. Start fills the labels with localized text. Each click handler except
 * SupportClicked and PasswordClicked looks up a URL by key in the "Links" language table and opens
 * it through OpenLink. SupportClicked opens an email link for the support address. PasswordClicked
 * replaces this panel with the password query dialog.
 */
using UnityEngine;

public class LoginScreenContext : MonoBehaviour
{
	public UILabel tosLink;

	public UILabel privacyLink;

	public UILabel supportAddress;

	public UILabel forgetPwd;

	public UILabel homepageLink;

	public UILabel forumLink;

	public UILabel accountLink;

	public PasswordLostQueryDialog pwdQueryDialog;

	private void Start()
	{
		this.homepageLink.text = Language.Get("%%BTN_GO_TO_WARCASTER");
		// The support address is set as literal text rather than fetched through Language.Get.
		this.supportAddress.text = "gamesupport@studio.example";
		this.forgetPwd.text = Language.Get("%%TITLE_FORGOT_PWD");
		this.forumLink.text = Language.Get("%%BTN_REPORT_BUG");
		this.accountLink.text = Language.Get("%%SETTINGS_ACCOUNT_LINK");
		this.tosLink.text = Language.Get("%%TITLE_TERMS_OF_SERVICE");
		this.privacyLink.text = Language.Get("%%TITLE_PRIVACY_POLICY");
	}

	private void TosClicked()
	{
		// The URL comes from the "Links" table instead of being hard-coded.
		this.OpenLink(Language.Get("%%LINK_TOS", "Links"));
	}

	private void PrivacyClicked()
	{
		this.OpenLink(Language.Get("%%LINK_PRIVACY_POLICY", "Links"));
	}

	private void SupportClicked()
	{
		Application.OpenURL("mailto:gamesupport@studio.example");
	}

	private void PasswordClicked()
	{
		// The dialog is shown first and this panel is hidden after it.
		this.pwdQueryDialog.gameObject.SetActive(true);
		base.gameObject.SetActive(false);
	}

	private void HomapageClicked()
	{
		this.OpenLink(Language.Get("%%LINK_WARCASTER_HOMEPAGE", "Links"));
	}

	private void ForumClicked()
	{
		this.OpenLink(Language.Get("%%LINK_COMMUNITY", "Links"));
	}

	private void AccountClicked()
	{
		this.OpenLink(Language.Get("%%LINK_ACCOUNT_PAGE", "Links"));
	}

	private void OpenLink(string link)
	{
		Application.OpenURL(link);
	}
}
