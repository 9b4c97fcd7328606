// The start: plays Unity's part for the game's scripts. Options: --login-host ADDRESS (default 127.0.0.1)
// and --login-port PORT (default 3000) point the client at the login server; --device-account NAME and
// --device-id ID make it an Android device with that account; the user's actions come from standard
// input, one a line (see Player.Help).
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string loginHost = "127.0.0.1";
			int loginPort = 3000;
			string deviceAccount = null;
			string deviceId = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--login-host")
				{
					loginHost = args[i + 1];
				}
				else if (args[i] == "--login-port")
				{
					loginPort = int.Parse(args[i + 1]);
				}
				else if (args[i] == "--device-account")
				{
					deviceAccount = args[i + 1];
				}
				else if (args[i] == "--device-id")
				{
					deviceId = args[i + 1];
				}
				else
				{
					Console.Error.WriteLine("usage: Host [--login-host ADDRESS] [--login-port PORT] [--device-account NAME --device-id ID]");
					return 2;
				}
			}
			Player player = new Player(loginHost, loginPort, Console.Out, deviceAccount, deviceId);
			Console.WriteLine(Player.Help);
			bool echo = Console.IsInputRedirected;
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (echo)
				{
					Console.WriteLine("> " + line);
				}
				if (!player.Execute(line))
				{
					return 0;
				}
			}
			Engine.Quit();
			return 0;
		}
	}
}
