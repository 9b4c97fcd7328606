using GameEngineLib;

/// <summary>
/// An older naming of the soldier classes; each is one of EnumHeroClassIds, so barracks and
/// classes stay paired as in EnumBuildingIds. Which old name goes with which class was chosen.
/// g_TYPE_COUNT is the length of the barracks' recruit queue.
/// </summary>
public enum EnumCharacterClassIds
{
	g_TYPE_CANON_OPERATOR	= EnumHeroClassIds.g_HERO_CLASS_SPEARMAN,
	g_TYPE_FOOTMAN			= EnumHeroClassIds.g_HERO_CLASS_SWORDMAN,
	g_TYPE_BERZERKER		= EnumHeroClassIds.g_HERO_CLASS_AXEMAN,
	g_TYPE_ARCHER			= EnumHeroClassIds.g_HERO_CLASS_ARCHER,
	g_TYPE_WIZARD			= EnumHeroClassIds.g_HERO_CLASS_HEALER,
	g_TYPE_RANGER			= EnumHeroClassIds.g_HERO_CLASS_HORSEMAN,
	g_TYPE_ROGUE			= EnumHeroClassIds.g_HERO_CLASS_ROGUE,
	g_TYPE_COUNT			= EnumHeroClassIds.g_HERO_CLASS_BARRACK_COUNT,
}
