// Stand-in for the publisher's servers as one process: starts the master, clan and HTTP servers on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;

namespace Backend
{
	public sealed class Ports
	{
		public int Http, Master, MasterLogin, Clan, ClanLogin;
		public override string ToString() { return "http " + Http + ", master " + Master + " (login " + MasterLogin + "), clan " + Clan + " (login " + ClanLogin + ")"; }
	}

	public sealed class Session
	{
		public GameServer Server;
		public int Id, Map, Type, Teams, PlayerLimit, Respawn, Time, Score, RankPool, Players, SecondsLeft;
		public bool Radar, InfantryOnly;
		public string Name = "", Opp1 = "", Opp2 = "";
	}

	public sealed class GameServer
	{
		public Peer Peer;
		public string Address;
		public int Port;
		public bool Launched, Running;
		public readonly Session[] Sessions = new Session[30];
	}

	public sealed class Client
	{
		public Peer Peer;
		public Account Acc;
		public int Kind;
		public string Token = "";
		public string ActiveAddr = "";
		public int ActivePort, ActiveSession, ActiveMap, ActiveType;
	}

	// The in-process form, for tests: new Server().Start(0, 0, 0) binds free ports and returns them.
	public sealed class Server
	{
		public readonly object Sync = new object();
		public readonly State State;
		public readonly string SecretKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
		public Ports Ports { get; private set; }
		// First port handed to game servers with master command 13; 0 = a free port each time.
		public int GameServerPortBase;
		public int MinimumBuild;

		internal readonly Dictionary<int, Client> Clients = new Dictionary<int, Client>();
		internal readonly List<GameServer> GameServers = new List<GameServer>();
		internal readonly Dictionary<int, Peer> ClanLinks = new Dictionary<int, Peer>();
		internal readonly Dictionary<string, string[]> SocialCodes = new Dictionary<string, string[]>();   // code -> {socialID, name, token} (null until approved)
		internal readonly Dictionary<string, string> VerificationCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);   // e-mail -> code from accountops.php
		internal readonly Dictionary<string, string> SocialTokens = new Dictionary<string, string>();      // token -> socialID|name
		internal int nextGamePort;

		readonly TcpHost master = new TcpHost(), masterLogin = new TcpHost(), clan = new TcpHost(), clanLogin = new TcpHost();
		HttpHost http;
		internal Master Master;
		internal ClanServer Clan;
		Timer saver;

		public Server(string dataDir = null, string statePath = null, int seed = 1)
		{
			dataDir ??= Path.Combine(AppContext.BaseDirectory, "data");
			State = new State(new GameData(dataDir), statePath, seed);
			MinimumBuild = State.Data.Int("minBuild");
			GameServerPortBase = State.Data.Int("gameServerPortBase");
			Master = new Master(this);
			Clan = new ClanServer(this);
		}

		public Ports Start(int httpPort = 0, int masterPort = 0, int clanPort = 0, int masterLoginPort = 0, int clanLoginPort = 0)
		{
			var p = new Ports();
			p.Master = master.Start(masterPort, null, Master.OnCommand, Master.OnClosed);
			p.MasterLogin = masterLogin.Start(masterLoginPort, null, Master.OnCommand, Master.OnClosed);
			p.Clan = clan.Start(clanPort, null, Clan.OnCommand, Clan.OnClosed);
			p.ClanLogin = clanLogin.Start(clanLoginPort, null, Clan.OnCommand, Clan.OnClosed);
			http = new HttpHost(this);
			p.Http = http.Start(httpPort);
			Ports = p;
			nextGamePort = GameServerPortBase;
			saver = new Timer(_ => { lock (Sync) State.Save(); }, null, 5000, 5000);
			return p;
		}

		public void Stop()
		{
			saver?.Dispose();
			http?.Stop();
			master.Stop(); masterLogin.Stop(); clan.Stop(); clanLogin.Stop();
			lock (Sync) State.Save();
		}

		// A test's own call: the payment provider reports a real-money coin purchase as paid. Nothing
		// else ever marks a purchase paid.
		public void CompleteCoinPurchase(int userID, int coins)
		{
			lock (Sync)
			{
				var a = State.ById(userID);
				if (a == null || coins <= 0) return;
				a.Coins += coins;
				State.Event("purchase paid user=" + userID + " coins=" + coins);
				if (Clients.TryGetValue(userID, out var c)) Master.SendCredits(c);
			}
		}

		// The social network's sign-in page: approves a code from requestlogin.php for a social ID.
		public void ApproveSocialLogin(string code, string socialID, string name)
		{
			lock (Sync)
			{
				if (!SocialCodes.ContainsKey(code)) return;
				string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(12));
				SocialCodes[code] = new[] { socialID, name, token };
				SocialTokens[token] = socialID + "|" + name;
			}
		}

		internal int NextGamePort()
		{
			if (GameServerPortBase == 0)
			{
				var l = new TcpListener(IPAddress.Loopback, 0);
				l.Start();
				int port = ((IPEndPoint)l.LocalEndpoint).Port;
				l.Stop();
				return port;
			}
			return nextGamePort++;
		}
	}
}
