/*
 * Drives a popup that sends lumber, stone and iron from the player's current town to targetTown.
 * Available amounts are read from CapitalDetails and refreshed when the current town changes.
 * CheckResources runs every game second and after each +2000 click to decide whether sending is
 * allowed. SetTimeAtDestination shows either the travel duration or the arrival time, and only the
 * arrival mode stays on the one-second tick. SendResources hands the three amounts to the hero
 * engine, lowers the local capital counts and closes the popup, which raises dialogClosed.
 */
using System;
using UnityEngine;

public class SendResourcesScript : Popup
{
	public UILabel dialogTitle;
	public UILabel availableResourcesLabel;
	public UILabel availLumber;
	public UILabel availStone;
	public UILabel availIron;
	public UIInput lumberInput;
	public UIInput stoneInput;
	public UIInput ironInput;

	public UILabel availabelCaravansLabel;
	public UILabel caravanCountLabel;
	public UILabel caravanCarryLabel;
	public UILabel caravanCapacity;
	public UILabel timeAtDestination;
	public UILabel timeDescription;
	public ButtonInitScript timeToggle;
	public UILabel reservedCaravansLabel;
	public UILabel sendBtnLabel;
	
	public UIButton sendResourcesButton;
	public UILabel errorLabel;
	
	private HeroEngine heroEngine;
	private TradeEngine tradeEngine;
	
	/// <summary>
	/// Last total that CheckResources evaluated; 0 means the next nonzero total is checked in full.
	/// </summary>
	private uint selectedAmount;
	
	/// <summary>
	/// Destination; it must be set before Start, since SetTimeAtDestination reads its coordinates
	/// there.
	/// </summary>
	public TownInfo targetTown;
	
	// Button +2'000
	public UILabel addLumberButtonLabel;
	public UILabel addStoneButtonLabel;
	public UILabel addIronButtonLabel;
		
	public event DialogClosed dialogClosed;
	
	/// <summary>
	/// True shows the travel duration and false the arrival time; ToggleTime flips it.
	/// </summary>
	private bool showTravelTime = true;
	
	private void Start()
	{
		GuiCoreInit();
		if(this.gUIStateManager.state == ViewStates.viewStates.worldView)
		{
			GuiWorldViewInit();
		}
		else
		{
			GuiTownViewInit();
		}
		heroEngine = gameEngine.GetComponent<HeroEngine>();
		
		tradeEngine = gameEngine.TradeEngine();
		sendBtnLabel.text = Language.Get("%%BTN_SEND_SHORT");
		availabelCaravansLabel.text = Language.Get("%%DESCR_MARKET_AVAILABLE_CARAVANS");
		caravanCarryLabel.text = Language.Get("%%DESCR_MARKET_AVAILABLE_CARRY");
		reservedCaravansLabel.text = "0/" + tradeEngine.AvailableCaravans();
		
		dialogTitle.text = Language.Get("%%MENUITEM_SEND_RESOURCES");
		errorLabel.text = "";
		UIEventListener.Get(lumberInput.gameObject).onSelect += OnInputSelect;
		UIEventListener.Get(stoneInput.gameObject).onSelect += OnInputSelect;
		UIEventListener.Get(ironInput.gameObject).onSelect += OnInputSelect;
		
		RefreshAvailableResources();
		
		caravanCountLabel.text = tradeEngine.AvailableCaravans() + "/" + tradeEngine.maxCaravans;
		caravanCapacity.text = tradeEngine.AvailableCarryCapacity() + "/" + tradeEngine.MaxCarryCapacity();
		
		gameEngine.GameTime().OneSecChanged += CheckResources;
		gameEngine.WorldTowns().currentTownChanged += RefreshAvailableResources;
		timeToggle.buttonClickedEvent += ToggleTime;
		SetTimeAtDestination();

		addLumberButtonLabel.text = "+"+2000;
		addStoneButtonLabel.text = "+"+2000;
		addIronButtonLabel.text = "+"+2000;
	}

	private void CloseDialog()
	{
		uiManager.RemoveCurrentDialog(true);
		if(dialogClosed != null)
		{
			dialogClosed();
		}
	}
	
	public delegate void DialogClosed();
	
	/// <summary>
	/// dialogClosed is raised here too, so listeners hear of the popup going away by any path.
	/// SetTimeAtDestination is removed as well, because arrival mode leaves it on the tick.
	/// </summary>
	private void OnDestroy()
	{
		if(dialogClosed != null)
		{
			dialogClosed();
		}
		
		if(gameEngine != null)
		{
			gameEngine.GameTime().OneSecChanged -= CheckResources;
			gameEngine.GameTime().OneSecChanged -= SetTimeAtDestination;
			gameEngine.WorldTowns().currentTownChanged -= RefreshAvailableResources;
		}
	}
	
	private void RefreshAvailableResources()
	{
		// Shows the capital's stock, the same CapitalDetails values that CheckResources and the
		// Add methods compare against.
		availLumber.text = gameEngine.CapitalDetails().lumber + "";
		availStone.text = gameEngine.CapitalDetails().stone + "";
		availIron.text = gameEngine.CapitalDetails().iron + "";
	}

	private void ToggleTime(int ignore)
	{
		showTravelTime = !showTravelTime;
		SetTimeAtDestination();
	}

	private void SetTimeAtDestination()
	{
		Log("SendResourcesDialog - SetTimeAtDestination");
		Vector2 fromTile = new Vector2(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY());
		Vector2 toTile = new Vector2(targetTown.townX,targetTown.townY);
		
		// Unsubscribing first means repeated calls, including those from the tick itself, never
		// stack handlers. Only arrival mode re-subscribes, so its text is refreshed every second
		// while a duration is computed once.
		gameEngine.GameTime().OneSecChanged -= SetTimeAtDestination;

		if(showTravelTime)
		{
			timeDescription.text = Language.Get("%%DESCR_TRAVEL_TIME");
		}
		else
		{
			timeDescription.text = Language.Get("%%DESCR_TRAVEL_ARRIVAL");
			gameEngine.GameTime().OneSecChanged += SetTimeAtDestination;
		}		
		
		// Passes !showTravelTime, so the helper receives true in arrival mode.
		timeAtDestination.text = CommonUtils.ArrivalTimeToDestination((int)tradeEngine.CaravanSpeed(), fromTile, toTile, !showTravelTime);
	}
	
	//=============================================================================
	// Select all text when clicked
	//=============================================================================
	private void OnInputSelect(GameObject go, bool state)
	{
		// On focus the field is emptied rather than selected, together with an enabled
		// UIInputExtender; losing focus does nothing.
		if(state)
		{
			UIInput input = go.GetComponent<UIInput>();
			if(input != null)
			{
				input.selected = true;
				input.text = string.Empty;
				UIInputExtender extender = input.GetComponent<UIInputExtender>();
				if(extender != null && extender.enabled)
				{
					extender.SetText(string.Empty, false);
				}
			}
		}
	}
	
	//=============================================================================
	// Add 2'000 resources
	//=============================================================================
	private void AddLumber()
	{
		// Adds 2000 if the stock allows it and caravans can carry the new three-resource total. If
		// the stock is too low but caravans suffice, the field is set to the whole stock;
		// otherwise nothing changes. Example: 1000 typed with 2500 in stock gives 3000, which is
		// over the stock, so the field becomes 2500. The caravan check always uses the full +2000
		// total.
		uint amount = 0;
		UInt32.TryParse(lumberInput.text, out amount);
		amount = amount + 2000;
		uint totalAmount = TotalSelectedAmount();
		totalAmount = totalAmount + 2000;
	    if (amount <= gameEngine.CapitalDetails().lumber && tradeEngine.IsEnoughCaravans(totalAmount)) 
		{
			lumberInput.text = amount + "";
	    } 
		else if (tradeEngine.IsEnoughCaravans(totalAmount)) 
		{
			lumberInput.text = gameEngine.CapitalDetails().lumber + "";
		}
		
		CheckResources();
	}
	
	private void AddStone()
	{
		// Same rule as AddLumber, applied to stone and its stock.
		uint amount = 0;
		UInt32.TryParse(stoneInput.text, out amount);
		amount = amount + 2000;
		uint totalAmount = TotalSelectedAmount();
		totalAmount = totalAmount + 2000;
	    if (amount <= gameEngine.CapitalDetails().stone && tradeEngine.IsEnoughCaravans(totalAmount)) 
		{
			 stoneInput.text = amount + "";
	    }
		else if (tradeEngine.IsEnoughCaravans(totalAmount)) 
		{
			stoneInput.text = gameEngine.CapitalDetails().stone + "";
		}

		CheckResources();
	}
	
	private void AddIron()
	{
		// Same rule as AddLumber, applied to iron and its stock.
		uint amount = 0;
		UInt32.TryParse(ironInput.text, out amount);
		amount = amount + 2000;
		uint totalAmount = TotalSelectedAmount();
		totalAmount = totalAmount + 2000;
	    if (amount <= gameEngine.CapitalDetails().iron && tradeEngine.IsEnoughCaravans(totalAmount)) 
		{
			 ironInput.text = amount + "";
	    } 
		else if (tradeEngine.IsEnoughCaravans(totalAmount)) 
		{
			ironInput.text = gameEngine.CapitalDetails().iron + "";
		}

		CheckResources();
	}
	
	private void CheckResources()
	{
		uint lumberAmount = 0;
		uint stoneAmount = 0;
		uint ironAmount = 0;
		// Unparsable fields count as 0.
		UInt32.TryParse(lumberInput.text, out lumberAmount);
		UInt32.TryParse(stoneInput.text, out stoneAmount);
		UInt32.TryParse(ironInput.text, out ironAmount);

		uint totalAmount = lumberAmount + stoneAmount + ironAmount;
		
		// An attack blocks sending whatever the amounts, and it resets the cached total so the
		// check runs in full afterwards.
		if(gameEngine.currentState == GameEngineLib.EnumTownStateIds.g_TOWN_STATE_UNDER_ATTACK)
		{
			errorLabel.text = Language.Get("%%DESRC_MARKET_TOWN_UNDER_ATTACK");
			sendResourcesButton.isEnabled = false;
			selectedAmount = 0;
			return;
		}
		
		if(totalAmount == 0)
		{
			reservedCaravansLabel.text = "0/" + tradeEngine.AvailableCaravans();
			errorLabel.text = "";
			sendResourcesButton.isEnabled = false;
			selectedAmount = 0;
			return;
		}
		// Skips work while the total is unchanged; the two branches above disable the button and
		// clear selectedAmount, so the next total is checked again.
		if(selectedAmount == totalAmount)
		{
			return;
		}
		selectedAmount = totalAmount;

		// Each resource is compared with its own stock, so a single field above its stock fails
		// the whole send.
		bool enoughResources = (lumberAmount <= gameEngine.CapitalDetails().lumber
					&& stoneAmount <= gameEngine.CapitalDetails().stone
					&& ironAmount <= gameEngine.CapitalDetails().iron);

		if(enoughResources)
		{
			ushort caravansNeeded = tradeEngine.CalculateCaravanNeed(totalAmount);
			// With too few caravans the reserved-caravan label keeps its previous text; only the
			// error label changes.
			if(caravansNeeded > tradeEngine.AvailableCaravans())
			{
				errorLabel.text = Language.Get("%%DESCR_MARKET_NOT_ENOUGH_CARAVANS");
				sendResourcesButton.isEnabled = false;
			}
			else
			{
				errorLabel.text = "";
				reservedCaravansLabel.text = caravansNeeded + "/" + tradeEngine.AvailableCaravans();
				sendResourcesButton.isEnabled = true;
			}
		}
		else
		{
			errorLabel.text = Language.Get("%%ERR_NO_RESOURCES");
			sendResourcesButton.isEnabled = false;
		}
	}
	
	private void SendResources()
	{
		LogError("SendResourcesScript::SendResources - lumber: "+lumberInput.text+", stone: "+stoneInput.text+", iron: "+ironInput.text);
		
		uint lumberAmount = 0;
		uint stoneAmount = 0;
		uint ironAmount = 0;
		UInt32.TryParse(lumberInput.text, out lumberAmount);
		UInt32.TryParse(stoneInput.text, out stoneAmount);
		UInt32.TryParse(ironInput.text, out ironAmount);
		
		// Unparsable fields are sent as 0.
		heroEngine.SendResources(gameEngine.CurrentOwnX(), gameEngine.CurrentOwnY(), targetTown.townX, targetTown.townY, lumberAmount, stoneAmount, ironAmount);
		
		heroEngine.RefreshTownArmies();
		
		// The local capital counts drop by the sent amounts right after the request, before the
		// popup closes.
		gameEngine.CapitalDetails().lumber -= lumberAmount;
		gameEngine.CapitalDetails().stone -= stoneAmount;
		gameEngine.CapitalDetails().iron -= ironAmount;
		
		CloseDialog();
	}
	
	private uint TotalSelectedAmount()
	{
		// Sum used by the Add methods for their caravan check; unparsable fields count as 0.
		uint lumberAmount = 0;
		uint stoneAmount = 0;
		uint ironAmount = 0;
		UInt32.TryParse(lumberInput.text, out lumberAmount);
		UInt32.TryParse(stoneInput.text, out stoneAmount);
		UInt32.TryParse(ironInput.text, out ironAmount);
		return lumberAmount + stoneAmount + ironAmount;
	}
}
