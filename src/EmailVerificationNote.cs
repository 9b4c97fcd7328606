/*
 * Localized notice shown after a verification email is sent; ShowDialog puts the address into its
 * text, and OK hides it.
 */
using UnityEngine;

public class EmailVerificationNote : MonoBehaviour
{
	public UILabel titleLabel;

	public UILabel descrLabel;

	public UILabel okLabel;

	private void Start()
	{
		this.okLabel.text = Language.Get("%%BTN_OK");
		this.titleLabel.text = Language.Get("%%STR_EMAIL_SENT");
	}

	private void OkPressed()
	{
		base.gameObject.SetActive(false);
	}

	public void ShowDialog(string email)
	{
		// The address is substituted for {0} in the localized description.
		this.descrLabel.text = string.Format(Language.Get("%%DESCR_VERIFICATION_EMAIL"), email);
		base.gameObject.SetActive(true);
	}
}
