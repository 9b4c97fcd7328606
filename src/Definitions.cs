/*
 * Builds lookup tables of text keys and icon names for buildings, army units, resources, heroes
 * and hero classes, plus a map from server error ids to messages, all filled in Awake. Each table
 * is a two-dimensional string array: the first index is the numeric type id and the second selects
 * a column, such as name, description or icon. The public accessors choose a table and a fixed
 * column and call either Name, which returns the stored string unchanged, or LocName, which passes
 * the stored key and a sheet name to Language.Get. Both return an empty string and log an error
 * when the type id is outside the table's rows.
 */
using System.Collections.Generic;
using GameEngineLib;

public class Definitions: GameBaseObject{

    /// <summary>
    /// Each member equals the library's building id, so a Type can be cast to EnumBuildingIds and
    /// back without a mapping table.
    /// </summary>
    public enum Type
    {
        BLD_GARRISON = EnumBuildingIds.g_TOWN_BUILDING_BARRACKS,
        BLD_MARKETPLACE = EnumBuildingIds.g_TOWN_BUILDING_MARKET_PLACE,
    }

    /// <summary>
    /// Members equal the library's building state ids, so server state values cast directly to this
    /// enum.
    /// </summary>
    public enum BuildingStateBehavior
    {
        STG_UNDER_CONSTRUCTION = EnumBuildingStateIds.g_TOWN_BUILDING_STATE_UPGRADING,
        STG_UNDER_DEMOLITION = EnumBuildingStateIds.g_TOWN_BUILDING_STATE_DOWNGRADING,
    }

    /// <summary>
    /// One row per building type id, 32 rows. Columns: 0 name key, 1 short description key, 2
    /// upgrade description key, 3 icon name, 4 long description key.
    /// </summary>
    public string[,] buildingTypes = new string[32, 5];
    /// <summary>
    /// One row per army type id. Column 0 holds the name key and column 1 the description key; both
    /// are looked up in buildingSheet.
    /// </summary>
    public string[,] armyTypes = new string[7, 2];
    /// <summary>
    /// Indexed by resource type id. Only column 0 is read, by ResourceName.
    /// </summary>
    public string[,] resourceTypes = new string[5, 2];
    /// <summary>
    /// One row per hero type id. Column 0 is a display name and column 1 a description. Both are
    /// literal text returned by Name without localization.
    /// </summary>
    public string[,] heroTypes = new string[11, 2];
    /// <summary>
    /// One row per hero class id. Columns: 0 class name key, 1 picture name, 2 description key, 3
    /// UI icon name, 4 unit icon name, 5 short name key. HeroIconName reads column 1,
    /// HeroUnitIconName column 3 and HeroUnitIconSmallName column 4.
    /// </summary>
    public string[,] heroClass = new string[11, 6];
    /// <summary>
    /// Assigned only at the end of Awake, so ErrorDefinition depends on Awake having run.
    /// </summary>
    public SortedDictionary<EnumErrorIds, string> errorCodes;
    /// <summary>
    /// Sheet names handed to Language.Get. heroSheet serves the hero class keys, and buildingSheet
    /// serves the building, army and resource keys.
    /// </summary>
    private string heroSheet = "Heroes";
    private string buildingSheet = "Buildings";
	// Use this for initialization
	void Awake () {
        // Rows 1 to 4 are filled here. Rows 1 to 3 use the same keys as heroClass rows 1 to 3 but
        // are resolved in buildingSheet, not heroSheet.
        armyTypes[1, 0] = "%%CLASS_SPEARMAN";
        armyTypes[1, 1] = "%%CLASS_DESC_SPEARMAN";

        armyTypes[2, 0] = "%%CLASS_SWORDMAN";
        armyTypes[2, 1] = "%%CLASS_DESC_SWORDMAN";

        armyTypes[3, 0] = "%%CLASS_AXEMAN";
        armyTypes[3, 1] = "%%CLASS_DESC_AXEMAN";

        armyTypes[4, 0] = "%%NAME_HORSEMAN";
        armyTypes[4, 1] = "%%DESCR_SHORT_HORSEMAN";

        // Row 0 carries only a key. Its other columns are empty strings, so the picture and icon
        // accessors return an empty string for class 0.
        heroClass[0, 0] = "%%FUTURE_USE";
        heroClass[0, 1] = string.Empty; //name picture
        heroClass[0, 2] = string.Empty;
        heroClass[0, 3] = string.Empty;
        heroClass[0, 4] = string.Empty;
        heroClass[0, 5] = string.Empty;
        heroClass[1, 0] = "%%CLASS_SPEARMAN";
        heroClass[1, 1] = "Spearman"; //name picture
        heroClass[1, 2] = "%%CLASS_DESC_SPEARMAN";
        heroClass[1, 3] = "PikemanIcon"; //used for UI icon name
        heroClass[1, 4] = "IconUnitSpearman"; //used for unit icon name
        heroClass[1, 5] = "%%CLASS_SPEARMAN_SHORT";
        heroClass[2, 0] = "%%CLASS_SWORDMAN";
        heroClass[2, 1] = "Swordman"; //name picture
        heroClass[2, 2] = "%%CLASS_DESC_SWORDMAN";
        heroClass[2, 3] = "SwordmanIcon"; //used for UI icon name
        heroClass[2, 4] = "IconUnitSwordman"; //used for unit icon name
        heroClass[2, 5] = "%%CLASS_SWORDMAN_SHORT";
        heroClass[3, 0] = "%%CLASS_AXEMAN";
        heroClass[3, 1] = "axeman 1"; //name picture
        heroClass[3, 2] = "%%CLASS_DESC_AXEMAN";
        heroClass[3, 3] = "AxemanIcon"; //used for UI icon name
        heroClass[3, 4] = "IconUnitAxeman"; //used for unit icon name
        heroClass[3, 5] = "%%CLASS_AXEMAN_SHORT";
        heroClass[4, 0] = "%%CLASS_ARCHER";
        heroClass[4, 1] = "Archer"; //used for pictures'names
        heroClass[4, 2] = "%%CLASS_DESC_ARCHER";
        heroClass[4, 3] = "ArcherIcon"; //used for UI icon name
        heroClass[4, 4] = "IconUnitArcher"; //used for unit icon name
        heroClass[4, 5] = "%%CLASS_ARCHER_SHORT";
        heroClass[5, 0] = "%%CLASS_HEALER";
        heroClass[5, 1] = "Healer"; //used for pictures'names
        heroClass[5, 2] = "%%CLASS_DESC_HEALER";
        heroClass[5, 3] = "ShamanIcon"; //used for UI icon name
        heroClass[5, 4] = "IconUnitShaman"; //used for unit icon name
        heroClass[5, 5] = "%%CLASS_HEALER_SHORT";
        heroClass[6, 0] = "%%CLASS_HORSEMAN";
        heroClass[6, 1] = "Horseman"; //used for pictures'names
        heroClass[6, 2] = "%%CLASS_DESC_HORSEMAN";
        heroClass[6, 3] = "HorsemanIcon"; //used for UI icon name
        heroClass[6, 4] = "IconUnitHorseman"; //used for unit icon name
        heroClass[6, 5] = "%%CLASS_HORSEMAN_SHORT";
        heroClass[7, 0] = "%%CLASS_ROGUE";
        heroClass[7, 1] = "Thief"; //used for pictures'names 
        heroClass[7, 2] = "%%CLASS_DESC_ROGUE";
        heroClass[7, 3] = "ThiefIcon"; //used for UI icon name
        heroClass[7, 4] = "IconUnitThief"; //used for unit icon name
        heroClass[7, 5] = "%%CLASS_ROGUE_SHORT";
        // Rows 8 and 9 also carry only a key in column 0, like row 0. Requests for their pictures,
        // icons or short names yield empty strings.
        heroClass[8, 0] = "%%CLASS_WARCASTER";
        heroClass[8, 1] = string.Empty;
        heroClass[8, 2] = string.Empty;
        heroClass[8, 3] = string.Empty;
        heroClass[8, 4] = string.Empty;
        heroClass[8, 5] = string.Empty;
        heroClass[9, 0] = "%%HERO_MAX";
        heroClass[9, 1] = string.Empty;
        heroClass[9, 2] = string.Empty;
        heroClass[9, 3] = string.Empty;
        heroClass[9, 4] = string.Empty;
        heroClass[9, 5] = string.Empty;

        // The building slot row has empty upgrade and icon columns. BuildingUpgradeDescription
        // passes an empty key to Language.Get for it, and BuildingIconName returns an empty
        // string.
        buildingTypes[0, 0] = "%%NAME_BUILDINGSLOT";
        buildingTypes[0, 1] = "%%DESCR_SHORT_BUILDINGSLOT";
        buildingTypes[0, 2] = string.Empty;
        buildingTypes[0, 3] = string.Empty;
        buildingTypes[0, 4] = "%%DESCR_LONG_BUILDINGSLOT";
        buildingTypes[1, 0] = "%%NAME_WIZARDTOWER";
        buildingTypes[1, 1] = "%%DESCR_SHORT_WIZARDTOWER";
        buildingTypes[1, 2] = "%%DESCR_UPGRADE_WIZARDTOWER";
        buildingTypes[1, 3] = "WizardTowerX2_Icon"; //picture name
        buildingTypes[1, 4] = "%%DESCR_LONG_WIZARDTOWER";
        buildingTypes[2, 0] = "%%NAME_GARRISON";
        buildingTypes[2, 1] = "%%DESCR_SHORT_GARRISON";
        buildingTypes[2, 2] = "%%DESCR_UPGRADE_GARRISON";
        buildingTypes[2, 3] = "Barracks"; //picture name
        buildingTypes[2, 4] = "%%DESCR_LONG_GARRISON";
        buildingTypes[3, 0] = "%%NAME_WAREHOUSE";
        buildingTypes[3, 1] = "%%DESCR_SHORT_WAREHOUSE";
        buildingTypes[3, 2] = "%%DESCR_UPGRADE_WAREHOUSE";
        buildingTypes[3, 3] = "WarehouseIcon"; //picture name
        buildingTypes[3, 4] = "%%DESCR_LONG_WAREHOUSE";
        buildingTypes[4, 0] = "%%NAME_MARKETPLACE";
        buildingTypes[4, 1] = "%%DESCR_SHORT_MARKETPLACE";
        buildingTypes[4, 2] = "%%DESCR_UPGRADE_MARKETPLACE";
        buildingTypes[4, 3] = "MarketBuildingIcon"; //picture name
        buildingTypes[4, 4] = "%%DESCR_LONG_MARKETPLACE";
        buildingTypes[5, 0] = "%%NAME_TAVERN";
        buildingTypes[5, 1] = "%%DESCR_SHORT_TAVERN";
        buildingTypes[5, 2] = "%%DESCR_UPGRADE_TAVERN";
        buildingTypes[5, 3] = "Tavern"; //picture name
        buildingTypes[5, 4] = "%%DESCR_LONG_TAVERN";
        buildingTypes[6, 0] = "%%NAME_WEAPONSMITH";
        buildingTypes[6, 1] = "%%DESCR_SHORT_WEAPONSMITH";
        buildingTypes[6, 2] = "%%DESCR_UPGRADE_WEAPONSMITH";
        buildingTypes[6, 3] = "WeaponSmithIcon"; //picture name
        buildingTypes[6, 4] = "%%DESCR_LONG_WEAPONSMITH";
        buildingTypes[7, 0] = "%%NAME_ARMORSMITH";
        buildingTypes[7, 1] = "%%DESCR_SHORT_ARMORSMITH";
        buildingTypes[7, 2] = "%%DESCR_UPGRADE_ARMORSMITH";
        buildingTypes[7, 3] = "ArmorSmithIcon"; //picture name
        buildingTypes[7, 4] = "%%DESCR_LONG_ARMORSMITH";
        buildingTypes[8, 0] = "%%NAME_TAX_COLLECTOR";
        buildingTypes[8, 1] = "%%DESCR_SHORT_TAX_COLLECTOR";
        buildingTypes[8, 2] = "%%DESCR_UPGRADE_TAX_COLLECTOR";
        buildingTypes[8, 3] = "TaxCollectorBuildingIcon"; //picture name
        buildingTypes[8, 4] = "%%DESCR_LONG_TAX_COLLECTOR";
        buildingTypes[9, 0] = "%%NAME_WALL";
        buildingTypes[9, 1] = "%%DESCR_SHORT_WALL";
        buildingTypes[9, 2] = "%%DESCR_UPGRADE_WALL";
        // The wall and cache rows, 9 and 14, use the same icon name.
        buildingTypes[9, 3] = "CacheIcon"; //picture name
        buildingTypes[9, 4] = "%%DESCR_LONG_WALL";
        buildingTypes[10, 0] = "%%NAME_FARMERHOUSE";
        buildingTypes[10, 1] = "%%DESCR_SHORT_FARMERHOUSE";
        buildingTypes[10, 2] = "%%DESCR_UPGRADE_FARMERHOUSE";
        buildingTypes[10, 3] = "FarmersHouse"; //picture name
        buildingTypes[10, 4] = "%%DESCR_LONG_FARMERHOUSE";
        buildingTypes[11, 0] = "%%NAME_SAWMILL";
        buildingTypes[11, 1] = "%%DESCR_SHORT_SAWMILL";
        buildingTypes[11, 2] = "%%DESCR_UPGRADE_SAWMILL";
        buildingTypes[11, 3] = "sawmill"; //picture name
        buildingTypes[11, 4] = "%%DESCR_LONG_SAWMILL";
        buildingTypes[12, 0] = "%%NAME_SMELTER";
        buildingTypes[12, 1] = "%%DESCR_SHORT_SMELTER";
        buildingTypes[12, 2] = "%%DESCR_UPGRADE_SMELTER";
        buildingTypes[12, 3] = "SmelteryIcon"; //picture name
        buildingTypes[12, 4] = "%%DESCR_LONG_SMELTER";
        buildingTypes[13, 0] = "%%NAME_STONEMASONHUT";
        buildingTypes[13, 1] = "%%DESCR_SHORT_STONEMASONHUT";
        buildingTypes[13, 2] = "%%DESCR_UPGRADE_STONEMASONHUT";
        buildingTypes[13, 3] = "StoneCutterIcon"; //picture name
        buildingTypes[13, 4] = "%%DESCR_LONG_STONEMASONHUT";
        buildingTypes[14, 0] = "%%NAME_CACHE";
        buildingTypes[14, 1] = "%%DESCR_SHORT_CACHE";
        buildingTypes[14, 2] = "%%DESCR_UPGRADE_CACHE";
        buildingTypes[14, 3] = "CacheIcon"; //picture name
        buildingTypes[14, 4] = "%%DESCR_LONG_CACHE";
        buildingTypes[15, 0] = "%%NAME_BUILDERS_HOUSE";
        buildingTypes[15, 1] = "%%DESCR_SHORT_BUILDERS_HOUSE";
        buildingTypes[15, 2] = "%%DESCR_UPGRADE_BUILDERS_HOUSE";
        buildingTypes[15, 3] = "BuildersHouseIcon"; //picture name
        buildingTypes[15, 4] = "%%DESCR_LONG_BUILDERS_HOUSE";

        // Rows 17 to 23 are per-class barracks. Each icon name equals column 3 of the heroClass
        // row for the same class, for example row 17 and heroClass row 1 both use PikemanIcon.
        // Their short description keys use the DESC_SHORT spelling, which must match the sheet
        // exactly.
        buildingTypes[17, 0] = "%%NAME_BARRACKS_SPEARMAN";
        buildingTypes[17, 1] = "%%DESC_SHORT_BARRACKS_SPEARMAN";
        buildingTypes[17, 2] = "%%DESCR_UPGRADE_BARRACKS_SPEARMAN";
        buildingTypes[17, 3] = "PikemanIcon"; ////picture name
        buildingTypes[17, 4] = "%%DESCR_LONG_BARRACKS_SPEARMAN";

        buildingTypes[18, 0] = "%%NAME_BARRACKS_SWORDMAN";
        buildingTypes[18, 1] = "%%DESC_SHORT_BARRACKS_SWORDMAN";
        buildingTypes[18, 2] = "%%DESCR_UPGRADE_BARRACKS_SWORDMAN";
        buildingTypes[18, 3] = "SwordmanIcon"; ////picture name
        buildingTypes[18, 4] = "%%DESCR_LONG_BARRACKS_SWORDMAN";

        buildingTypes[19, 0] = "%%NAME_BARRACKS_AXEMAN";
        buildingTypes[19, 1] = "%%DESC_SHORT_BARRACKS_AXEMAN";
        buildingTypes[19, 2] = "%%DESCR_UPGRADE_BARRACKS_AXEMAN";
        buildingTypes[19, 3] = "AxemanIcon"; ////picture name
        buildingTypes[19, 4] = "%%DESCR_LONG_BARRACKS_AXEMAN";

        buildingTypes[20, 0] = "%%NAME_BARRACKS_ARCHER";
        buildingTypes[20, 1] = "%%DESC_SHORT_BARRACKS_ARCHER";
        buildingTypes[20, 2] = "%%DESCR_UPGRADE_BARRACKS_ARCHER";
        buildingTypes[20, 3] = "ArcherIcon"; ////picture name
        buildingTypes[20, 4] = "%%DESCR_LONG_BARRACKS_ARCHER";

        buildingTypes[21, 0] = "%%NAME_BARRACKS_HEALER";
        buildingTypes[21, 1] = "%%DESC_SHORT_BARRACKS_HEALER";
        buildingTypes[21, 2] = "%%DESCR_UPGRADE_BARRACKS_HEALER";
        buildingTypes[21, 3] = "ShamanIcon"; ////picture name
        buildingTypes[21, 4] = "%%DESCR_LONG_BARRACKS_HEALER";

        buildingTypes[22, 0] = "%%NAME_BARRACKS_HORSEMAN";
        buildingTypes[22, 1] = "%%DESC_SHORT_BARRACKS_HORSEMAN";
        buildingTypes[22, 2] = "%%DESCR_UPGRADE_BARRACKS_HORSEMAN";
        buildingTypes[22, 3] = "HorsemanIcon"; ////picture name
        buildingTypes[22, 4] = "%%DESCR_LONG_BARRACKS_HORSEMAN";

        buildingTypes[23, 0] = "%%NAME_BARRACKS_ROGUE";
        buildingTypes[23, 1] = "%%DESC_SHORT_BARRACKS_ROGUE";
        buildingTypes[23, 2] = "%%DESCR_UPGRADE_BARRACKS_ROGUE";
        buildingTypes[23, 3] = "ThiefIcon";
        buildingTypes[23, 4] = "%%DESCR_LONG_BARRACKS_ROGUE";
        buildingTypes[24, 0] = "%%NAME_COALITION_HOUSE";
        buildingTypes[24, 1] = "%%DESC_SHORT_COALITION_HOUSE";
        buildingTypes[24, 2] = "%%DESCR_UPGRADE_COALITION_HOUSE";
        buildingTypes[24, 3] = "CoalitionBuildingIcon";
        buildingTypes[24, 4] = "%%DESCR_LONG_COALITION_HOUSE";
        // Row 25 has an empty icon column. It is the last assigned row; rows 26 to 31 are never
        // set in Awake.
        buildingTypes[25, 0] = "%%NAME_CAMPAIGN_FORGE";
        buildingTypes[25, 1] = "%%DESCR_CAMPAIGN_FORGE";
        buildingTypes[25, 2] = "%%DESCR_UPGRADE_CAMPAIGN_FORGE";
        buildingTypes[25, 3] = string.Empty;
        buildingTypes[25, 4] = "%%DESCR_LONG_CAMPAIGN_FORGE";

        // Unlike the other tables these rows hold finished English text rather than keys, which is
        // why HeroName and HeroDescription use Name instead of LocName.
        heroTypes[0, 0] = "Future use";
        heroTypes[0, 1] = "future use";
        heroTypes[1, 0] = "Gunther";
        heroTypes[1, 1] = "Fierce spearman, good with polearms and a good defense man";
        heroTypes[2, 0] = "LaRose";
        heroTypes[2, 1] = "Warrior who can handle all kinds of swords, effective in close ranged combat";
        heroTypes[3, 0] = "Thors";
        heroTypes[3, 1] = "Warrior with an attitude! Good with any kind of axes from woodcutting to head choping axes";
        heroTypes[4, 0] = "Chen";
        heroTypes[4, 1] = "Great hunter and can shoot a rabbit from mile away, between the eyes";
        heroTypes[5, 0] = "Chuck";
        heroTypes[5, 1] = "One who lives in the wilderness, good in scouting, spying and survival";
        heroTypes[6, 0] = "Sir Grayson";
        heroTypes[6, 1] = "The beacon of light in the battlefield. Fiersome warrior with a sword and shield makes him good at close range combat.";
        heroTypes[7, 0] = "Arthan"; //it was previously called Rouge, hence the corresponding pictures having the same original name
        heroTypes[7, 1] = "Blends in the shadows, sneaks behind enemies and backstabs with his two swords without remorse";
        heroTypes[8, 0] = "Damian";
        heroTypes[8, 1] = "Religious man who can provide support for frontlines with shields and healing skills";
        heroTypes[9, 0] = "Galen";
        heroTypes[9, 1] = "A Mage? In here?";
        heroTypes[10, 0] = "Hero max";
        heroTypes[10, 1] = "hero max";

        // Only the listed ids have an entry. Several map to their own enum member name in place of
        // a readable message.
        errorCodes = new SortedDictionary<EnumErrorIds, string>()
        {
            {EnumErrorIds.g_ERROR_TOWN_XY_OUT_OF_RANGE, "Not valid town coordinates"},
            {EnumErrorIds.g_ERROR_TOWN_SLOT_OUT_OF_RANGE, "Not valid town building slot"},
            {EnumErrorIds.g_ERROR_TOWN_NO_RESOURCES, "Not enough resources"},
            {EnumErrorIds.g_ERROR_TOWN_PLAYER_NOT_OWNER, "Player does not own this town"},
            {EnumErrorIds.g_ERROR_TOWN_BUILD_TYPE_UNKNOWN, "Unknown building type"},
            {EnumErrorIds.g_ERROR_TOWN_BUILD_MAX_LEVEL, "Building already at max level"},
            {EnumErrorIds.g_ERROR_TOWN_CONSTRUCTION_QUEUE_FULL, "Building queue full"},
            {EnumErrorIds.g_ERROR_TOWN_BUILD_IN_PROGRESS, "Already building" },
            {EnumErrorIds.g_ERROR_WORLD_TILES_XY_OUT_OF_RANGE, "Not valid world coordinates"},
            {EnumErrorIds.g_ERROR_WORLD_TILES_COUNT_XY_ZERO, "g_ERROR_WORLD_TILES_COUNT_XY_ZERO"},
            {EnumErrorIds.g_ERROR_WORLD_TOO_BIG_AREA, "g_ERROR_WORLD_TOO_BIG_AREA"},
            {EnumErrorIds.g_ERROR_PLAYER_OUT_OF_RANGE, "g_ERROR_PLAYER_OUT_OF_RANGE"},
            {EnumErrorIds.g_ERROR_PLAYER_SERVER_FULL, "g_ERROR_PLAYER_SERVER_FULL"},
            {EnumErrorIds.g_ERROR_NO_VIRTUAL_MONEY, "g_ERROR_NO_VIRTUAL_MONEY"},
            {EnumErrorIds.g_ERROR_SERVER_ACCESS_DENIED, "g_ERROR_SERVER_ACCESS_DENIED"},
            {EnumErrorIds.g_ERROR_SERVER_SPEED_OUT_OF_RANGE, "g_ERROR_SERVER_SPEED_OUT_OF_RANGE"},
            {EnumErrorIds.g_ERROR_HERO_MAX_COUNT, "g_ERROR_HERO_MAX_COUNT"},
            {EnumErrorIds.g_ERROR_HERO_INVALID_ID, "g_ERROR_HERO_INVALID_ID"},
            {EnumErrorIds.g_ERROR_HERO_NOT_THE_MASTER, "g_ERROR_HERO_NOT_THE_MASTER"}
        };
	}
    /// <summary>
    /// Casting any int to EnumErrorIds succeeds, so an unlisted id is caught by the dictionary
    /// indexer throwing KeyNotFoundException. That exception is turned into a returned string
    /// instead of escaping to the caller.
    /// </summary>
    public string ErrorDefinition(int errorId)
    {
        try
        {
            return errorCodes[(EnumErrorIds)errorId];
        }
        catch (KeyNotFoundException e)
        {
            return "Unknown error ID: " + e;
        }
    }

    /// <summary>
    /// The building accessors differ only in column. Columns 0, 1, 2 and 4 are localized through
    /// LocName with buildingSheet, while column 3, the icon name, is returned raw by Name.
    /// </summary>
    public string BuildingName(int buildingType)
    {
        return LocName(buildingTypes, buildingType, 0, buildingSheet);
    }
    public string BuildingDescription(int buildingType)
    {
        return LocName(buildingTypes, buildingType, 1, buildingSheet);
    }
    public string BuildingUpgradeDescription(int buildingType)
    {
        return LocName(buildingTypes, buildingType, 2, buildingSheet);
    }
    public string BuildingIconName(int buildingType)
    {
        return Name(buildingTypes, buildingType, 3);
    }
    public string BuildingLongDescription(int buildingType)
    {
        return LocName(buildingTypes, buildingType, 4, buildingSheet);
    }
    /// <summary>
    /// Army and resource names are resolved in buildingSheet as well.
    /// </summary>
    public string ArmyUnitName(int armyType)
    {
        return LocName(armyTypes, armyType, 0, buildingSheet);
    }
    public string ArmyUnitDescription(int armyType)
    {
        return LocName(armyTypes, armyType, 1, buildingSheet);
    }
    public string ResourceName(int resType)
    {
        return LocName(resourceTypes, resType, 0, buildingSheet);
    }
    /// <summary>
    /// Hero names and descriptions bypass localization because heroTypes stores literal text.
    /// </summary>
    public string HeroName(int type)
    {
        return Name(heroTypes, type, 0);
    }
    public string HeroDescription(int type)
    {
        return Name(heroTypes, type, 1);
    }
    /// <summary>
    /// Hero class text is localized from heroSheet. Column 0 is the full class name, 5 the short
    /// name and 2 the description.
    /// </summary>
    public string HeroClass(int type)
    {
        return LocName(heroClass, type, 0, heroSheet);
    }
    public string HeroClassShort(int type)
    {
        return LocName(heroClass, type, 5, heroSheet);
    }
    public string HeroClassDescription(int type)
    {
        return LocName(heroClass, type, 2, heroSheet);
    }
    public string HeroIconName(int type)
    {
        return Name(heroClass, type, 1);
    }
    public string HeroUnitIconName(int type)
    {
        return Name(heroClass, type, 3);
    }
    public string HeroUnitIconSmallName(int type)
    {
        return Name(heroClass, type, 4);
    }

    /// <summary>
    /// Only the row index is range-checked, against GetLength(0): with 32 building rows, type 31
    /// passes while 32 or -1 logs an error and returns an empty string. stringIndex is not checked,
    /// and every caller passes a fixed column inside the table's width.
    /// </summary>
    private string Name(string[,] array, int type, byte stringIndex)
    {
        string returnString = string.Empty;
        if (array.GetLength(0) > type && type > -1)
        {
            returnString = array[type, stringIndex];
        }
        else
        {
            UnityEngine.Debug.LogError("Definitions::Name - array out of bounds, should not happen, type: " + type + ", string index: " + stringIndex);
        }
        return returnString;
    }
    /// <summary>
    /// Uses the same row check as Name. For a valid row, the stored key and the given sheet go to
    /// Language.Get, and its result is returned as is.
    /// </summary>
    private string LocName(string[,] array, int type, byte stringIndex, string sheet)
    {
        string returnString = string.Empty;
        if (array.GetLength(0) > type && type > -1)
        {
            returnString = Language.Get(array[type, stringIndex], sheet);
        }
        else
        {
            UnityEngine.Debug.LogError("Definitions::LocName - array out of bounds, should not happen, type: " + type + ", string index: " + stringIndex + ", sheet: " + sheet);
        }
        return returnString;
    }
}
