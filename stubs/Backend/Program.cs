// Stand-in for the publisher's servers: the console start of the master, clan and HTTP servers.
using System;
using System.Threading;

namespace Backend
{
	public static class Program
	{
		const string Usage = "usage: dotnet run --project stubs/Backend -- [--http-port N] [--master-port N] [--master-login-port N]\n" +
			"       [--clan-port N] [--clan-login-port N] [--game-port-base N] [--data DIR] [--state FILE] [--seed N] [--quiet]";

		public static int Main(string[] args)
		{
			int http = 8080, master = 21000, masterLogin = 21002, clan = 21100, clanLogin = 21102, gameBase = -1, seed = 1;
			string dataDir = null, state = null;
			try
			{
				for (int i = 0; i < args.Length; i++)
				{
					string v = i + 1 < args.Length ? args[i + 1] : null;
					switch (args[i])
					{
						case "--http-port": http = int.Parse(v); i++; break;
						case "--master-port": master = int.Parse(v); i++; break;
						case "--master-login-port": masterLogin = int.Parse(v); i++; break;
						case "--clan-port": clan = int.Parse(v); i++; break;
						case "--clan-login-port": clanLogin = int.Parse(v); i++; break;
						case "--game-port-base": gameBase = int.Parse(v); i++; break;
						case "--data": dataDir = v; i++; break;
						case "--state": state = v; i++; break;
						case "--seed": seed = int.Parse(v); i++; break;
						case "--quiet": Log.Quiet = true; break;
						default: Console.Error.WriteLine(Usage); return args[i] == "--help" ? 0 : 2;
					}
				}
			}
			catch (Exception) { Console.Error.WriteLine(Usage); return 2; }

			var server = new Server(dataDir, state, seed);
			if (gameBase >= 0) server.GameServerPortBase = gameBase;
			var ports = server.Start(http, master, clan, masterLogin, clanLogin);
			Console.WriteLine("backend stand-in on 127.0.0.1: " + ports);
			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
			done.Wait();
			server.Stop();
			return 0;
		}
	}
}
