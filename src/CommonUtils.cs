/*
 * Static helpers for text files, path subdivision between checkpoints, travel time and arrival
 * strings, resource wait and instant build costs, hero stat formulas, building text colors,
 * clearing NGUI containers and an asynchronous DNS lookup. Most are plain functions of their
 * arguments. The arrival string and building color also read GameEngine state, and the time
 * strings take their patterns from LanguageWrapper.
 */
using UnityEngine;
using System.Net;
using System.Collections.Generic;

public class CommonUtils : MonoBehaviour {
	
	/// <summary>
	/// Tries the name as given and then with ".txt" appended, so "InfoData" finds InfoData.txt;
	/// returns null when neither exists or the reader cannot be opened.
	/// </summary>
	public static string ReadTextFile(string sFileName /* e.g., "InfoData.txt" */)
	{
		string fileName = string.Empty;
		if (System.IO.File.Exists(sFileName))
		{
			fileName = sFileName;
		}
		else if(System.IO.File.Exists(sFileName + ".txt"))
		{
			fileName = sFileName + ".txt";
		}
		else
		{
			Debug.Log("Could not find file '"+sFileName+"'.");
			return null;
		}
		
		System.IO.StreamReader sr;
		try
		{
			sr = new System.IO.StreamReader(fileName);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Something went wrong with read.  " + e.Message);
			return null;
		}
		string sTextContents = sr.ReadToEnd();
		sr.Close();
		return sTextContents;
	}
	/// <summary>
	/// A StreamWriter built from a path replaces any existing file, and WriteLine adds a line break
	/// after the contents.
	/// </summary>
	public static void WriteTextFile(string sFilePathAndName, string sTextContents)
	{
		System.IO.StreamWriter sw = new System.IO.StreamWriter(sFilePathAndName);
		sw.WriteLine(sTextContents);
		sw.Flush();
		sw.Close();
	}
	
	/// <summary>
	/// Returns current followed by the original checkpoints, with extra points added wherever a gap
	/// exceeds one sixteenth of the shortest gap between consecutive original checkpoints. Each
	/// added point is a new GameObject whose transform copies the rotation of the point before it.
	/// </summary>
	public static Transform[] EvenOutCheckpointsToShortest(Transform current, Transform[] originalPoints) {
		List<Transform> newPoints = new List<Transform>();
		// -1 means not yet measured; with fewer than two checkpoints it never changes, and the
		// step later falls back to 1.
		float shortestDistance = -1;
		
	    Transform previous = null;
	    foreach (Transform checkpoint in originalPoints) {
			newPoints.Add(checkpoint);
		    if (previous == null)
		        previous = checkpoint;
		    else if (shortestDistance <= 0.001f) {
		    	// Reached for the first gap, and again whenever the minimum so far is at or below
		    	// 0.001; the gap is then taken as is rather than compared, so a near-zero first
		    	// gap does not become the minimum.
		    	shortestDistance = Vector3.Distance(checkpoint.position, previous.position);
		        previous = checkpoint;
		    } else {
		    	float distance = Vector3.Distance(checkpoint.position, previous.position);
		    	if (distance < shortestDistance) {
		    		shortestDistance = distance;
		    	}
		        previous = checkpoint;
		    }
		}

		// current is added only after measuring, so its gap to the first checkpoint is subdivided
		// but never sets the step size.
		newPoints.Insert(0, current);
		
		shortestDistance /= 16;
		
		// A zero or negative step would never shrink a gap, so the step falls back to 1.
		if (shortestDistance <= 0) {
			shortestDistance = 1;
		}
		
		int maxPoints = 10000;
		
		// Each inserted point becomes i+1, so the next pass continues from it toward the same
		// target: with a step of 0.5 and a gap of 2, points land at 0.5, 1.0 and 1.5. maxPoints
		// caps the passes at 10000, and any gaps beyond the cap are left as they are.
		for (int i=0; i < newPoints.Count && i < maxPoints; i++) {
			if (i+1 < newPoints.Count && Vector3.Distance(newPoints[i].position, newPoints[i+1].position) > shortestDistance) {
				GameObject testObject = new GameObject();
				Transform newSpot = testObject.transform;
				
				newSpot.rotation = newPoints[i].rotation;
				newSpot.position = Vector3.MoveTowards(newPoints[i].position, newPoints[i+1].position, shortestDistance);
				newPoints.Insert(i+1, newSpot);
			}
		}
		return newPoints.ToArray();
	} 
	
	public static Transform[] SmoothCorners(Transform[] originalPoints) {
		 List<Transform> newPoints = new List<Transform>();

          return new Transform[1];
	}
	
	/// <summary>
	/// Example: a travel time of 5400 s gives hours 1.5, min 30 and sec 0, formatted as 01:30:00.
	/// </summary>
	public static string TimeToDestination(int heroSpeed, Vector2 start, Vector2 end)
	{
		var travelTime = TravelTime(heroSpeed, start, end);
		float hours =(float)(travelTime/3600);
		float min = (hours - (int)hours)*60;
		float sec = (min - (int)min) * 60;
		
		string outStr = string.Format(LanguageWrapper.GetShortTimeFormat(), (int)hours, (int)min, (int)sec);
		return outStr;
	}
	
	/// <summary>
	/// With useArrivalTime false this returns the duration instead. Otherwise it adds the travel
	/// seconds to the current game time and puts the short date in front only when the arrival
	/// falls on another day or month.
	/// </summary>
	public static string ArrivalTimeToDestination(int heroSpeed, Vector2 start, Vector2 end, bool useArrivalTime=true)
	{
		if (!useArrivalTime)
		{
			return TimeToDestination(heroSpeed,start,end);
		}
		float travelTime = TravelTime(heroSpeed,start,end);
		string arrivalString = string.Empty;
		System.DateTime timeAtArrival = GameEngine.Instance().GameTime().GetCurrentGameTime();
		
		timeAtArrival = timeAtArrival.AddSeconds(travelTime);

		if (timeAtArrival.Day != GameEngine.Instance().GameTime().GetCurrentGameTime().Day || timeAtArrival.Month != GameEngine.Instance().GameTime().GetCurrentGameTime().Month)
		{
			arrivalString += timeAtArrival.ToString(LanguageWrapper.GetShortDateFormat()) + " " + string.Format(LanguageWrapper.GetShortTimeFormat(), timeAtArrival.Hour,timeAtArrival.Minute,timeAtArrival.Second);
		}
		else
		{
			arrivalString += string.Format(LanguageWrapper.GetShortTimeFormat(), timeAtArrival.Hour,timeAtArrival.Minute,timeAtArrival.Second);
		}
		
		return arrivalString;
	}
	
	/// <summary>
	/// heroSpeed is treated as distance per hour and the result is in seconds: a distance of 10 at
	/// speed 20 gives 3600 * 10 / 20 = 1800. The division is done in float, so a speed of 0 gives
	/// infinity rather than an exception.
	/// </summary>
	public static float TravelTime(int heroSpeed, Vector2 start, Vector2 end)
	{
		return (3600 * Vector2.Distance(start, end)/heroSpeed);
	}
	
	/// <summary>
	/// Rounds the straight-line distance to the nearest whole number.
	/// </summary>
	public static int Distance(Vector2 start, Vector2 end)
	{
		return Mathf.RoundToInt(Vector2.Distance(start, end));
	}

    /// <summary>
    /// Each shortfall is divided by that resource's delta, treated as a per-hour rate because the
    /// result is printed in hours, and the longest wait wins. A lumber shortfall of 150 at 100 per
    /// hour gives 1.5, shown as "1h 30m"; resources already covered contribute 0.
    /// </summary>
    public static string TimeNeededUntillEnoughResource(ConstructionCosts.BuildingCost upgradeCost, TownDetails townData)
    {
        int currLumber = (int)(upgradeCost.cost_lumber - townData.lumber);
        int currIron = (int)(upgradeCost.cost_iron - townData.iron);
        int currStone = (int)(upgradeCost.cost_stone - townData.stone);

        float stoneTimeNeeded = 0;
        float ironTimeNeeded = 0;
        float lumberTimeNeeded = 0;
        float timeNeeded = 0;
        
        if (currLumber > 0)
        {
            lumberTimeNeeded = (float)currLumber / (float)townData.lumber_delta;
        }
        if (currIron > 0)
        {
            ironTimeNeeded = (float)currIron / (float)townData.iron_delta;
        }
        if (currStone > 0)
        {
            stoneTimeNeeded = (float)currStone / (float)townData.stone_delta;
        }


        timeNeeded = lumberTimeNeeded;
        timeNeeded = ironTimeNeeded > timeNeeded ? ironTimeNeeded : timeNeeded;
        timeNeeded = stoneTimeNeeded > timeNeeded ? stoneTimeNeeded : timeNeeded;

        int hours = (int)timeNeeded;
        int minutes = (int)((timeNeeded - (int)timeNeeded) * 60);

        return hours.ToString() + "h " + minutes.ToString() + "m";
    }

    /// <summary>
    /// Up to one hour remaining costs 2. Beyond that, the first hour costs 2 plus 1 for each
    /// started half hour: 3601 s gives half_hrs = 1 + 0 / 1800 = 1, so 3 in total, and 10800 s
    /// gives 1 + 7199 / 1800 = 4, so 6.
    /// </summary>
    public static uint CalculateInstaBuildCost(int time_remaining)
    {
        if (time_remaining == 0)
        {
            return 0;
        }

        // Subtracting 1 makes exactly 3600 s still count as within the first hour.
        uint hrs = (uint)((time_remaining - 1) / 3600);

        if (hrs == 0)
        {
            return 2;
        }

        // Set to 1 so only the first hour is priced at 2 and all later time goes into half_hrs.
        hrs = 1;
        uint half_hrs = (uint)(1 + (time_remaining - 1 - hrs * 3600) / 1800);
        uint rubytotal = (hrs * 2) + (half_hrs * 1);

        return rubytotal;
    }

    /// <summary>
    /// True for the eight troop classes listed below and false for any other building type.
    /// </summary>
    public static bool IsClassBarracks(ushort buildingType)
    {

        if (buildingType == (ushort)BuildingProperty.Class.INFANTRY 
           || buildingType == (ushort)BuildingProperty.Class.CAVALLERY 
           || buildingType == (ushort)BuildingProperty.Class.ARCHER 
           || buildingType == (ushort)BuildingProperty.Class.PRIEST
           || buildingType == (ushort)BuildingProperty.Class.SCOUT
           || buildingType == (ushort)BuildingProperty.Class.LIGHT_SUPPORT
           || buildingType == (ushort)BuildingProperty.Class.HEAVY_SUPPORT
           || buildingType == (ushort)BuildingProperty.Class.SIEGE)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, so the children still exist when Reposition
    /// runs, and the fixed child count and indices stay valid through the loop; deactivating each
    /// child first hides it at once.
    /// </summary>
    public static void ClearUITable(UITable table)
    {
        int children = table.transform.childCount;
        for (int i = 0; i < children; i++)
        {
            GameObject go = table.transform.GetChild(i).gameObject;
            go.SetActive(false);
            GameObject.Destroy(go);
        }

        table.Reposition();
        
    }

    /// <summary>
    /// The same steps as ClearUITable, applied to a UIGrid.
    /// </summary>
    public static void ClearUIGrid(UIGrid table)
    {
        int children = table.transform.childCount;
        for (int i = 0; i < children; i++)
        {
            GameObject go = table.transform.GetChild(i).gameObject;
            go.SetActive(false);
            GameObject.Destroy(go);
        }

        table.Reposition();

    }

    /// <summary>
    /// Resolves one host name asynchronously and reports the result through dnsResolvedEvent, with
    /// an empty address list when the lookup fails.
    /// </summary>
    public class DnsResolver
    {
        public delegate void DnsResolved(ResolveState resolveState);
        public event DnsResolved dnsResolvedEvent;
        public class ResolveState
        {
            private string hostName;
            private IPHostEntry resolvedIPs;

            public ResolveState(string host)
            {
                hostName = host;
            }

            public IPHostEntry IPs
            {
                get { return resolvedIPs; }
                set { resolvedIPs = value; }
            }

            public string host
            {
                get { return hostName; }
                set { hostName = value; }
            }
        }

        private ResolveState currentState;

        /// <summary>
        /// Returns at once; the event fires later from the lookup's completion callback, which may
        /// run off Unity's main thread.
        /// </summary>
        public void ResolveIp(string host)
        {
            currentState = new ResolveState(host);
            DoGetHostEntryAsync();
        }

        public void GetHostEntryCallback(System.IAsyncResult ar)
        {
            // The state is taken from the async result rather than from the field, so each
            // completion reports the host it was started for, even if ResolveIp ran again in the
            // meantime.
            currentState = (ResolveState)ar.AsyncState;
            // If the lookup failed, EndGetHostEntry throws and IPs gets an entry with no addresses.
            try
            {
                currentState.IPs = System.Net.Dns.EndGetHostEntry(ar);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Could not resolve '" + currentState.host + "'.  " + e.Message);
                currentState.IPs = new IPHostEntry();
                currentState.IPs.AddressList = new IPAddress[0];
            }
            if (dnsResolvedEvent != null)
            {
                dnsResolvedEvent(currentState);
            }
        }

        public void DoGetHostEntryAsync()
        {
            System.Net.Dns.BeginGetHostEntry(currentState.host, new System.AsyncCallback(GetHostEntryCallback), currentState);
        }
    }

		
		/// <summary>
		/// IRON, LUMBER and STONE each get their own icon name, and any other type falls back to
		/// IconTime.
		/// </summary>
		public static string GetTradeItemIconName(ushort type)
		{
			string myIconName = "IconTime";

            if ((TMerchantDeal.ItemType)type == TMerchantDeal.ItemType.IRON)
            {
				myIconName = "IconIron";
			}
            else if ((TMerchantDeal.ItemType)type == TMerchantDeal.ItemType.LUMBER)
            {
				myIconName =  "IconTree";
			}
            else if ((TMerchantDeal.ItemType)type == TMerchantDeal.ItemType.STONE)
            {
				myIconName =  "IconStone";
			}
			return myIconName;
		}
		
		/// <summary>
		/// Accepts single-quoted JSON by swapping the quotes, then parses every key and value as a
		/// byte, so "{'2':5}" yields slot 2 = 5; byte.Parse throws on anything outside 0 to 255.
		/// Every slot below ItemType.TOTAL that is still missing is then added as 0, except
		/// LEFT_HAND, RIGHT_HAND and HEAD, which default to CAN_NOT_EQUIP. json must not be null.
		/// </summary>
		public static Dictionary<byte, byte> JSonToCharacterData(string json) {
            Dictionary<byte, byte> dict = new Dictionary<byte, byte>();

            json = json.Replace("'", "\"");
            if (json == string.Empty)
            {
            }
            else 
            {
                var jsonObject = MiniJSONWarCaster.Json.Deserialize(json) as  Dictionary<string, object>;
                if (jsonObject != null)
                {
                    foreach (string key in jsonObject.Keys)
                    {
                        byte updateId = byte.Parse(key);
                        var val = jsonObject[key];
                        string valstr = val.ToString();
                        byte updateValue = byte.Parse(valstr);
                        dict.Add(updateId, updateValue);
                    }
                }
            }
            

            for (int i = 0; i < (int)ItemType.TOTAL; i++)
            {
                if (!dict.ContainsKey((byte)i))
                {
                    dict.Add((byte)i, 0);

                    if ((ItemType)i == ItemType.LEFT_HAND
                        || (ItemType)i == ItemType.RIGHT_HAND
                        || (ItemType)i == ItemType.HEAD)
                    {
                        dict[(byte)i] = (byte)ItemCategory.CAN_NOT_EQUIP;
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Grows with the square of the next level: level 3 gives 4 * 4 * 5 = 80.
        /// </summary>
        public static int GetHeroNextLevelCap(byte level)
        {
            return (level + 1) * (level + 1) * 5;
        }

        /// <summary>
        /// With one hit point, power passes through unchanged. Otherwise the result is 10 *
        /// hitPoints * power / 15 in integer arithmetic, so 3 hit points and power 30 give 900 / 15
        /// = 60.
        /// </summary>
        public static ushort GetHeroPower(byte hitPoints, short power)
        {
            if (hitPoints == 1)
            {
                return (ushort)power;
            }
            else
            {
                return (ushort)((10 * hitPoints * power) / 15);
            }
        }

        /// <summary>
        /// Half a point per level: level 4 gives 2.0.
        /// </summary>
        public static float GetHeroBoost(byte level)
        {
            return 0.5f * level;
        }

        /// <summary>
        /// Later checks override earlier ones. The max-level color gives way to the in-progress or
        /// queue color for those statuses. An ACTIVE building below max level gets one fixed color
        /// when resources fall short or there is no TownServer, and another when they suffice. When
        /// no case applies, the default Color32 is returned.
        /// </summary>
        public static Color32 BuildingInfoTextColor(ConstructionCosts.BuildingCost upgCost, byte status, int level, int type)
		{
			Color32 retval = new Color32();
            bool isMax = (GameEngine.Instance().buildingProducts.BuildingMaxLevel((ushort)type) == level);
			if (isMax)
			{
                retval = UIFontStyle.BuildingAtMax;
			}
			
			if (status == (byte)WarConst.TBuildingStatus.NOT_ACTIVE || status == (byte)WarConst.TBuildingStatus.DOWNGRADING)
			{
                retval = UIFontStyle.BuildingInProgress;
			}
			else if (status == (byte)WarConst.TBuildingStatus.CONSTRUCTION_QUEUING || status == (byte)WarConst.TBuildingStatus.CONSTRUCTION_TOBE_QUEUED)
			{
                retval =UIFontStyle.BuildingInQueue;
			}

            if (!isMax && status == (byte)WarConst.TBuildingStatus.ACTIVE)
			{
				bool isEnough = false;
				if (GameEngine.Instance().TownServer != null)
				{
					isEnough = GameEngine.Instance().TownServer.IsEnoughResources(upgCost);
				}
				if (!isEnough)
                {
                    retval = new Color32(233, 102, 60, 255);
				}
				else
				{
                    retval = new Color32(161, 218, 53, 255);
				}
			}

			return retval;
		}
}
