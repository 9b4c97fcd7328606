// Replacement for the GameAnalytics SDK's GA (an analytics service, not rebuilt): a plain stand-in that
// takes the calls the scripts make and sends nothing.
public static class GA
{
	public static class API
	{
		public static class Design
		{
			public static void NewEvent(string eventName)
			{
			}

			public static void NewEvent(string eventName, float eventValue)
			{
			}
		}

		public static class Business
		{
			public static void NewEvent(string eventName, string currency, int amount)
			{
			}
		}
	}

	public static class SettingsGA
	{
		public static string Build;

		public static void SetCustomUserID(string customID)
		{
		}
	}
}
