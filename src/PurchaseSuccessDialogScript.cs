/*
 * Holds the label references that PurchaseHandler fills when it shows a successful purchase.
 */
using UnityEngine;


public class PurchaseSuccessDialogScript : Popup
{    
    public UILabel descriptionLabel;
    public UILabel productLabel;
    public UILabel titleLabel;
    
    public UILabel buttonLabel;
}
