namespace GameEngineLib
{
    /// <summary>
    /// One row per building type of EnumBuildingIds that can be built: 0 type, 1 how many a town
    /// may have, 2 the highest level. The numbers were chosen.
    /// </summary>
    public class SharedConstantsBuildingCountMax
    {
        public ushort[,] BuildingCountMax = new ushort[,]
        {
            {  1, 1, 20 },  // wizard tower
            {  2, 1, 20 },  // garrison
            {  3, 1, 20 },  // warehouse
            {  4, 1, 20 },  // marketplace
            {  5, 1, 20 },  // tavern
            {  6, 1, 20 },  // weaponsmith
            {  7, 1, 20 },  // armorsmith
            {  8, 1, 20 },  // tax collector
            {  9, 1, 20 },  // walls
            { 10, 4, 20 },  // farm
            { 11, 4, 20 },  // sawmill
            { 12, 4, 20 },  // smelter
            { 13, 4, 20 },  // stonemason
            { 14, 2, 20 },  // cache
            { 15, 1, 10 },  // builders house
            { 17, 1, 10 },  // spearman barracks
            { 18, 1, 10 },  // swordman barracks
            { 19, 1, 10 },  // axeman barracks
            { 20, 1, 10 },  // archer barracks
            { 21, 1, 10 },  // healer barracks
            { 22, 1, 10 },  // horseman barracks
            { 23, 1, 10 },  // rogue barracks
            { 24, 1, 10 },  // coalition house
            { 25, 1, 10 },  // campaign forge
        };
    }
}
