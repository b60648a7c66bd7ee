// Stand-in for the master server's database: accounts, items, mail, clans (in memory, optionally saved to a file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend
{
	public class Owned
	{
		public int Id, Count = 1, Level;
		public string Variation = "";
		public long Expires = -1;   // Unix seconds, -1 = permanent
	}

	public class PlayerAch
	{
		public int Id;
		public bool Active, Failed;
		public int[] Progress = new int[0];
		public long Achieved, Started;   // Unix seconds: last rank reached; mission activated
	}

	public class Account
	{
		public int Id, Region, Xp, Coins, Honors, Role, Loadout, LoadoutTeam, Votes, LoginStreak, PlayerProgress;
		public string Login = "", PassHash = "", Salt = "", Name = "", Email = "", Portal = "", Clan = "", LastDaily = "", LastLogin = "", VotesDay = "";
		public bool Guest, Exiled;
		public List<Owned> Items = new List<Owned>();
		public List<int[]> Loadouts = new List<int[]>();
		public List<int> Friends = new List<int>(), Muted = new List<int>();
		public List<PlayerAch> Achievements = new List<PlayerAch>();
		public Dictionary<int, int> Progression = new Dictionary<int, int>();
		public Dictionary<int, float[]> Stats = new Dictionary<int, float[]>();   // class -> values by stat index; 255 = all classes
		public Dictionary<int, float[]> MonthStats = new Dictionary<int, float[]>();   // the same for the month StatsMonth (yyyy-MM)
		public string StatsMonth = "";
		public int CoinGift = -1;
		public string TrackingCode = "";
		public List<string> Flags = new List<string>();

		public Owned Find(int id) { return Items.FirstOrDefault(o => o.Id == id); }
		public int[] Equipped { get { return Loadouts[Loadout]; } }
	}

	public class Mail
	{
		public int Id, To, From, Type, Attachment;
		public string FromName = "", Text = "";
		public bool Read;
	}

	public class ClanPost
	{
		public int Creator;
		public string Subject = "", Body = "", Time = "";
		public List<int> Likes = new List<int>();
		public List<KeyValuePair<int, string>> Comments = new List<KeyValuePair<int, string>>();
	}

	public class ClanNotice { public string Time = "", FromClan = "", Subject = "", Body = ""; public int From; }

	public class Clan
	{
		public string Name = "";
		public int Faction, Coins, Slots;
		public const int Pending = 4;
		public Dictionary<int, int> Members = new Dictionary<int, int>();   // userID -> role: 1 captain, 2 admin, 3 member, Pending
		public List<ClanPost> Posts = new List<ClanPost>();
		public List<ClanNotice> Notices = new List<ClanNotice>();
	}

	public class Ticket { public string Subject = "", LoginId = "", GamerId = "", Email = "", Message = "", Time = ""; }

	// Everything that is saved.
	public class Db
	{
		public int NextUser = 1000001, NextMail = 1;
		public List<Account> Accounts = new List<Account>();
		public List<Mail> Mail = new List<Mail>();
		public List<Clan> Clans = new List<Clan>();
		public List<Ticket> Tickets = new List<Ticket>();
		public List<string> Events = new List<string>();   // analytics, ban log, purchase orders
	}

	// The plain data files in data/: the item catalogue, game settings, arenas, modes, achievements.
	public class GameData
	{
		public readonly string Dir;
		public JsonObject Game;
		public Dictionary<int, JsonObject> Items = new Dictionary<int, JsonObject>();
		public List<JsonObject> ItemList = new List<JsonObject>();
		public Dictionary<int, JsonObject> Achievements = new Dictionary<int, JsonObject>();
		public Dictionary<int, JsonObject> Boxes = new Dictionary<int, JsonObject>();

		public GameData(string dir)
		{
			Dir = dir;
			Game = Load("game.json");
			foreach (JsonObject o in Load("items.json")["items"].AsArray()) { Items[(int)o["id"]] = o; ItemList.Add(o); }
			foreach (JsonObject o in Load("achievements.json")["achievements"].AsArray()) Achievements[(int)o["id"]] = o;
			foreach (JsonObject o in Load("mysteryboxes.json")["boxes"].AsArray()) Boxes[(int)o["id"]] = o;
		}

		public JsonObject Load(string file) { return JsonNode.Parse(Text(file)).AsObject(); }
		public string Text(string file) { return File.ReadAllText(Path.Combine(Dir, file)); }
		public bool Has(string file) { return File.Exists(Path.Combine(Dir, file)); }

		public int Int(string key) { return (int)Game[key]; }
		public int Price(string key) { return (int)Game["prices"][key]; }
		public float Reward(string key) { return (float)Game["rewards"][key]; }
		public JsonArray Arr(string key) { return Game[key].AsArray(); }

		public int Level(int xp)
		{
			var levels = Arr("levels");
			int lvl = 0;
			for (int i = 0; i < levels.Count; i++) if (xp >= (int)levels[i]) lvl = i;
			return lvl;
		}

		public static int I(JsonNode n, string k, int def = 0) { var v = n[k]; return v == null ? def : (int)(double)v; }
		public static float F(JsonNode n, string k) { var v = n[k]; return v == null ? 0 : (float)(double)v; }
		public static bool B(JsonNode n, string k) { var v = n[k]; return v != null && (bool)v; }
		public static string S(JsonNode n, string k) { var v = n[k]; return v == null ? "" : (string)v; }
	}

	public class State
	{
		public Db Db = new Db();
		public GameData Data;
		public string SavePath;
		public bool Dirty;
		public readonly Random Rng;

		public State(GameData data, string savePath, int seed)
		{
			Data = data;
			SavePath = savePath;
			Rng = new Random(seed);
			if (!string.IsNullOrEmpty(savePath) && File.Exists(savePath))
				Db = JsonSerializer.Deserialize<Db>(File.ReadAllText(savePath), Opts);
		}

		static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		public void Save()
		{
			if (string.IsNullOrEmpty(SavePath) || !Dirty) return;
			File.WriteAllText(SavePath, JsonSerializer.Serialize(Db, Opts));
			Dirty = false;
		}

		public Account ById(int id) { return Db.Accounts.FirstOrDefault(a => a.Id == id); }
		public Account ByLogin(string login) { return Db.Accounts.FirstOrDefault(a => a.Portal == "" && string.Equals(a.Login, login, StringComparison.OrdinalIgnoreCase)); }
		public Account ByName(string name) { return Db.Accounts.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)); }
		public Account ByPortal(string key) { return Db.Accounts.FirstOrDefault(a => a.Portal == key); }
		public Clan ClanByName(string name) { return Db.Clans.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)); }

		public static string Hash(string salt, string password)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + ":" + password)));
		}

		public bool CheckPassword(Account a, string password) { return a.PassHash != "" && a.PassHash == Hash(a.Salt, password); }

		public Account NewAccount(string login, string password, string name, string email, int region, string portal)
		{
			var a = new Account { Id = Db.NextUser++, Login = login, Name = name, Email = email, Region = region == 255 ? 0 : region, Portal = portal };
			if (password != null)
			{
				a.Salt = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
				a.PassHash = Hash(a.Salt, password);
			}
			a.Coins = Data.Int("startCoins");
			a.Honors = Data.Int("startHonors");
			a.Xp = Data.Int("startXp");
			int slots = Data.Int("equipSlots");
			for (int i = 0; i < 3; i++) a.Loadouts.Add(Enumerable.Repeat(-1, slots).ToArray());
			foreach (var s in Data.Arr("starterItems"))
			{
				int id = (int)s["id"];
				a.Items.Add(new Owned { Id = id, Count = GameData.I(s, "count", 1) });
				int slot = GameData.I(s, "slot", -1);
				if (slot >= 0) foreach (var l in a.Loadouts) l[slot] = id;
			}
			foreach (var p in Data.Arr("progression"))
			{
				int type = (int)p["type"];
				// Arenas: every arena open at level 0 counts as unlocked; other tables start at their first entry.
				a.Progression[type] = type == 8 ? Data.Arr("arenas").Count(x => (int)x["level"] == 0) : 1;
			}
			Db.Accounts.Add(a);
			Dirty = true;
			return a;
		}

		public Mail AddMail(int to, Account from, int type, int attachment, string text)
		{
			var m = new Mail { Id = Db.NextMail++, To = to, From = from == null ? -1 : from.Id, FromName = from == null ? "" : from.Name, Type = type, Attachment = attachment, Text = text };
			Db.Mail.Add(m);
			Dirty = true;
			return m;
		}

		public void Event(string s) { Db.Events.Add(DateTime.UtcNow.ToString("s") + " " + s); Dirty = true; }
	}
}
