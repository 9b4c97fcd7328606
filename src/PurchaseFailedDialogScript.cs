using UnityEngine;


/// <summary>
/// Shows why a purchase failed. error and serverTime are kept with the dialog, and contactLabel
/// holds the support address when the player should get in touch.
/// </summary>
public class PurchaseFailedDialogScript : Popup
{
    public UILabel descriptionLabel;
    public UILabel titleLabel;
    public UILabel contactDescription;
    public UILabel contactLabel;

    public string error = string.Empty;
    public uint serverTime;
}
