namespace GameEngineLib
{
    /// <summary>
    /// One row per type of EnumBuildingIds, in order from 0 (ConstructionCosts looks rows up by
    /// type): 0 type, 1 cost growth a level x100, 2 time growth x100, 3 food upkeep growth x100,
    /// 4 seconds to build, 5 gold, 6 food upkeep x100, 7 iron, 8 lumber, 9 stone, all for level 1.
    /// The numbers were chosen.
    /// </summary>
    public class SharedConstantsBuildingCosts
    {
        public ushort[,] BuildingCosts = new ushort[,]
        {
            //typ cost time food secs gold food iron lumb stone
            {  0, 100, 100, 100,  0,   0,   0,   0,   0,   0 },  // free slot
            {  1, 125, 110, 110, 60, 100, 100,  50, 100, 100 },  // wizard tower
            {  2, 125, 110, 110, 60,  80, 100,  40,  80,  60 },  // garrison
            {  3, 125, 110, 110, 60,  60, 100,  20, 100,  60 },  // warehouse
            {  4, 125, 110, 110, 60, 100, 100,  40,  80,  80 },  // marketplace
            {  5, 125, 110, 110, 60, 100, 100,  30, 100,  60 },  // tavern
            {  6, 125, 110, 110, 60, 120, 100, 100,  60,  60 },  // weaponsmith
            {  7, 125, 110, 110, 60, 120, 100, 100,  60,  60 },  // armorsmith
            {  8, 125, 110, 110, 60, 100, 100,  40,  60, 100 },  // tax collector
            {  9, 125, 110, 110, 60,  80, 100,  40,  40, 150 },  // walls
            { 10, 125, 110, 110, 60,  40,   0,  10,  60,  20 },  // farm
            { 11, 125, 110, 110, 60,  40, 100,  20,  20,  40 },  // sawmill
            { 12, 125, 110, 110, 60,  40, 100,  20,  60,  40 },  // smelter
            { 13, 125, 110, 110, 60,  40, 100,  30,  60,  20 },  // stonemason
            { 14, 125, 110, 110, 60,  40, 100,  20,  60,  40 },  // cache
            { 15, 125, 110, 110, 30,  60, 100,  20,  60,  40 },  // builders house
            { 16, 100, 100, 100,  0,   0,   0,   0,   0,   0 },  // free barracks slot
            { 17, 125, 110, 110, 60, 150, 100,  80, 100,  80 },  // spearman barracks
            { 18, 125, 110, 110, 60, 150, 100,  80, 100,  80 },  // swordman barracks
            { 19, 125, 110, 110, 60, 150, 100,  80, 100,  80 },  // axeman barracks
            { 20, 125, 110, 110, 60, 150, 100,  80, 100,  80 },  // archer barracks
            { 21, 125, 110, 110, 60, 150, 100,  80, 100,  80 },  // healer barracks
            { 22, 125, 110, 110, 60, 200, 100, 100, 100, 100 },  // horseman barracks
            { 23, 125, 110, 110, 60, 200, 100, 100, 100, 100 },  // rogue barracks
            { 24, 125, 110, 110, 60, 200, 100, 100, 150, 150 },  // coalition house
            { 25, 125, 110, 110, 60, 300, 100, 150, 200, 200 },  // campaign forge
        };
    }
}
