using UnityEngine;

/// <summary>
/// One row of the moonstone purchase list: the amount and the buy button, which carries the
/// product id.
/// </summary>
public class PurchaseListItemScript : MonoBehaviour
{
    public UILabel amountLabel;
    public ButtonInitScript buyButton;
}
