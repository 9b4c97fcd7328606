/*
 * Error popup that puts a URL into a localized message and opens that URL in the browser when
 * confirmed. ShowDialog must run before OkPressed, because OkPressed only opens the URL that
 * ShowDialog stored.
 */
using UnityEngine;

public class ClientReleaseMismatch : Popup
{
	public UILabel yesLabel;

	public UILabel noLabel;

	public UILabel header;

	public UILabel confirmLabel;

	private string currentUrl = string.Empty;

	private void Awake()
	{
		this.GuiCoreInit();
		this.header.text = Language.Get("%%TITLE_GENERAL_ERROR");
	}

	private void Start()
	{
		this.LogError("PasswordLostQueryDialog::Start");
	}

	public void ShowDialog(string url, string description)
	{
		// The description is a format string, so a {0} in it is replaced by the url; for example
		// "Update at {0}" becomes "Update at" followed by the url.
		this.confirmLabel.text = string.Format(description, url);
		base.gameObject.SetActive(true);
		this.currentUrl = url;
	}

	private void ExitPressed()
	{
		base.gameObject.SetActive(false);
	}

	private void OkPressed()
	{
		this.LogError("ClientReleaseMismatch::OkPressed");
		// An empty url is never passed to OpenURL.
		if (this.currentUrl != string.Empty)
		{
			Application.OpenURL(this.currentUrl);
		}
	}
}
