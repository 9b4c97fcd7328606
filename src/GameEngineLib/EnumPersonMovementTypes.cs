namespace GameEngineLib
{
	/// <summary>
	/// Travel speeds in map tiles an hour; on foot is the spearman's speed in
	/// SharedConstantsUnitAttributes.
	/// </summary>
	public enum EnumPersonMovementTypes
	{
		g_movementSpeedFoot = 10,
	}
}
