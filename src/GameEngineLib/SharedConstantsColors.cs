namespace GameEngineLib
{
    /// <summary>
    /// Colours a character can be given, one row each: 0 the colour's EnumCharacterColors id, 1
    /// red, 2 green, 3 blue. The RGB values were chosen to fit the colour names.
    /// </summary>
    public class SharedConstantsColors
    {
        public byte[,] SkinToneColors = new byte[,]
        {
            {  2, 255, 224, 196 },  // pale white skin
            {  3, 250, 214, 180 },  // pale white skin 2
            {  4, 245, 215, 170 },  // pale asian skin
            {  5, 225, 185, 140 },  // tanned asian skin
            {  6, 230, 180, 140 },  // tanned white skin
            {  7, 210, 160, 120 },  // tanned white skin 2
            {  8, 180, 130,  90 },  // mixed skin
            {  9, 140,  95,  60 },  // dark skin
            { 10, 110,  70,  45 },  // darker dark skin
            { 11,  75,  50,  35 },  // black skin
        };

        public byte[,] HairAndHeadgearColors = new byte[,]
        {
            { 39, 240, 220, 140 },  // blonde
            { 40, 220, 190, 110 },  // blonde 2
            { 41, 170, 120,  70 },  // light brown
            { 42, 130,  85,  50 },  // mid brown
            { 43, 150,  80,  40 },  // colorful mid brown
            { 44, 115,  75,  45 },  // mid brown 2
            { 45, 140,  70,  35 },  // colorful mid brown 2
            { 46,  80,  50,  30 },  // dark brown
            { 47,  45,  30,  20 },  // black brown
            { 30, 200, 200, 200 },  // light grey
            {  0,  20,  20,  20 },  // black
        };

        public byte[,] ClothesColors = new byte[,]
        {
            {  1, 255, 255, 255 },  // white
            { 38, 245, 240, 225 },  // natural white
            { 12, 225, 225, 220 },  // gray white
            { 13, 220,  80,  70 },  // light red
            { 14, 140,  20,  20 },  // dark red
            { 15, 230, 130,  40 },  // orange
            { 35, 200, 180,  90 },  // muted yellow
            { 36, 160, 140,  60 },  // muted dark yellow
            { 37, 120, 140,  90 },  // muted green
            { 16, 120,  80,  40 },  // brown
            { 17, 130, 200, 100 },  // light green
            { 18,  40,  90,  40 },  // dark green
            { 19,  30, 150, 100 },  // emerald green
            { 20,  20, 120,  80 },  // emerald green 2
            { 21,  60, 180, 200 },  // cyan blue
            { 22,  40, 150, 180 },  // cyan blue 2
            { 23, 110, 160, 230 },  // light blue
            { 24,  30,  50, 130 },  // dark blue
            { 25, 170, 120, 200 },  // light purple
            { 26,  80,  40, 110 },  // dark purple
            { 27, 150,  40,  90 },  // red purple
            { 28, 240, 150, 180 },  // pink
            { 29, 210, 210, 210 },  // white gray
            { 30, 180, 180, 180 },  // light grey
            { 31, 140, 140, 140 },  // mid grey
            { 32, 120, 120, 120 },  // mid grey 2
            { 33,  80,  80,  80 },  // dark grey
            { 34,  50,  50,  50 },  // black grey
            {  0,  20,  20,  20 },  // black
        };
    }
}
