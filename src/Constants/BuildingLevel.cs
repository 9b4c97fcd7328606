/*
 * Holds the constant BuildingLevel.MIN, a ushort equal to 1.
 */
namespace Constants
{
	public static class BuildingLevel
	{
		public const ushort MIN = 1;
	}
}
