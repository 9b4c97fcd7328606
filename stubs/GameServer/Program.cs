// Stand-in for the game's login server and game server (not rebuilt): starts both on 127.0.0.1 until
// Ctrl+C. Options: --login-port N (default 3000, the client's ServerConnector.loginServerPort) and
// --game-port N (default 3001, the port the login server gives the client); 0 takes a free port.
// --min-client-version MAJOR.MINOR.BUILD (default 1.0.0, the shipped client's) is the oldest client it takes;
// --towns N (default 1) is how many towns a new player gets; --time-scale N (default 1) divides building times.
using System;
using System.Threading;

namespace StandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int loginPort = 3000;
			int gamePort = 3001;
			GameServer server = new GameServer();
			for (int i = 0; i < args.Length; i += 2)
			{
				if (i + 1 < args.Length && args[i] == "--login-port")
				{
					loginPort = int.Parse(args[i + 1]);
				}
				else if (i + 1 < args.Length && args[i] == "--game-port")
				{
					gamePort = int.Parse(args[i + 1]);
				}
				else if (i + 1 < args.Length && args[i] == "--min-client-version")
				{
					server.MinClientVersion = Array.ConvertAll(args[i + 1].Split('.'), int.Parse);
				}
				else if (i + 1 < args.Length && args[i] == "--towns")
				{
					server.World.newPlayerTowns = int.Parse(args[i + 1]);
				}
				else if (i + 1 < args.Length && args[i] == "--time-scale")
				{
					server.World.timeScale = uint.Parse(args[i + 1]);
				}
				else
				{
					Console.Error.WriteLine("usage: GameServer [--login-port N] [--game-port N] [--min-client-version MAJOR.MINOR.BUILD] [--towns N] [--time-scale N]");
					return 2;
				}
			}

			server.Start(loginPort, gamePort);
			Console.WriteLine("login server on 127.0.0.1:" + server.LoginPort + ", game server on 127.0.0.1:" + server.GamePort);

			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
