/*
 * A countdown list row with a name, a time and a status icon. Building rows pick a hammer or
 * demolition icon from the town's building details, and retry each frame until those details
 * exist. For armies, SetStatusType chooses the icon and color from the mobile state. In two attack
 * states it blinks the icon between warningColor and white every half second.
 */
using GameEngineLib;
using UnityEngine;

public class HeroMoveCountdown : CountdownItemBaseObject
{
	/// <summary>
	/// Hides the inherited Component.name. This string is what UpdateName shows, not the game
	/// object's name.
	/// </summary>
	public string name;
	public string mode;
	public ushort heroId;
	public uint ownedId;
	public ushort targetX;
	public ushort targetY;
	public ushort originY;
	public ushort originX;
	public uint timeOfArrival;
	public UISprite statusBackground;
	public bool isEnemyArmy = false;
	public bool isReinforce = false;
	public bool isReturning = false;
	/// <summary>
	/// Set when the building details were missing. Update retries the lookup while it stays set.
	/// </summary>
	bool initFailed = false;
	private Color safeColor = new Color32(126, 185, 255, 255);
	private Color returningColor = new Color32(160, 231, 27, 255);
	TownGameServer townServer = null;
	
	/// <summary>
	/// Last state passed to SetStatusType. Blinking starts only when the state changes, since
	/// GlobalCountDownOSD calls SetStatusType every tick for enemy rows.
	/// </summary>
	private byte currentState = (byte)GameEngineLib.MobileStates.STATE_PLAYER_YGGDRASIL;

	/// <summary>
	/// Training rows swap the status icon for a class icon, and building rows look up their block
	/// in the town. Army rows set nothing here.
	/// </summary>
	void Start ()
	{
		if (itemType == CountdownItemBaseObject.ItemType.Training)
		{
			statusIcon.transform.parent.gameObject.SetActive(false);
			classIcon.transform.parent.gameObject.SetActive(true);
			classIcon.spriteName = GameEngine.Instance().GetComponent<Definitions>().HeroUnitIconSmallName (classId);
		}
		else if (itemType == CountdownItemBaseObject.ItemType.Building)
		{
			statusIcon.transform.parent.gameObject.SetActive(true);
			townServer = GameObject.FindGameObjectWithTag("Landscape").GetComponent<TownGameServer>();
			BuildingDetails bd = townServer.GetBuildingDetails((ushort) blockId);
			if (bd != null) {
				initFailed = false;
				if (bd.buildingStatus == (byte) Definitions.BuildingStateBehavior.STG_UNDER_CONSTRUCTION) {
					statusIcon.spriteName = "IconHammer";
				} else if (bd.buildingStatus == (byte) Definitions.BuildingStateBehavior.STG_UNDER_DEMOLITION) {
					statusIcon.spriteName = "IconHammerDemolition";
				}
			} else {
				initFailed = true;
			}
		}
	}
	
	public void UpdateName()
	{
		namelabel.text = name;
	}

	void Update () {
		// townServer is set only for building rows, so no other kind of row retries.
		if (initFailed && townServer != null) {
			BuildingDetails bd = townServer.GetBuildingDetails((ushort) blockId);
			if (bd != null) {
				initFailed = false;
				if (bd.buildingStatus == (byte) Definitions.BuildingStateBehavior.STG_UNDER_CONSTRUCTION) {
					statusIcon.spriteName = "IconHammer";
				} else if (bd.buildingStatus == (byte) Definitions.BuildingStateBehavior.STG_UNDER_DEMOLITION) {
					statusIcon.spriteName = "IconHammerDemolition";
				}
			} else {
				initFailed = true;
			}
		}
	}

	/// <summary>
	/// Exact attack states are tested first, then the range from STATE_HERODEFENDINGPLAYER2 to
	/// STATE_HEROATTACKMONSTER, then the caravan states. Any other state shows the shield icon for
	/// reinforcements or non-returning armies, and the returning icon otherwise.
	/// </summary>
	public void SetStatusType(byte type)
	{
		string iconString = string.Empty;

		if (type == (byte)GameEngineLib.MobileStates.STATE_HEROATTACKINGPLAYER3)
		{
			iconString = "RaidIcon";
			// Stops any blinking left over from an earlier state.
			CancelInvoke("ChangeColor");
			if (isEnemyArmy)
			{
				statusIcon.color = warningColor;
			}
		}
		else if (type == (byte)GameEngineLib.MobileStates.STATE_HEROATTACKINGPLAYER2)
		{
			iconString = "AttackIcon";
			CancelInvoke("ChangeColor");
			if (isEnemyArmy)
			{
				statusIcon.color = warningColor;
			}
		}
		else if (type == (byte)GameEngineLib.MobileStates.STATE_PLAYERHERODEFENDINGFROMATTACK3)
		{
			iconString = "RaidIcon";
			statusIcon.color = warningColor;
			// Calling InvokeRepeating again would add a second timer, so blinking starts only on
			// entry into this state.
			if (currentState != type)
			{
				InvokeRepeating("ChangeColor", 0.5f, 0.5f);
			}
		}
		else if (type == (byte)GameEngineLib.MobileStates.STATE_PLAYERHEROATTACKINGPLAYER2)
		{
			iconString = "AttackIcon";
			statusIcon.color = warningColor;
			if (currentState != type)
			{
				InvokeRepeating("ChangeColor", 0.5f, 0.5f);
			}
		}
		else if (type >= (byte)GameEngineLib.MobileStates.STATE_HERODEFENDINGPLAYER2 &&
		         type <= (byte)GameEngineLib.MobileStates.STATE_HEROATTACKMONSTER)
		{
			iconString = "MissionIcon";
			statusIcon.color = Color.white;
			CancelInvoke("ChangeColor");
		}
		else if (type == (byte)GameEngineLib.MobileStates.STATE_CARAVAN_OUTBOUND || type == (byte)GameEngineLib.MobileStates.STATE_CARAVANTORETURN)
		{
			iconString = "IconUnitCaravan";
			statusIcon.color = Color.white;
			CancelInvoke("ChangeColor");
			if (isEnemyArmy)
			{
				// Foreign caravans use safeColor and own returning caravans use returningColor.
				// Own outbound caravans stay white.
				statusIcon.color = safeColor;
			}
			else if (type == (byte)GameEngineLib.MobileStates.STATE_CARAVANTORETURN)
			{
				statusIcon.color = returningColor;
			}
		}
		else if (isReinforce || !isReturning)
		{
			iconString = "ShieldForShieldTime";
			if (isReinforce)
			{
				statusIcon.color = safeColor;
			}
			CancelInvoke("ChangeColor");
		}
		else
		{
			iconString = "ReturningTroopsManIcon";
			statusIcon.color = Color.white;
			CancelInvoke("ChangeColor");
		}

		statusIcon.spriteName = iconString;
		currentState = type;
	}

	public static Color warningColor = new Color32(255, 75, 75, 255);

	/// <summary>
	/// Called every half second by InvokeRepeating. The comparison is exact, so any color other
	/// than warningColor turns into warningColor on the first call.
	/// </summary>
	private void ChangeColor()
	{
		if (statusIcon.color == warningColor)
		{
			statusIcon.color = Color.white;
		}
		else
		{
			statusIcon.color = warningColor;
		}
	}
}
