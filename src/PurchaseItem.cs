/*
 * Plain data record for one store product, filled from the server's item list and given a display
 * price by the active handler.
 */
using UnityEngine;

public class PurchaseItem
{
    public string title = string.Empty;
    public string price = string.Empty;
    public string type = string.Empty;
    public string description = string.Empty;

    public string productId = string.Empty;

    public int priceInCents;
    public int amount;
    public int listIndex;
    public uint expireTime;

    public PurchaseItem()
    {
    }
}
