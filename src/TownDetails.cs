/*
 * Keeps client-side state for one town: resources with their limits and change rates, owner,
 * state, settings, and a list of 100 building slots. ParseTownDetails copies the coordinates and
 * settings from a combined town message, then feeds its parts to the data, resource and building
 * parsers. The other methods read or adjust the stored resources and slots, such as checking a
 * building cost against stock and subtracting it.
 */
using GameEngineLib;
using System.Collections;
using UnityEngine;

public class TownDetails : GameLogObject
{
    public string name = string.Empty;

    public ushort townX;

    public ushort townY;

    public ushort tile_type;

    public uint owner_player;

    public string owner_name = string.Empty;

    public uint food;

    public uint food_max;

    public int food_delta;

    public uint iron;

    public uint iron_max;

    public short iron_delta;

    public uint lumber;

    public uint lumber_max;

    public short lumber_delta;

    public uint stone;

    public uint stone_max;

    public short stone_delta;

    public uint population_count;

    public uint unit_maintenance_cost;

    public byte settingDefenceLimit;

    public byte settingsAllowReinforcements;

    public byte townState;

    public uint stateTimeRemaining;

    public event TownStateChanged townStateChangedEvent;

    public delegate void TownStateChanged(EnumTownStateIds state);

    public ArrayList buildingSlots;

    /// <summary>
    /// Starts with slots 0 through 99, each with building type 0 and level 0; ClearCurrentBuildings
    /// restores this same state.
    /// </summary>
    public TownDetails()
    {
        this.buildingSlots = new ArrayList();
        GameObject[] array = GameObject.FindGameObjectsWithTag("BuildingArea");
        for (int i = 0; i < 100; i++)
        {
            this.AddBuildingSlot(i, 0, 0);
        }
    }

    public void ClearCurrentBuildings()
    {
        this.buildingSlots.Clear();
        for (int i = 0; i < 100; i++)
        {
            this.AddBuildingSlot(i, 0, 0);
        }
    }

    public void ParseTownDetails(TownAllGetMessage details)
    {
        base.LogError("TownDetails::ParseTownDetails - x: " + details.townX + ", y: " + details.townY);
        // Coordinates are stored before ParseTownData runs, because that method applies its data
        // only when the message coordinates match these.
        this.townX = details.townX;
        this.townY = details.townY;
        this.settingDefenceLimit = (byte)((int)details.TownData.settingDefenceLimit);
        this.settingsAllowReinforcements = (byte)((int)details.TownData.settingsAllowReinforcements);
        this.ParseTownData(details.TownData);
        this.ParseResourceData(details.TownResources);
        this.ParseTownBuildingsData(details.TownBuildings);
    }

    public void ParseTownData(TownDataGetMessage msg)
    {
        if ((int)msg.townX == (int)this.townX && (int)msg.townY == (int)this.townY)
        {
            this.tile_type = (ushort)msg.tileType;
            this.owner_player = msg.ownerPlayer;
            this.townState = (byte)msg.state;
            this.stateTimeRemaining = msg.timeOfChange;
        }
    }

    public bool IsCampaignTown()
    {
        GameEngine gameEngine = GameEngine.Instance();
        // True only when GameEngine reports IsMyTown and the coordinates differ from the player's
        // capital in x or y; the capital itself, such as 10,20 against a capital at 10,20, gives
        // false.
        return gameEngine.IsMyTown() && ((int)this.townX != (int)gameEngine.PlayerDetails().capitalX || (int)this.townY != (int)gameEngine.PlayerDetails().capitalY);
    }

    public void ParseResourceData(TownResourcesGetMessage msg)
    {
        // Food is the sum of building and troop food costs, while population_count takes only the
        // building part.
        this.food = msg.mCostBuildingsFood + msg.mCostTroopsFood;
        this.population_count = msg.mCostBuildingsFood;
        this.food_delta = msg.foodDelta;
        // The sum is done in ulong and truncated to uint, so a negative delta subtracts: food 100
        // with delta -30 gives 70, but delta -150 wraps to 4294967246.
        this.food_max = (uint)((ulong)this.food + (ulong)((long)this.food_delta));
        this.iron = msg.iron;
        // Iron, lumber and stone share the single storageMax value as their limit.
        this.iron_max = msg.storageMax;
        this.iron_delta = msg.ironDelta;
        this.lumber = msg.lumber;
        this.lumber_max = msg.storageMax;
        this.lumber_delta = msg.lumberDelta;
        this.stone = msg.stone;
        this.stone_delta = msg.stoneDelta;
        this.stone_max = msg.storageMax;
        this.unit_maintenance_cost = msg.mCostTroopsGold;
    }

    public void ParseTownBuildingsData(TownBuildingsGetMessage msg)
    {
        foreach (TownBuildingsGetMessage.TownBuilding current in msg.buildings)
        {
            // Buildings with status 3 or 4 are skipped, so their slots keep whatever they held
            // before.
            if (current.status != 4 && current.status != 3)
            {
                this.UpdateBuildingSlot(current.slotIndex, current.type, current.level, current.timeToReady, (byte)current.status);
            }
        }
    }

    private void AddBuildingSlot(int slotId, int buildingType, int buildingLevel)
    {
        this.buildingSlots.Add(new LandscapeBuildings.StoredBuilding(slotId, buildingType, buildingLevel, 0u, 0));
    }

    public void UpdateBuildingSlot(ushort slot_index, ushort type, ushort level, uint time_to_ready, byte status)
    {
        // Every slot whose id equals slot_index is updated, not just the first; an index with no
        // slot changes nothing.
        for (int i = 0; i < this.buildingSlots.Count; i++)
        {
            LandscapeBuildings.StoredBuilding storedBuilding = (LandscapeBuildings.StoredBuilding)this.buildingSlots[i];
            if ((int)storedBuilding.buildBlockId == (int)slot_index)
            {
                storedBuilding.buildingType = type;
                storedBuilding.buildingLevel = level;
                storedBuilding.timeRemaining = time_to_ready;
                storedBuilding.buildingStatus = status;
                // Writing the item back keeps the change even if StoredBuilding is a value type,
                // whose unboxed copy would otherwise be discarded.
                this.buildingSlots[i] = storedBuilding;
            }
        }
    }

    public bool HasBuildersHouse()
    {
        bool result = false;
        foreach (LandscapeBuildings.StoredBuilding storedBuilding in this.buildingSlots)
        {
            // This tests the slot id, not the building type: it is true only when the slot with id
            // 2 has a level above 0.
            if ((int)storedBuilding.buildBlockId == 2 && storedBuilding.buildingLevel > 0)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public ArrayList BuildingSlots()
    {
        // Returns the live list, so changes made by the caller alter this town's slots.
        return this.buildingSlots;
    }

    public void DecreaseBuildingCosts(ConstructionCosts.BuildingCost cost)
    {
        // uint subtraction wraps when a cost exceeds the stock, so 10 food minus 15 becomes
        // 4294967291; gold is not touched here.
        this.food -= cost.cost_food;
        this.iron -= cost.cost_iron;
        this.lumber -= cost.cost_lumber;
        this.stone -= cost.cost_stone;
    }

    public bool IsEnoughResources(ConstructionCosts.BuildingCost cost, uint current_gold)
    {
        bool flag = false;
        // A zero food cost always passes; otherwise the food cost is compared with food_delta as
        // long values, so a negative delta fails every nonzero food cost.
        if (cost.cost_food == 0u)
        {
            flag = true;
        }
        else
        {
            flag = (long)cost.cost_food <= (long)this.food_delta;
        }
        return cost.cost_gold <= current_gold && cost.cost_iron <= this.iron && cost.cost_lumber <= this.lumber && flag && cost.cost_stone <= this.stone;
    }

    public int BuildingLevelByType(ushort buildingType)
    {
        int num = 0;
        foreach (LandscapeBuildings.StoredBuilding storedBuilding in this.buildingSlots)
        {
            // Stops at the first slot of this type and returns its level, so it reports one
            // building's level even when several exist; it returns 0 if none match.
            if ((int)storedBuilding.buildingType == (int)buildingType)
            {
                num += storedBuilding.buildingLevel;
                break;
            }
        }
        return num;
    }

    public int HighestBuildingLevelByType(ushort buildingType)
    {
        int num = 0;
        foreach (LandscapeBuildings.StoredBuilding storedBuilding in this.buildingSlots)
        {
            if ((int)storedBuilding.buildingType == (int)buildingType && storedBuilding.buildingLevel > num)
            {
                num = storedBuilding.buildingLevel;
            }
        }
        return num;
    }

    public int BuildingCountByType(ushort buildingType)
    {
        int num = 0;
        foreach (LandscapeBuildings.StoredBuilding storedBuilding in this.buildingSlots)
        {
            // Empty slots have type 0, so asking for type 0 counts the unused slots.
            if ((int)storedBuilding.buildingType == (int)buildingType)
            {
                num++;
            }
        }
        return num;
    }

    public uint GetLowestResourceAmount()
    {
        // Returns the smallest of lumber, stone and iron, with food not considered; with lumber
        // 50, stone 30 and iron 40 it returns 30.
        uint num = this.lumber;
        if (num > this.stone)
        {
            num = this.stone;
        }
        if (num > this.iron)
        {
            num = this.iron;
        }
        return num;
    }
}
