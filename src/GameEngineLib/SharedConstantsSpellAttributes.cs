namespace GameEngineLib
{
    /// <summary>
    /// One row per spell of EnumSpellIds: 0 spell id, 1 mana cost (for the awake spell, per hero
    /// level). The costs were chosen.
    /// </summary>
    public class SharedConstantsSpellAttributes
    {
        public enum SPELL_TYPE
        {
            TOWN_HERO_ASSIST_HEAL = EnumSpellIds.g_SPELL_HERO_AWAKE,
        }

        public ushort[,] SpellAttributes = new ushort[,]
        {
            { 0,  0 },  // none
            { 1, 20 },  // scout
            { 2, 10 },  // hero awake
        };
    }
}
