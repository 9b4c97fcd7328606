/*
 * Server states stored as int; zero, the default, is paused.
 */
namespace GameEngineLib
{
	public enum EnumServerStates : int  
	{		   
		g_SERVER_PAUSED		= 0,
		g_SERVER_RUNNING	= 1,
	};
}
