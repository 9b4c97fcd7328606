/*
 * Header row of the global market list; Start fills the column titles from localized strings.
 */
using UnityEngine;

public class GlobalListHeaderElement : MonoBehaviour {

	public UISprite background;
	public UILabel itemsLabel;
	public UILabel priceLabel;
	public UILabel pricePerUnitLabel;
	public UILabel distanceLabel;
	public UILabel merchantLabel;

	public UIPopupList filterList;
	
	void Start () {
		priceLabel.text = Language.Get("%%TITLE_MARKET_PRICE");
		distanceLabel.text = Language.Get("%%TITLE_MARKET_DISTANCE");
		merchantLabel.text = Language.Get("%%TITLE_MARKET_MERCHANT");
		// The per-unit title is the localized per-unit format with the price title inserted.
		pricePerUnitLabel.text = string.Format(Language.Get("%%DESCR_MARKET_PER_UNIT"), Language.Get ("%%TITLE_MARKET_PRICE"));
	}
}
