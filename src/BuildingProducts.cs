/*
 * Precomputes per-level benefit tables for each building type and answers lookups into them. Init
 * must run before any lookup. Each Init method sizes its array to that type's max level plus one,
 * so an index equals a level, and index 0 holds 0. Every AtLevel lookup first caps the level
 * through MaxLevelCheck, which reads the max level from the shared count table. MaxBenefitsAtLevel
 * tells callers how many rows to show.
 */
using UnityEngine;
using System;

public class BuildingProducts : GameLogObject
{
    private uint[] wareHouseCapacity;
    private ushort[] resourceProduction;
    private ushort[] maintenanceProduction;
    private ushort[] stashCapacity;
    private ushort[] armorsmithBenefit;
    private ushort[] weaponsmithBenefit;
    private ushort[] wallBenefit;
    private ushort[] buildersHousebenefit;
    private ushort[] taxCollectorBenefit;
    private ushort[] wizardTowerbenefit;
    private ushort[] classBarrackbenefit;
    /// <summary>
    /// Table searched by BuildingMaxLevel: column 0 holds a building type and column 2 its max
    /// level.
    /// </summary>
    private GameEngineLib.SharedConstantsBuildingCountMax buildingMax = new GameEngineLib.SharedConstantsBuildingCountMax();

    public BuildingProducts() { }

    /// <summary>
    /// Each of these calls fills only its own table, so none depends on another.
    /// </summary>
    public void Init()
    {
        InitResourceLists();
        InitMaintenanceLists();
        InitWarehouseList();
        InitStash();
        InitArmorsmithBenefits();
        InitWeaponsmithBenefits();
        InitWallBenefits();
        InitBuildersHouseBenefits();
        InitWizardTowerBenefits();
        InitClassBarracksBenefits();
        InitTaxCollectorBenefits();
    }

    /// <summary>
    /// Gives the number of benefit rows from level up to the type's max, clamped to 0..3. With max
    /// 10: level 9 gives 10 - 8 = 2, level 10 gives 1, level 1 gives 10 capped to 3, and level 11
    /// gives 0.
    /// </summary>
    public int MaxBenefitsAtLevel(ushort buildingType, int level)
    {        
        int index = BuildingMaxLevel(buildingType) - (level - 1);

        if (index < 0)
            index = 0;
        else if (index > 3)
            index = 3;

        return index;
    }

    /// <summary>
    /// Index 0 stores 0, and every entry stores capacity above a 900 base, so 900 is added back
    /// here. Level 0 returns 900, and level 1 returns 198 + 900 = 1098.
    /// </summary>
    public uint WarehouseCapacityAtLevel(int level)
    {
        level = MaxLevelCheck((int)GameEngineLib.EnumBuildingIds.WAREHOUSE, level);
        return (uint)(wareHouseCapacity[level] + 900);
    }

    /// <summary>
    /// Caps only from above. A level at or below the max passes through unchanged and is used
    /// directly as an array index.
    /// </summary>
    private int MaxLevelCheck(ushort type, int level)
    {
        int max_level = BuildingMaxLevel(type);
        if (level > max_level)
            level = max_level;

        return level;
    }

    public ushort ResourceProductionAtLevel(int level)
    {
        level = MaxLevelCheck((int)GameEngineLib.EnumBuildingIds.GOLD_MINE, level);
        return resourceProduction[level];
    }

    public ushort MaintenanceProductionAtLevel(int level)
    {
        level = MaxLevelCheck((int)GameEngineLib.EnumBuildingIds.FOOD_HARVESTER, level);
        return maintenanceProduction[level];
    }

    public ushort StashAtLevel(int level)
    {
        level = MaxLevelCheck((int)GameEngineLib.EnumBuildingIds.STASH, level);
        return stashCapacity[level];
    }

    public ushort WallAtLevel(int level)
    {
        level = MaxLevelCheck((int)GameEngineLib.EnumBuildingIds.WALLS, level);
        return wallBenefit[level];
    }

    /// <summary>
    /// There is no table for this type; the capped level itself is returned.
    /// </summary>
    public ushort MarketplaceAtLevel(int level)
    {
        level = MaxLevelCheck((int)GameEngineLib.EnumBuildingIds.MARKETPLACE, level);
        return (ushort)level;
    }

    public ushort BuildersHouseAtLevel(int level)
    {
        level = MaxLevelCheck((int)GameEngineLib.EnumBuildingIds.BUILDERS_HUT, level);
        return buildersHousebenefit[level];
    }

    public ushort TaxCollectorAtLevel(int level)
    {
        level = MaxLevelCheck((int)GameEngineLib.EnumBuildingIds.TAX_COLLECTOR, level);
        return taxCollectorBenefit[level];
    }

    public ushort WizardTowerAtLevel(int level)
    {
        level = MaxLevelCheck((int)GameEngineLib.EnumBuildingIds.WIZARDS_TOWER, level);
        return wizardTowerbenefit[level];
    }

    /// <summary>
    /// Type id 20 is used both for this cap and for the table size in InitClassBarracksBenefits, so
    /// the two stay in step.
    /// </summary>
    public ushort ClassBarrackAtLevel(int level)
    {
        level = MaxLevelCheck(20, level);  
        return classBarrackbenefit[level];
    }
    
    public ushort ArmorsmithBenefitAtLevel(int level)
    {
        level = MaxLevelCheck((int)GameEngineLib.EnumBuildingIds.ARMORSMITH, level);
        return armorsmithBenefit[level];
    }

    public ushort WeaponsmithBenefitAtLevel(int level)
    {
        level = MaxLevelCheck((int)GameEngineLib.EnumBuildingIds.WEAPONSMITH, level);
        return weaponsmithBenefit[level];
    }

    /// <summary>
    /// Linear scan of the shared table. The first row whose column 0 equals type wins, and 50 is
    /// returned when no row matches.
    /// </summary>
    public ushort BuildingMaxLevel(ushort type)
    {
        ushort maxLevel = 50;
        for (int i = 0; i < buildingMax.BuildingCountMax.GetLength(0); i++)
        {
            if (buildingMax.BuildingCountMax[i, 0] == type)
            {
                maxLevel = buildingMax.BuildingCountMax[i, 2];
                break;
            }
        }
        return maxLevel;
    }

    /// <summary>
    /// Rounds half away from zero after the nudge, so 66.96 becomes 67 and 12.5 becomes 13.
    /// </summary>
    private ushort RoundToUshort(float targetValue)
    {
        // Fix for value 6.04 -> invalid round value
        targetValue = targetValue + 0.001f;
        return (ushort)Math.Round(targetValue, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Same as RoundToUshort, but returns uint for the larger warehouse values.
    /// </summary>
    private uint RoundToUInt(float targetValue)
    {
        // Fix for value 6.04 -> invalid round value
        targetValue = targetValue + 0.001f;
        return (uint)Math.Round(targetValue, MidpointRounding.AwayFromZero);
    }

    private void InitResourceLists()
    {
        int max_level = BuildingMaxLevel((int)GameEngineLib.EnumBuildingIds.GOLD_MINE);
        resourceProduction = new ushort[max_level + 1];
        float multiplier_float = 1.16f;
        
        int current_level = 0;
        resourceProduction[current_level] = 0;

        // Each level adds 6 to 1.16 times the previous value. The sequence runs 0, 6, then 6 +
        // 6.96 = 12.96 rounded to 13, then 6 + 15.08 = 21.08 rounded to 21.
        for (current_level = 1; current_level <= max_level; current_level++)
        {
            resourceProduction[current_level] = RoundToUshort(6.0f + (multiplier_float * resourceProduction[current_level - 1]));
        }
    }

    private void InitMaintenanceLists()
    {
        int max_level = BuildingMaxLevel((int)GameEngineLib.EnumBuildingIds.FOOD_HARVESTER);
        maintenanceProduction = new ushort[max_level + 1];
        float multiplier_float = 1.16f;
        
        int current_level = 0;
        maintenanceProduction[current_level] = 0;

        // Same recurrence and start as the resource table, so both tables hold equal values for
        // every level they share.
        for (current_level = 1; current_level <= max_level; current_level++)
        {
            maintenanceProduction[current_level] = RoundToUshort(6.0f + (multiplier_float * maintenanceProduction[current_level - 1]));
        }
    }

    private void InitWarehouseList()
    {
        int max_level = BuildingMaxLevel((int)GameEngineLib.EnumBuildingIds.WAREHOUSE);
        ushort base_warehouse = 900; 
        wareHouseCapacity = new uint[max_level + 1];
        float warehouse_multiplier = 1.22f;

        int current_level = 0;
        // Entries store only the growth above the 900 base, which WarehouseCapacityAtLevel adds
        // back.
        wareHouseCapacity[current_level] = 0;   // TownGameServer handles base value

        for (current_level = 1; current_level <= max_level; current_level++)
        {
            // Level 1 is 900 * 1.22 - 900 = 198. Level 2 is (198 + 900) * 1.22 - 900 = 439.56,
            // rounded to 440.
            if (current_level == 1)
                wareHouseCapacity[current_level] = RoundToUInt(base_warehouse * warehouse_multiplier - base_warehouse);
            else
            {
                wareHouseCapacity[current_level] = RoundToUInt(((wareHouseCapacity[current_level - 1] + base_warehouse) * warehouse_multiplier) - base_warehouse);
            }
        }
    }

    private void InitStash()
    {
        int max_level = BuildingMaxLevel((int)GameEngineLib.EnumBuildingIds.STASH);
        stashCapacity = new ushort[max_level + 1];

        ushort base_stash = 54;
        float stash_multiplier = 1.24f;
        
        int current_level = 0;
        stashCapacity[current_level] = 0;

        // Level 1 starts at 54, and each later level is 1.24 times the rounded previous value. So
        // 54 * 1.24 = 66.96 gives 67, and 67 * 1.24 = 83.08 gives 83.
        for (current_level = 1; current_level <= max_level; current_level++)
        {
            if (current_level == 1)
            {
                stashCapacity[current_level] = base_stash;
            }
            else
            {
                stashCapacity[current_level] = RoundToUshort(stash_multiplier * stashCapacity[current_level - 1]);
                LogWarning("InitStash - level: " + current_level + ", rounded value: " + stashCapacity[current_level] + ", stash_multiplier: " + stash_multiplier + ", value: " + (double)(stash_multiplier * stashCapacity[current_level - 1]));
            }
        }
    }

    private void InitArmorsmithBenefits()
    {
        int max_level = BuildingMaxLevel((int)GameEngineLib.EnumBuildingIds.ARMORSMITH);
        armorsmithBenefit = new ushort[max_level + 1];

        float armor__multiplier = 1.0f;
        float level_multiplier = 1.0f;
        
        int current_level = 0;
        armorsmithBenefit[current_level] = 0;

        // With both factors at 1, each entry equals its level: 1, 2, 3 and so on.
        for (current_level = 1; current_level <= max_level; current_level++)
        {
            if (current_level == 1)
            {
                armorsmithBenefit[current_level] = RoundToUshort(armor__multiplier);
            }
            else
            {
                armorsmithBenefit[current_level] = RoundToUshort((level_multiplier + armorsmithBenefit[current_level - 1]));
            }
            LogWarning("InitArmorsmithBenefits - level: " + current_level + ", rounded value: " + armorsmithBenefit[current_level] + ", level_multiplier: " + level_multiplier);
        }
    }

    private void InitWeaponsmithBenefits()
    {
        int max_level = BuildingMaxLevel((int)GameEngineLib.EnumBuildingIds.WEAPONSMITH);
        weaponsmithBenefit = new ushort[max_level + 1];

        float weapon__multiplier = 1.0f;
        float level_multiplier =1.0f;
        
        int current_level = 0;
        weaponsmithBenefit[current_level] = 0;

        // Same recurrence as the armorsmith table, so each entry also equals its level.
        for (current_level = 1; current_level <= max_level; current_level++)
        {
            if (current_level == 1)
            {
                weaponsmithBenefit[current_level] = RoundToUshort(weapon__multiplier);
            }
            else
            {
                weaponsmithBenefit[current_level] = RoundToUshort((level_multiplier + weaponsmithBenefit[current_level - 1]));
            }
            LogWarning("InitWeaponsmithBenefits - level: " + current_level + ", rounded value: " + weaponsmithBenefit[current_level] + ", level_multiplier: " + level_multiplier);
        }
    }

    private void InitWallBenefits()
    {
        int max_level = BuildingMaxLevel((int)GameEngineLib.EnumBuildingIds.WALLS);
        wallBenefit = new ushort[max_level + 1];

        float wall__multiplier = 1.0f;
        float level_multiplier = 1.0f; 
        
        int current_level = 0;
        wallBenefit[current_level] = 0;

        // Same recurrence again, so wall benefit equals the level.
        for (current_level = 1; current_level <= max_level; current_level++)
        {
            if (current_level == 1)
            {
                wallBenefit[current_level] = RoundToUshort(wall__multiplier);
            }
            else
            {
                wallBenefit[current_level] = RoundToUshort((level_multiplier + wallBenefit[current_level - 1]));
            }
            LogWarning("InitWallBenefits - level: " + current_level + ", rounded value: " + wallBenefit[current_level] + ", level_multiplier: " + level_multiplier);
        }
    }

    private void InitBuildersHouseBenefits()
    {
        int max_level = BuildingMaxLevel((int)GameEngineLib.EnumBuildingIds.BUILDERS_HUT);
        buildersHousebenefit = new ushort[max_level + 1];

        float bh__multiplier = 2.0f;
        // Liearn progression
        int current_level = 0;
        buildersHousebenefit[current_level] = 0;
        // Linear progression at twice the level, so level 3 gives 6.
        for (current_level = 1; current_level <= max_level; current_level++)
        {
            buildersHousebenefit[current_level] = RoundToUshort(bh__multiplier*current_level);

            LogWarning("InitWallBenefits - level: " + current_level + ", rounded value: " + buildersHousebenefit[current_level] + ", level_multiplier: " + bh__multiplier);
        }
    }

    private void InitWizardTowerBenefits()
    {
        int max_level = BuildingMaxLevel((int)GameEngineLib.EnumBuildingIds.WIZARDS_TOWER);
        wizardTowerbenefit = new ushort[max_level + 1];

        float level_multiplier = 1.2f;
        
        int current_level = 0;
        wizardTowerbenefit[current_level] = 0;

        // The value is 100 times 1.2 to the power of level minus 1: 100, 120, 144, then 172.8
        // rounded to 173.
        for (current_level = 1; current_level <= max_level; current_level++)
        {
            if (current_level == 1)
            {
                wizardTowerbenefit[current_level] = RoundToUshort(100);
            }
            else
            {
                wizardTowerbenefit[current_level] = RoundToUshort( Mathf.Pow(level_multiplier,(current_level - 1)) * 100);                
            }
            LogWarning("InitWallBenefits - level: " + current_level + ", rounded value: " + wizardTowerbenefit[current_level] + ", level_multiplier: " + level_multiplier);
        }
    }

    private void InitClassBarracksBenefits()
    {
        int max_level = BuildingMaxLevel(20);
        classBarrackbenefit = new ushort[max_level + 1];

        float base_value = 3;
        int current_level = 0;
        classBarrackbenefit[current_level] = 0;

        // Three times level plus one, so level 1 already gives 6 and level 2 gives 9.
        for (current_level = 1; current_level <= max_level; current_level++)
        {   
            classBarrackbenefit[current_level] = RoundToUshort(base_value * (current_level+1));

            LogWarning("InitWallBenefits - level: " + current_level + ", rounded value: " + classBarrackbenefit[current_level] + ", level_multiplier: " + base_value);
        }
    }

    private void InitTaxCollectorBenefits()
    {
        int max_level = BuildingMaxLevel((int)GameEngineLib.EnumBuildingIds.TAX_COLLECTOR);
        taxCollectorBenefit = new ushort[max_level + 1];

        float base_value = 3;
        int current_level = 0;
        taxCollectorBenefit[current_level] = 0;

        // Three times the level: 3, 6, 9 and so on.
        for (current_level = 1; current_level <= max_level; current_level++)
        {   
            taxCollectorBenefit[current_level] = RoundToUshort(base_value * current_level);
            LogWarning("InitWallBenefits - level: " + current_level + ", rounded value: " + taxCollectorBenefit[current_level] + ", level_multiplier: " + base_value);
        }
    }
}
