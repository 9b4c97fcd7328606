/*
 * Builds and toggles the expandable detail panel of one inbox entry. Trade entries fill a trade or
 * resource container. Battle entries collect hero rows, per-player divider data and loot totals
 * through the Add methods, and OnClick turns these into grid children the first time it runs.
 * Divider data is keyed by how many heroes had been added when AddDivider was called, so callers
 * must call AddDivider before adding the heroes it heads. ResetLists clears the data and rows so
 * the instance can be refilled. The favorite icon's alpha doubles as the archived state.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageDetails : GameBaseObject {
	/// <summary>
	/// Heroes in the order they were added. Their positions are the keys used by the four
	/// dictionaries below.
	/// </summary>
	private List<ReportInfoGetJSONMessage.ReportBattleHero> heroList = new List<ReportInfoGetJSONMessage.ReportBattleHero>();
	/// <summary>
	/// Divider title, strength, carry and player name per hero index. An entry at index n is drawn
	/// just before the hero at position n (zero based).
	/// </summary>
	private Dictionary<int,string> dividerList = new Dictionary<int, string>();
	private Dictionary<int,string> nameList = new Dictionary<int, string>();
	private Dictionary<int,int> bsList = new Dictionary<int, int>();
	private Dictionary<int,int> carryList = new Dictionary<int, int>();
	
	public InboxMessageData			messageData;
	public int						ordinalIndex;
	public float 					panelOrigHeight = -1f;
	/// <summary>
	/// Original collider height and center, captured on the first SetLayouts call. Negative
	/// infinity marks a value that has not been captured yet.
	/// </summary>
	private float					colliderYScale = float.NegativeInfinity;
	private float					colliderYPos = float.NegativeInfinity;
	private bool					containsBattleDetails = false;

	public UILabel		timeLabel;
	public UILabel		senderlabel;
	public UILabel		descriptionLabel;
	public UILabel		moreLabel;
	public UISprite		favoriteIcon;

	public uint			time;
	public GameObject	battleHeroDetailPrefab;
	public GameObject	divider;
	public GameObject	dividerSummary;
	public GameObject	dividerCellDescr;
	public GameObject	dividerCellSoldiersTitle;
	public GameObject	detailsPanel;
	public GameObject	lootElement;
	/// <summary>
	/// Drives the '&gt;&gt;&gt;' or '&lt;&lt;&lt;' label and the tween direction.
	/// </summary>
	bool 				panelOpened = false;
	int 				heroLineCount= 0;
	int 				heroLineCountActive= 0;
	private float 		dividerIncrease = 0;
	
	public string		receiverName;
	public uint			receivedId;
	public string		reportDbId;
	
	private Definitions defs;

	public UIGrid detailsTable;
	
	/// <summary>
	/// Set once OnClick has built the rows so repeated clicks add no duplicates. ResetLists clears
	/// it.
	/// </summary>
	bool itemsCreated = false;
	
	// TotalWoodForYou
	uint totalWood = 0;
	uint totalIron = 0;
	uint totalStone = 0;
	uint totalGold = 0;

	// TotalWoodForEnemy
	uint totalWoodEnemy = 0;
	/// <summary>
	/// Enemy totals accumulate across AddEnemyPlayerTotalLoot calls, while own totals are
	/// overwritten by AddOwnPlayerTotalLoot.
	/// </summary>
	uint totalIronEnemy = 0;
	uint totalStoneEnemy = 0;
	uint totalGoldEnemy = 0;
	
	/** invite to join an alliance */
	public bool 	isAllianceInvite = false;
	public ushort	allianceId = 0;
	public GameObject tradeContainer;
	public GameObject resourceContainer;
	
	/**
	  * Event handling
	  */
	 public delegate void SetMessageArchived(string reportId, bool archived);
 	 /// <summary>
 	 /// Raised with the report id and the new archived flag when the favorite icon is toggled.
 	 /// </summary>
 	 public event SetMessageArchived setMessageArchivedEvent;
	
	public delegate void DetailsOpened(bool open);
	/// <summary>
	/// Raised with true only when OnClick has just built the rows.
	/// </summary>
	public event DetailsOpened detailsOpenedEvent;
	
	public delegate void InviteAccepted(ushort id);
	public event InviteAccepted inviteAcceptedEvent;
	
	public bool waitingForData = false;

	void Start()
	{
		// More-label clicks go through HandlebuttonClickedEvent, which builds the rows and toggles
		// the panel.
		moreLabel.GetComponent<ButtonInitScript>().buttonClickedEvent += HandlebuttonClickedEvent; 
	}

	public void InitTradeItem(InboxMessageData data)
	{
		// Type 4 shows the three resource amounts. Every other type shows the single-good trade
		// container with counterpart, count and price.
		switch (data.details.tradeInfo.tradeItemType)
		{
		case 4:
			resourceContainer.SetActive(true);
			descriptionLabel.gameObject.SetActive(false);
			MessagingResourceItem resourceItem = resourceContainer.GetComponent<MessagingResourceItem>();
			resourceItem.woodLabel.text  = data.details.tradeInfo.lumber  + "";
			resourceItem.stoneLabel.text = data.details.tradeInfo.stone + "";
			resourceItem.ironLabel.text  = data.details.tradeInfo.iron + "";
			break;
		default:
			tradeContainer.SetActive(true);
			descriptionLabel.gameObject.SetActive(false);
			MessagingTradeItem item  = tradeContainer.GetComponent<MessagingTradeItem>();
			
			// If someone else sent the message, the sender is shown as seller. If the player sent
			// it, the receiver is shown as buyer.
			if(data.senderId != GameEngine.Instance().PlayerId())
			{
				item.actorLabel.text = Language.Get("%%TITLE_TRADE_SELLER") ;
				item.actorValue.text = data.senderName;
			}
			else
			{
				item.actorLabel.text = Language.Get("%%TITLE_TRADE_BUYER") ;
				item.actorValue.text = data.receiverName;
			}
			
			item.priceLabel.text = Language.Get("%%TITLE_TRADE_PRICE") ;
			item.goodsLabel.text = Language.Get("%%TITLE_TRADE_GOODS") ;
			item.goodsValue.text = data.details.tradeInfo.tradeItemCount.ToString();
			
			// All three good icons are hidden first, so only the one matching the item type shows.
			// An unmatched type shows none.
			item.iron.gameObject.SetActive(false);
			item.wood.gameObject.SetActive(false);
			item.stone.gameObject.SetActive(false);
			
			switch(data.details.tradeInfo.tradeItemType)
			{
			case (int)GameEngineLib.EnumTradeItems.g_TRADE_ITEM_IRON:
				item.iron.gameObject.SetActive(true);
				break;
			case (int)GameEngineLib.EnumTradeItems.g_TRADE_ITEM_LUMBER:
				item.wood.gameObject.SetActive(true);
				break;
			case (int)GameEngineLib.EnumTradeItems.g_TRADE_ITEM_STONE:
				item.stone.gameObject.SetActive(true);
				break;
			}
			item.priceValue.text = data.details.tradeInfo.tradeItemPrice.ToString();
			break;
		}
	}
	
	
	
	/// <summary>
	/// Zeroes both sets of loot totals, clears every collected list and removes all rows, so the
	/// entry can be filled again and OnClick will rebuild.
	/// </summary>
	public void ResetLists()
	{
		// Reset loot totals
		totalWood = 0;
		totalIron = 0;
		totalStone = 0;
		totalGold = 0;
		
		totalWoodEnemy = 0;
		totalIronEnemy = 0;
		totalStoneEnemy = 0;
		totalGoldEnemy = 0;
		
		heroList.Clear();
		itemsCreated = false;
		dividerList.Clear();
		nameList.Clear();
		bsList.Clear();
		carryList.Clear();

		// Object.Destroy only takes effect at the end of the frame, so indexing with GetChild
		// stays valid through the loop. DetachChildren then removes the rows at once, so
		// Reposition does not lay out rows that are waiting to be destroyed.
		for (int index=0; index < detailsTable.transform.childCount; ++index)
		{
			Object.Destroy(detailsTable.transform.GetChild(index).gameObject);
		}
		detailsTable.transform.DetachChildren();
		detailsTable.Reposition();
	}
	
	
	private void FavoriteClicked()
	{
		// Full alpha means archived and SpriteAlphaValue means not archived. The click flips
		// between the two, and the event reports true whenever the new alpha is not
		// SpriteAlphaValue.
		if(favoriteIcon.color.a == UIFontStyle.SpriteAlphaValue)
		{
			favoriteIcon.color = new Color(favoriteIcon.color.r,favoriteIcon.color.g,favoriteIcon.color.b,1);
		}
		else
		{
			favoriteIcon.color = new Color(favoriteIcon.color.r,favoriteIcon.color.g,favoriteIcon.color.b,UIFontStyle.SpriteAlphaValue);
		}
		
		if(setMessageArchivedEvent != null)
		{
			setMessageArchivedEvent(reportDbId, (favoriteIcon.color.a == UIFontStyle.SpriteAlphaValue) ? false : true);
		}
	}

	/// <summary>
	/// Sets the icon for a known archived state without raising setMessageArchivedEvent.
	/// </summary>
	public void IsArchived(bool archived)
	{
		if(archived)
		{
			favoriteIcon.color = new Color(favoriteIcon.color.r,favoriteIcon.color.g,favoriteIcon.color.b,1);
		}
		else
		{
			favoriteIcon.color = new Color(favoriteIcon.color.r,favoriteIcon.color.g,favoriteIcon.color.b,UIFontStyle.SpriteAlphaValue);
		}
	}
	
	private void HandlebuttonClickedEvent(int id)
	{
	    LogError( "MessageDetails::HandlebuttonClickedEvent" );
		
		UIButtonTween tweener = gameObject.GetComponent<UIButtonTween>();
		
		// OnClick runs before the toggle, so the rows exist before the panel first opens.
		OnClick();
		
		// Open / close details
		if(panelOpened)
		{
			panelOpened = false;
			moreLabel.text = ">>>";
			tweener.Play(false);
		}
		else
		{
			panelOpened = true;
			moreLabel.text = "<<<";
			tweener.Play(true);
		}
	}
	
	/// <summary>
	/// Toggles the same state and label as HandlebuttonClickedEvent, but plays no tween and builds
	/// no rows.
	/// </summary>
	private void HandleExpand()
	{
	    LogError( "MessageDetails::HandleExpand" );
		
		if(panelOpened)
		{
			panelOpened = false;
			moreLabel.text = ">>>";
		}
		else
		{
			panelOpened = true;
			moreLabel.text = "<<<";
		}
	}
	
	public void IsExpandable(bool expandable)
	{
		moreLabel.gameObject.SetActive(expandable);
	}
	
	void Awake()
	{
		dividerIncrease = 0;
	}
	
	/// <summary>
	/// Records divider data for the next hero to be added. For example, after three AddHeroDetail
	/// calls the key is 3, so OnClick draws this divider before the fourth hero. A repeated call at
	/// the same count keeps the first values.
	/// </summary>
	public void AddDivider (string title, int battleStrenght, int totalCarry, string playerName)
	{
		if(!dividerList.ContainsKey(heroList.Count))
		{
			dividerList.Add(heroList.Count, title);
		}
		if(!bsList.ContainsKey(heroList.Count))
		{
			bsList.Add(heroList.Count, battleStrenght);
		}
		if(!carryList.ContainsKey(heroList.Count))
		{
			carryList.Add(heroList.Count, totalCarry);
		}
		
		if(!nameList.ContainsKey(heroList.Count))
		{
			nameList.Add(heroList.Count, playerName);
		}
	}
	
	public void AddHeroDetail(ReportInfoGetJSONMessage.ReportBattleHero heroInput)
	{
		heroList.Add(heroInput);
	}
	
	public void AddOwnPlayerTotalLoot(uint wood, uint stone, uint iron, uint gold)
	{
		totalWood = wood;
		totalStone = stone;
		totalIron = iron;
		totalGold = gold;
	}
	
	public void AddEnemyPlayerTotalLoot(uint wood, uint stone, uint iron, uint gold)
	{
		totalWoodEnemy += wood;
		totalStoneEnemy += stone;
		totalIronEnemy += iron;
		totalGoldEnemy += gold;
	}

	public void SetLayouts()
	{
		// Counts the rendered lines by splitting on newlines, then adds one. For example, two
		// lines give 3.
		int processedTextLength = descriptionLabel.processedText.Split(new string[]{"\n"}, System.StringSplitOptions.None).Length;
		
		processedTextLength++;
		BoxCollider despriptionCollider = this.gameObject.GetComponent<BoxCollider>();
		// The base values are cached only once, so later calls scale from the original size rather
		// than the enlarged one.
		if(float.IsNegativeInfinity(colliderYPos))
			colliderYPos = despriptionCollider.center.y;
		
		if(float.IsNegativeInfinity(colliderYScale))
			colliderYScale = despriptionCollider.size.y;
		
		// The height becomes base height times count, and the center moves down by half the growth
		// so the top edge stays put. With base height 20, center 0 and a count of 3, the size
		// becomes 60 and the center -20, and the top is still at 10.
		despriptionCollider.size = new Vector3(despriptionCollider.size.x, colliderYScale * processedTextLength, despriptionCollider.size.z);
		despriptionCollider.center = new Vector3(despriptionCollider.center.x,colliderYPos  - ((despriptionCollider.size.y - colliderYScale) / 2), despriptionCollider.center.z);
	}
	
	public void OnClick () {
		
		// The message context opens on every click, while rows are built only once.
		GameEngine.Instance().uiManager.LaunchMessageContext().Initialize(messageData);
		
		if (heroList != null && heroList.Count > 0 && !itemsCreated)
		{
			LogError("launch details");
			heroLineCountActive = 0;
			itemsCreated = true;
			
			// Start battle reports code here.
			uint ownerHeroStrength = 0;
			foreach (ReportInfoGetJSONMessage.ReportBattleHero hero in heroList) {
				if (hero.heroOwnerId == GameEngine.Instance().PlayerId()) {
					ownerHeroStrength += hero.battleStrength;
				}
			}
			
			// add total loot container
			if (totalWood > 0 || totalIron > 0 || totalStone > 0 || totalGold > 0) 
			{
				GameObject ownerLoot = NGUITools.AddChild (detailsTable.gameObject, lootElement);
				ownerLoot.name = "0";
				
				PlayerLootElementScript scr = ownerLoot.GetComponent<PlayerLootElementScript>();
				scr.AddLoot(totalWood, totalStone, totalIron, totalGold, false);
			} else {
				Log("No loot");
			}
	
			if (totalWoodEnemy > 0 || totalIronEnemy > 0 || totalStoneEnemy > 0 || totalGoldEnemy > 0) 
			{
				GameObject ownerLoot = NGUITools.AddChild (detailsTable.gameObject, lootElement);
				ownerLoot.name = "01";
				
				PlayerLootElementScript scr = ownerLoot.GetComponent<PlayerLootElementScript>();
				scr.AddLoot(totalWoodEnemy, totalStoneEnemy, totalIronEnemy, totalGoldEnemy, true);
			} else {
				Log("No loot");
			}
		
			// Every later row is named '1' plus this counter padded to ten digits. For example, 3
			// gives '10000000003', so string order matches creation order.
			int dndx= 1;
			foreach(ReportInfoGetJSONMessage.ReportBattleHero hero in heroList) 
			{
				Log("Item to be instantiated: " + heroLineCountActive);
				string txt = string.Empty;
				int bs = 0;
				int carry = 0;
				string name = string.Empty;
				// A divider entry at this hero index adds up to four rows before the hero: the
				// player-name divider if its title is not empty, a summary if strength or carry is
				// positive, and then both column header rows.
				if(dividerList.ContainsKey(heroLineCountActive))
				{
					dividerList.TryGetValue(heroLineCountActive, out txt);
					bsList.TryGetValue(heroLineCountActive, out bs);
					carryList.TryGetValue(heroLineCountActive, out carry);
					nameList.TryGetValue(heroLineCountActive, out name);

					if (txt != string.Empty) 
					{
						// Add divider (player name)
						GameObject gO = NGUITools.AddChild(detailsTable.gameObject , divider);
						gO.name = "1" + dndx.ToString("D10");
						// Only the first row hides its top divider line.
						if(dndx == 1 && gO.GetComponent<Detail_dividerScript>().topDivider != null)
						{
							gO.GetComponent<Detail_dividerScript>().topDivider.gameObject.SetActive(false);
						}
						else if(gO.GetComponent<Detail_dividerScript>().topDivider != null)
						{
						
							gO.GetComponent<Detail_dividerScript>().topDivider.gameObject.SetActive(true);
						}
						dndx++;
						gO.GetComponent<Detail_dividerScript>().title.text = txt;
					}
					
					if (bs > 0 || carry > 0)
					{
						// Add divider battle strength
						GameObject s = NGUITools.AddChild(detailsTable.gameObject , dividerSummary);
						s.name = "1" + dndx.ToString("D10");
						dndx++;
						// For example, name 'A', strength 120 and carry 50 give 'A: <strength
						// label>: 120, <capacity label> 50'.
						s.GetComponent<Detail_dividerScript>().title.text = name + ": " +  Language.Get("%%TITLE_BATTLE_STRENGHT") + ": " + bs;
						// Add divider total loot capacity
						if(carry > 0)
						{
							s.GetComponent<Detail_dividerScript>().title.text = s.GetComponent<Detail_dividerScript>().title.text + ", " + Language.Get("%%TITLE_LOOT_CAPACITY") + " " + carry;
						}
					}
					
					GameObject g=  NGUITools.AddChild(detailsTable.gameObject , dividerCellSoldiersTitle);
					g.name = "1" + dndx.ToString("D10");
					dndx++;
					g = NGUITools.AddChild(detailsTable.gameObject , dividerCellDescr);
					g.name = "1" + dndx.ToString("D10");
					dndx++;
				}
				
				// Add hero panel to the list
				GameObject heroGui = NGUITools.AddChild(detailsTable.gameObject, battleHeroDetailPrefab);
				heroGui.name = (heroLineCountActive+1).ToString() + heroGui.name;
				HeroReportDetailScripts heroScript = heroGui.GetComponent<HeroReportDetailScripts>();
				
			    GameEngine game = GameEngine.Instance();
			    defs = game.GetComponent<Definitions>();
				string heroClass = defs.HeroClass(hero.heroClass);
				
				// The last flag marks whether the hero belongs to the local player.
				heroScript.AddHeroDetails(hero.heroName,
				                          hero.experienceGain,
				                          hero.hitPointChangeProcent,
				                          hero.soldiersBeforeBattle,
				                          hero.soldiersInjuredInBattle,
				                          hero.soldiersRemaining,
				                          hero.heroOwnerId == GameEngine.Instance().PlayerId(),
				                          heroClass);
				heroLineCountActive++;
				// The final name follows the shared counter, so the hero sorts after its divider
				// rows.
				heroGui.name = "1" + dndx.ToString("D10");
				dndx ++;
			}
			// Reposition runs once, after all rows exist, so the grid lays them out in a single
			// pass.
			detailsTable.Reposition();
			
			// Tell the manager that the details have been opened
			if(detailsOpenedEvent != null)
			{
				detailsOpenedEvent(true);
			}
		}
	}
}
