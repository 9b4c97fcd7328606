namespace GameEngineLib
{
	// Don't forget to update g_BUILDING_LEVELS_UPGRADE_COST as well		
	// If you add more buildings. Since virtual time depends on level	
	// and we have limited limited 256 different building status now, 	
	// so we can not build more without changing virtual time code..	
	public enum EnumFixedBuildingSlots
	{		
		// Fixed Built-ins - Do not touch, do not be afraid to change slot ids	
		g_SLOT_WIZARD_TOWER								= 0,	
		g_SLOT_WALL										= 1,		
		g_SLOT_BUILDERS_HOUSE							= 2,		
		g_SLOT_RESERVED1								= 3,		
		g_SLOT_RESERVED2								= 4,
		g_SLOT_RESERVED3								= 5,
	};
}
