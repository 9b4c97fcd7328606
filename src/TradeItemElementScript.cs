/*
 * Holds the widgets of one trade-list row and the state of its fold-out panel. Awake labels the
 * action button Buy, which the creating code may overwrite. Start caches the row's tween and, when
 * targetTown is set, fills the merchant labels and listens for one name update. HideShowToggle
 * flips the panel, plays the tween and reports the new state through tradeItemSizeChangedEvent.
 */
using UnityEngine;

public class TradeItemElementScript : GameBaseObject
{
	public UISprite background;
	public UISprite hiddenBackground;
	public UILabel priceLabel;
	public UILabel amountLabel;
	public UISprite typeIcon;
	public UILabel distanceLabel;
	public UILabel merchantLabel;
	public UILabel reservedCaravansLabel;
	
	public UILabel priceExtraLabel;
	public UILabel merchantExtraLabel;
	public UILabel timeAtDestination;
	public UILabel timeLabel;
	
	public ButtonInitScript actionButton;
	public ButtonInitScript playerCardButton;

	private UIButtonTween scaler;
	private bool panelOpen;
	
	public TownInfo targetTown;

	public event TradeItemSizeChanged tradeItemSizeChangedEvent;
	
	private void Awake()
	{
		actionButton.buttonLabel.text = Language.Get("%%BTN_BUY");
	}
	
	private void Start()
	{
		scaler = base.gameObject.GetComponent<UIButtonTween>();
		if(targetTown != null)
		{
			merchantLabel.text = targetTown.owner_name;
			merchantExtraLabel.text = targetTown.name;
			targetTown.TownNameUpdated += UpdateMerchantInfo;
		}
	}
	
	private void OnDestroy()
	{
		if(targetTown != null)
		{
			targetTown.TownNameUpdated -= UpdateMerchantInfo;
		}
	}
	
	private void HideShowToggle()
	{
		LogError("TradeItemElementScript - HideShowToggle: is visible: "+panelOpen);
		panelOpen = !panelOpen;
		if(panelOpen)
		{
			// When the panel opens, the row's stripe color is copied to the hidden panel so the
			// two match.
			hiddenBackground.color = background.color;
		}
		scaler.Play(panelOpen);
		
		if(tradeItemSizeChangedEvent != null)
		{
			tradeItemSizeChangedEvent(panelOpen);
		}
	}
	
	private void UpdateMerchantInfo(TownInfo info)
	{
		if(targetTown != null)
		{
			merchantLabel.text = targetTown.owner_name;
			merchantExtraLabel.text = targetTown.name;
			// Unsubscribes after the first update, so later renames are not shown.
			targetTown.TownNameUpdated -= UpdateMerchantInfo;
		}
	}
	
	public delegate void TradeItemSizeChanged(bool opened);
}
