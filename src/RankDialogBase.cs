/*
 * Base for ranking dialogs that show a scrolling list of player or coalition rank rows and fetch
 * more ranks from the engine when the user drags past either end. While the mouse is held, Update
 * tracks the top visible rank in currentToppesIndex and derives the drag direction from vertical
 * mouse movement. At the bottom or top of the scroll bar it requests maxItemsVisible later or
 * earlier ranks. Each request sets waitForResponse, and no request is sent while it is set.
 * AddRankRow builds rows, ClearAllRanks removes them, and scrollToIndex moves the bar to a rank
 * that is already loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RankDialogBase : Popup 
{
	/// <summary>
	/// The page size of every rank request, and the number of rows stepped back when the bar is at
	/// its bottom.
	/// </summary>
	public static int maxItemsVisible = 30;
	
	public UIInput searchInput;
	public UIDraggablePanel dragPanel;
	
	public List<PlayerRankItem> rankItems = new List<PlayerRankItem>();
	
	public string previousSearchString = string.Empty;
	public bool initRanks = true;
	
	public float prevScrollY;
	public float prevScrollYScrolling;
	/// <summary>
	/// Holds a rank counted from 0, except inside the top-end branch of Update, where it briefly
	/// holds a row index.
	/// </summary>
	public int currentToppesIndex = 0;
	public bool scrollToIndexWhenAvailable = false;
	
	public GameEngineLib.EnumRanksSort currentSubFilter;
	public SelectedFilter currentFilter;
	public bool waitForResponse;
	public bool scrollToLast;
	public bool scrollToFirst;
	
	public enum SelectedFilter
	{
		PlayerRanking = 0,
		CoalitionRanking = 1,
		Campaigns = 2
	}

	/// <summary>
	/// NaN means no press is being tracked, so the first held frame records a reference position
	/// and yields no direction.
	/// </summary>
	public float prevMouseY = float.NaN;
	public int lastRank = -1;
	public bool isActive = true;
	
	void Update()
    {
		if(!isActive)
		{
			return;
		}
		
        if (Input.GetMouseButton(0))
        {
            // Maps the scroll value 0..1 onto a row index. For example, with 61 rows and a scroll
            // value of 0.5 the index is 0.5 * 60 = 30.
            int index =  (int) (dragPanel.verticalScrollBar.scrollValue * (rankItems.Count-1));

            if (index >= 0 && index < rankItems.Count)
            {
                // At the very bottom the index would be the last row, so it steps back one page to
                // approximate the top visible row. With 61 rows the index is 60 - 30 = 30.
                if (dragPanel.verticalScrollBar.scrollValue == 1.0f)
                {
					index -= maxItemsVisible;
					if (index < 0)
					{
						index = 0;
					}
                }
				
				if (index < rankItems.Count)
				{
					if (currentToppesIndex >= 0)
					{
						currentToppesIndex = rankItems[index].currentRank;
					}
				}
            }
            
	        prevScrollY = dragPanel.verticalScrollBar.scrollValue;
        }
		
        // dir is compared against the position recorded when the press began: 1 if the mouse is
        // now higher, -1 if lower, 0 if level.
        int dir = 0;

		if (Input.GetMouseButton(0))
		{
			if (float.IsNaN(prevMouseY))
			{
				prevMouseY = Input.mousePosition.y;
				dir = 0;
			}
			else
			{
				if (prevMouseY - Input.mousePosition.y < 0)
				{
					dir = 1;
				}
				else if (prevMouseY - Input.mousePosition.y > 0)
				{
					dir = -1;
				}
				else 
				{
					dir = 0;
				}
			}
		}
		else
		{
			prevMouseY = float.NaN;
		}
		
        //loot is different	
		if (currentSubFilter != GameEngineLib.EnumRanksSort.g_RANKS_SORT_LOOT || rankItems.Count < GameEngine.lootRankLimit)
		{		
		   // At the bottom with an upward drag, the next page starts maxItemsVisible after the top
		   // visible rank. For example, a top rank of 30 with a page of 30 requests ranks from 60.
		   if (dragPanel.verticalScrollBar.scrollValue == 1.0f && dir == 1)
		   {
					//we are at the end
					prevMouseY = float.NaN;
					// Clearing the reference position makes the next held frame start a new
					// comparison instead of repeating this branch.
					dir = 0;
                    scrollToFirst = true;
                    // Coalition and campaign lists are fetched through GetCoalitionRank with the
                    // player's coalition id. Player lists are fetched through GetPlayerRank.
                    if (currentFilter == SelectedFilter.CoalitionRanking || currentFilter == SelectedFilter.Campaigns)
                    {
						if (!waitForResponse)
						{
							waitForResponse = true;
							gameEngine.GetCoalitionRank((ushort) (currentToppesIndex+maxItemsVisible), 
								gameEngine.PlayerDetails().coalitionId,currentSubFilter,(byte)maxItemsVisible,true);
						}
                    }
                    else
                    {
						if (!waitForResponse)
						{
							waitForResponse = true;						
		               	    gameEngine.GetPlayerRank(currentSubFilter,currentToppesIndex+maxItemsVisible, 
								(byte)maxItemsVisible,true);
						}
                    }
		   }

		   // At the top with a downward drag, the page before the top visible row is requested.
		   if (dragPanel.verticalScrollBar.scrollValue == 0.0f && dir == -1)
		   {
					//we are at the end
					prevMouseY = float.NaN;
					dir = 0;
					prevScrollYScrolling = dragPanel.verticalScrollBar.scrollValue;
					Log ("RankDialogBase::Update - get previous ranks...");
					
					Log ("RankDialogBase::Update - current top index = "+currentToppesIndex);
					// Converts the stored rank into the row index of the row holding it. If no row
					// holds that rank, the value stays a rank.
					for (int i=0; i<rankItems.Count; i++)
					{						
						if (rankItems[i].currentRank == currentToppesIndex)
						{
							currentToppesIndex = i;
							break;
						}
					}
					if (currentToppesIndex >= 0 && currentToppesIndex < rankItems.Count)
					{
						scrollToLast = true;
						
						if (currentFilter == SelectedFilter.CoalitionRanking || currentFilter == SelectedFilter.Campaigns)
	                    {
							// When fewer than a page of ranks lie above the top row, the request
							// starts from rank 0 instead, unless the top row is already rank 0.
							// For example, a top rank of 12 with a page of 30 requests from 0.
							if (rankItems[currentToppesIndex].currentRank-maxItemsVisible < 0)
							{
								if (rankItems[currentToppesIndex].currentRank != 0 && !waitForResponse && 
									currentToppesIndex < rankItems.Count)
								{
									waitForResponse = true;
									LogError ("RankDialogBase::Update, get colaition rank 2, from index 0");
									gameEngine.GetCoalitionRank(0, gameEngine.PlayerDetails().coalitionId,
		                                                    currentSubFilter,
		                                                    (byte)maxItemsVisible, true);
								}
							}
							else if(!waitForResponse && currentToppesIndex < rankItems.Count && currentToppesIndex >= 0)
							{
								waitForResponse = true;
			                    // Otherwise the full page just before the top row is requested.
			                    // For example, a top rank of 45 with a page of 30 requests from
			                    // 15.
			                    gameEngine.GetCoalitionRank((ushort)(rankItems[currentToppesIndex].currentRank-maxItemsVisible),
			                                            gameEngine.PlayerDetails().coalitionId,
			                                            currentSubFilter,
			                                            (byte)maxItemsVisible, true);
							}
	                    }
	                    else
	                    {
							// The same choice for player lists: start from 0 when less than a page
							// lies above, otherwise start one page earlier.
							if (currentToppesIndex < rankItems.Count && rankItems[currentToppesIndex].currentRank-maxItemsVisible < 0 && currentToppesIndex >= 0)
							{
								if (rankItems[currentToppesIndex].currentRank != 0  && !waitForResponse)
								{
									waitForResponse = true;
									gameEngine.GetPlayerRank(currentSubFilter,0,(byte)maxItemsVisible,true);
								}
							}
							else if (!waitForResponse && currentToppesIndex < rankItems.Count && currentToppesIndex >= 0)
							{
								waitForResponse = true;
								gameEngine.GetPlayerRank(currentSubFilter,rankItems[currentToppesIndex].currentRank-maxItemsVisible,
		                                         (byte)maxItemsVisible,true);
							}
	                    }
					}

					// Converts the row index back into that row's rank, so the field holds a rank
					// again.
					if (currentToppesIndex < rankItems.Count && currentToppesIndex >= 0)
					{
						currentToppesIndex = rankItems[currentToppesIndex].currentRank;
					}
				}
				else
				{
					// Tracks the bar value on every frame in which no top-end request is
					// triggered.
					prevScrollYScrolling = dragPanel.verticalScrollBar.scrollValue;
				}
		}
    }
	
	/// <summary>
	/// Sets the bar to the row's fraction of the list. For example, row 15 of 31 rows gives 15 / 30
	/// = 0.5. Nothing happens if the rank is not loaded or fewer than two rows exist, which keeps
	/// the divisor above zero.
	/// </summary>
	public void scrollToIndex(int index)
	{
        LogError("RankDialogBase::scrollToIndex - index: "+ index);
		//find index in our list
		int indexInItems = -1;
		for (int i=0; i<rankItems.Count; i++)
		{
			if (rankItems[i].currentRank == index)
			{
				indexInItems = i;
				break;
			}
		}	
		
		LogError ("RankDialogBase::scrollToIndex - indexInItems: " + indexInItems);
		if (indexInItems > -1 && indexInItems <= rankItems.Count && rankItems.Count > 1)
		{
			
			if (!float.IsNaN((float)indexInItems/((float) (rankItems.Count-1))))
			{
				dragPanel.verticalScrollBar.scrollValue = (float)indexInItems/((float) (rankItems.Count-1));
			}
		}
	}	

	/// <summary>
	/// Adds the row of one rank under table, its score shown, unless the list holds that rank
	/// already; then it gives null. Ranks count from 0, the shown number from 1.
	/// </summary>
	protected PlayerRankItem AddRankRow(GameObject table, GameObject rowPrefab, ushort rank, uint userId, string name, long score)
	{
		if (rankItems.Exists(item => item.currentRank == rank))
		{
			return null;
		}
		GameObject row = NGUITools.AddChild(table, rowPrefab);
		// The table lays its rows out by name.
		row.name = rank.ToString("00000");
		PlayerRankItem rankItem = row.GetComponent<PlayerRankItem>();
		rankItem.userId = userId;
		rankItem.plName = name;
		rankItem.currentRank = rank;
		rankItem.rankNbr = rank + 1;
		rankItem.population = score;
		rankItem.rankNumberLabel.text = rankItem.rankNbr.ToString();
		rankItem.playerNameLabel.text = name;
		rankItem.populationLabel.text = score.ToString();
		// The background color follows the rank's parity, not the row's position in the list.
		rankItem.backgroundSprite.color = rank % 2 == 0 ? UIFontStyle.SpriteListItemEvenColor : UIFontStyle.SpriteListItemOddColor;
		rankItems.Add(rankItem);
		return rankItem;
	}

	/// <summary>
	/// Removes every rank row from table.
	/// </summary>
	protected void ClearAllRanks(GameObject table)
	{
		// Each row is detached before Destroy because Destroy takes effect at the end of the
		// frame, and the Reposition call below would otherwise still see the rows.
		for (int i = 0; i < rankItems.Count; i++)
		{
			rankItems[i].transform.parent = null;
			Destroy(rankItems[i].gameObject);
		}
		rankItems.Clear();
		table.GetComponent<UITable>().Reposition();
		// Resets the panel so an emptied list does not keep its old scroll offset.
		dragPanel.ResetPosition();
	}
}
