namespace GameEngineLib
{
    /// <summary>
    /// One row per prerequisite: 0 building type, 1 the type it needs, 2 that type's lowest level.
    /// The rows were chosen.
    /// </summary>
    public class SharedConstantsBuildingDependencies
    {
        public ushort[,] BuildingDependencies = new ushort[,]
        {
            {  4,  3, 2 },  // marketplace needs warehouse 2
            {  5,  2, 1 },  // tavern needs garrison 1
            {  6,  2, 2 },  // weaponsmith needs garrison 2
            {  7,  2, 2 },  // armorsmith needs garrison 2
            {  8,  4, 1 },  // tax collector needs marketplace 1
            { 17,  2, 3 },  // class barracks need garrison 3
            { 18,  2, 3 },
            { 19,  2, 3 },
            { 20,  2, 3 },
            { 21,  2, 3 },
            { 22,  2, 3 },
            { 23,  2, 3 },
            { 24,  1, 3 },  // coalition house needs wizard tower 3
            { 25, 24, 1 },  // campaign forge needs coalition house 1
        };
    }
}
