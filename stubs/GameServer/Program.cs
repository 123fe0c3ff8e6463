// Stand-in for the game server: runs Server on 127.0.0.1 until killed.
//
// It answers the client's POST /game_client/<path> requests (plain JSON for meta/all and
// maintenance/get, gzip + AES-128-CBC for the rest, keyed by the last 16 characters of the device id)
// from one player document held in memory, and serves a folder as the CDN under GET /cdn/<rest>.
//
// Usage: dotnet run --project stubs/GameServer -- [--port N] [--data FILE] [--cdn DIR] [--maintenance]
//   --port N        port on 127.0.0.1 (default 0: a free port, printed at start)
//   --data FILE     player document to seed from (default stubs/GameServer/player.json)
//   --cdn DIR       folder served under /cdn/ (default: the "cdn" folder beside the data file)
//   --maintenance   every request answers error 1 (UNDER_MAINTENANCE)
// Environment: GAMELIB_DEVICE_ID, the device id the platform SDK stand-in reports
//   (default 5f2b8c1e9a4d7f3b0e6c2a9d8b1f4e7c, the SDK stand-in's default).
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 0;
			string data = null, cdn = null;
			bool maintenance = false;
			for (var i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--port" when i + 1 < args.Length: port = int.Parse(args[++i]); break;
					case "--data" when i + 1 < args.Length: data = args[++i]; break;
					case "--cdn" when i + 1 < args.Length: cdn = args[++i]; break;
					case "--maintenance": maintenance = true; break;
					default:
						Console.Error.WriteLine("usage: GameServer [--port N] [--data FILE] [--cdn DIR] [--maintenance]");
						return 2;
				}
			}

			var server = new Server(data ?? Server.DefaultDataFile()) { Maintenance = maintenance };
			if (cdn != null)
				server.CdnFolder = cdn;
			server.Start(port);
			Console.WriteLine("game server on " + server.BaseUrl + "/game_client/ (cdn " + server.CdnFolder + ")");

			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.Wait();
			server.Stop();
			return 0;
		}
	}
}
