/*
 * Lists the coalitions that a given coalition is at war with. Initialize clears the table and asks
 * the engine for that coalition's enemies. The war-state reply builds one row per state, showing
 * the state and the time left, and then asks for the coalitions' names. The name reply fills in
 * each row's name. Awake subscribes to both engine events and OnDestroy unsubscribes from them.
 */
using UnityEngine;
using System;

public class CoalitionDiplomacyDialog : GameBaseObject
{
	public UITable table;
	public GameObject item;
	public UILabel inWarWith;

	/// <summary>
	/// Cached in Awake. OnDestroy unsubscribes only when it has been set.
	/// </summary>
	private GameEngine gameEngine;

	private void OnDestroy()
	{
		if(gameEngine!=null)
		{
			gameEngine.coalitionWarStatesReceivedEvent -= HandlecoalitionWarStatesReceivedEvent;
			gameEngine.coalitionNamesReceivedEvent -= HandleGameEnginecoalitionNamesReceivedEvent;
		}
	}

	private void Awake ()
	{
		gameEngine = GameEngine.Instance();
		gameEngine.coalitionWarStatesReceivedEvent += HandlecoalitionWarStatesReceivedEvent;
		gameEngine.coalitionNamesReceivedEvent += HandleGameEnginecoalitionNamesReceivedEvent;
	
		inWarWith.text = Language.Get("%%TITLE_IN_WAR_WITH");
	}

    void HandleGameEnginecoalitionNamesReceivedEvent (CoalitionNamesGetJSONMessage.CoalitionInfo[] infos)
	{
		// Each row takes the name of the first info whose coalitionId equals the row's userId.
		// Rows with no match keep the empty name they were given when created.
		for(int i=0; i<table.transform.childCount; i++)
		{
			for(int j=0; j<infos.Length; j++)
			{
				if(table.transform.GetChild(i).GetComponent<PlayerRankItem>().userId == infos[j].coalitionId)
				{
					table.transform.GetChild(i).GetComponent<PlayerRankItem>().playerNameLabel.text = infos[j].name;
					break;
				}
			}
		}
	}
	
	void HandlecoalitionWarStatesReceivedEvent (CoalitionWarStatesGetMessage message)
	{
		LogError("CoalitionDiplomacyDialog - HandlecoalitionWarStatesReceivedEvent, error: "+message.errorId);
		LogError("CoalitionDiplomacyDialog - HandlecoalitionWarStatesReceivedEvent, count: "+message.stateCount);
		
		
		// Sized from stateCount. When errorId is not 0, no rows are added, but the unfilled array
		// is still sent with the names request.
		ushort [] IDs = new ushort[message.stateCount];
		int i=0;
		
		if(message.errorId==0)
		{
			foreach(CoalitionWarStatesGetMessage.CoalitionWarStateDataItem item in message.warStates)
			{
				GameObject newItem = NGUITools.AddChild(table.gameObject, this.item);
				newItem.GetComponent<PlayerRankItem>().userId = item.coalitionId;
				newItem.GetComponent<PlayerRankItem>().populationLabel.text = string.Empty;
				newItem.GetComponent<PlayerRankItem>().playerNameLabel.text = string.Empty;
				// The rank column holds the war state, and the population column is reused below
				// for the time left.
				newItem.GetComponent<PlayerRankItem>().rankNumberLabel.text = item.state.ToString();
				newItem.GetComponent<ButtonInitScript>().buttonId = item.coalitionId;
				// The row's buttonId holds the coalition id, which the click handler receives
				// back.
				newItem.GetComponent<ButtonInitScript>().buttonClickedEvent += HandlebuttonClickedEvent;
				
				
				// Seconds left until timeOfChange, shown as days, hours and minutes. For example,
				// 93780 s gives "1d 2h 3m".
				int time = gameEngine.RemainingTime(item.timeOfChange);
				TimeSpan buildTiemSpan = TimeSpan.FromSeconds(time);
				newItem.GetComponent<PlayerRankItem>().populationLabel.text =  buildTiemSpan.Days + "d " + buildTiemSpan.Hours + "h " + buildTiemSpan.Minutes + "m";
				IDs[i++] = item.coalitionId;
			}
		}
		table.Reposition();
		gameEngine.GetCoalitionNames(IDs);
	}

	void HandlebuttonClickedEvent (int id)
	{
		LogError("CoalitionDiplomacyDialog::HandlebuttonClickedEvent - id: "+id);
		// The id arrives as an int from the button and is cast back to the ushort coalition id.
		gameEngine.uiManager.LaunchCoalitionCard().SetCoalitionValue((ushort)id);
	}

	// Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
    void Update () {
	
	}

	public void Initialize(ushort id)
	{
		for(int i=0; i<table.transform.childCount; i++)
		{
			// Destroy only takes effect at the end of the frame, so the children are still counted
			// during this loop.
			Destroy(table.transform.GetChild(i).gameObject);
		}
		// Detaches the doomed rows at once, so the rows built for the next reply are not mixed
		// with them.
		table.transform.DetachChildren();

		// The rows are rebuilt when the engine raises the war-states event in reply.
		GameEngine.Instance().GetCoalitionEnemies(id);
	}
}
