// Stand-in for the master server: accounts, profile, inventory, store, social and game-server commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Backend
{
	// Formats this stand-in chose where the game's reader is a class not in the repo (the readers
	// must follow them):
	//   43 progress:      Byte n, n x {Byte progressionType, Byte progress}   (type 8 = arenas unlocked)
	//   44 arenas:        Byte n, n x {Int16 id, Str name, Byte level (255 hidden), Str thumbFile, Str screenFile, Byte version, Byte m, m x Byte gameMode}
	//   45/16 progression: Int16 n, n x Int32 xp needed for level i; Byte t, t x {Byte type, Byte k, k x {Int16 itemID, Byte level}}
	//   46/15 rewards:    Int16 n, n x {Str name, Float value}   (names = RewardController fields)
	//   53/17 settings:   Int16 n, n x {Str name, Str value}
	//   47 promotions:    Byte n, n x {Int32 promoID, Str tag, Float discount, Float secondsLeft (-1 none), item record}
	//   stats block:      Byte class (255 = all classes), Byte m, m x Float (PlayerStatType order: BattleTime,
	//                     Matches, Wins, TeamWins, Losses, TeamLosses, Kills, Deaths, BulletsFired, BulletsHit,
	//                     DamageDone, XP, Honors, Captures, VehiclePointsEarned, HeadKills, KnifeKills, VehicleKills,
	//                     AircraftKills, PassengerKills, Assists, Suicides, KillStreak, HeadStreak, KnifeStreak, then
	//                     slot 25, the results' bonus)
	//   stats group:      Byte n, n x stats block
	//   player achievement (the game's PlayerAchievement reader): Int16 id, Byte rank, Bool completed, Bool failed,
	//                     Int32 date achieved (Unix s, 0 none), Int32 mission seconds left (-1 no timer), Byte n,
	//                     n x Int32 objective progress (68 = Int16 id + that record)
	//   7 message types:  0 system, 1 friends/auto, 2 private
	//   65 key:           hex SHA-256 of "secret|userID|role|version|displayName|xp|clan" (secret = master cmd 21 to game servers)
	// Item records use the short form: Int16 id, Int16 count, Int32 honors, Int16 format 16 (rest from the catalogue).
	internal sealed class Master
	{
		readonly Server srv;
		State st { get { return srv.State; } }
		GameData data { get { return srv.State.Data; } }
		static readonly string[] Handshake = { "findPort", "findPortExtendedFormat", "useExtendedFormat" };

		public Master(Server s) { srv = s; }

		public void OnClosed(Peer p)
		{
			lock (srv.Sync)
			{
				if (p.Tag is Client c && srv.Clients.TryGetValue(c.Acc.Id, out var cur) && cur == c)
				{
					srv.Clients.Remove(c.Acc.Id);
					c.Acc.LastLogin = DateTime.UtcNow.ToString("o");
					st.Dirty = true;
					foreach (var f in c.Acc.Friends) if (srv.Clients.TryGetValue(f, out var fc)) fc.Peer.Send(14, new Writer().I32(c.Acc.Id).Bool(false));
				}
				else if (p.Tag is GameServer g)
				{
					srv.GameServers.Remove(g);
					Log.Line("game server " + g.Address + ":" + g.Port + " left");
				}
			}
		}

		public void OnCommand(Peer p, int cmd, byte[] payload)
		{
			lock (srv.Sync)
			{
				var r = new Reader(payload);
				if (p.Tag is Client c) ClientCommand(c, cmd, r);
				else if (p.Tag is GameServer g) ServerCommand(g, cmd, r);
				else if (cmd == 0) First(p, payload, r);
			}
		}

		// The first command 0 of a link: port lookup, format switch, game-server auth or a log-in.
		void First(Peer p, byte[] payload, Reader r)
		{
			string text = Encoding.ASCII.GetString(payload);
			if (Handshake.Contains(text))
			{
				if (text != "findPort") p.ExtendedSend = true;
				if (text.StartsWith("findPort")) p.Send(255, new Writer().I32(srv.Ports.MasterLogin));
				return;
			}
			if (payload.Length >= 6 && BitConverter.ToInt16(payload, 0) == payload.Length - 6 && payload.Skip(2).Take(payload.Length - 6).All(b => b >= 32 && b < 127))
			{
				var g = new GameServer { Peer = p, Address = p.Address };
				p.Tag = g;
				srv.GameServers.Add(g);
				Log.Line("game server registered from " + p.Address);
				var w = new Writer().Str(srv.SecretKey).F32((float)data.Game["voteKickLimit"]).F32((float)data.Game["voteKickTime"]);
				p.Send(21, w);
				p.Send(15, Rewards());
				p.Send(16, ProgressionInfo());
				p.Send(17, Settings());
				p.Send(19, GameModes());
				p.Send(11, new Writer());
				return;
			}
			Login(p, r);
		}

		// ---------------------------------------------------------------- log-in
		void Login(Peer p, Reader r)
		{
			int kind = r.Byte();
			Account a = null;
			string fbToken = null;
			if (kind == 0)
			{
				int region = r.Byte();
				string user = r.Str().Trim(), pass = r.Str(), name = r.Str().Trim(), email = r.Str().Trim();
				bool emailAsLogin = r.Bool();
				// With the e-mail as the login, the fourth field is the code that accountops.php mailed to it.
				string code = null;
				if (emailAsLogin) { code = email; email = user; }
				string error = user.Length < 3 ? "Login ID is too short." : pass.Length < 6 ? "Password is too short." : name.Length < 3 ? "Display name is too short."
					: !email.Contains('@') || !email.Contains('.') ? "Invalid Email"
					: code != null && (!srv.VerificationCodes.TryGetValue(email, out var sent) || sent != code.Trim()) ? "Invalid verification code." : st.ByLogin(user) != null ? "Login ID already exists." : st.ByName(name) != null ? "Display name already exists." : null;
				if (error != null) { p.Send(0, new Writer().Byte(1).Str(error)); return; }
				st.NewAccount(user, pass, name, email, region, "");
				Log.Line("account created: " + user);
				p.Send(0, new Writer().Byte(0));
				return;
			}
			if (kind == 1 || kind == 4 || kind == 5 || kind == 6 || kind == 8 || kind == 255)
			{
				string user = r.Str(), pass = r.Str();
				a = st.ByLogin(user.Trim());
				if (a == null || !st.CheckPassword(a, pass)) { p.Send(255, new Writer()); return; }
			}
			else
			{
				string key, name;
				int region = 255;
				switch (kind)
				{
					case 2:
					{
						string code = r.Str(); r.I32(); region = r.Byte();
						if (!srv.SocialTokens.TryGetValue(code, out var who)) { p.Send(255, new Writer()); return; }
						key = "fb:" + who.Split('|')[0]; name = who.Split('|')[1]; fbToken = code;
						break;
					}
					case 3: { string uid = r.Str(); name = r.Str(); region = r.Byte(); key = "myspace:" + uid; if (uid == "") { p.Send(255, new Writer()); return; } break; }
					case 7:
					{
						string uid = r.Str(), guest = r.Str(); name = r.Str(); r.Str(); region = r.Byte();
						if (uid == "")
						{
							if (guest == "") guest = "guest" + Convert.ToHexString(RandomNumberGenerator.GetBytes(4));
							key = "guest:" + guest;
							if (name == "") name = guest;
							a = st.ByPortal(key) ?? st.NewAccount(guest, null, UniqueName(name), "", region, key);
							a.Guest = true;
						}
						else key = "portal7:" + uid;
						break;
					}
					case 9: { string uid = r.Str(); name = r.Str(); r.Str(); region = r.Byte(); key = "portal9:" + uid; if (uid == "") { p.Send(255, new Writer()); return; } break; }
					case 10: { string uid = r.Str(); name = r.Str(); r.Str(); int portal = r.Byte(); r.Str(); region = r.Byte(); key = "portal10-" + portal + ":" + uid; if (uid == "") { p.Send(255, new Writer()); return; } break; }
					case 13: { string uid = r.Str(); name = r.Str(); r.Str(); r.Str(); r.Str(); r.Str(); region = r.Byte(); key = "portal13:" + uid; if (uid == "") { p.Send(255, new Writer()); return; } break; }
					case 14:
					{
						r.Byte(); string platform = r.Str(), uid = r.Str(), token = r.Str(); region = r.Byte();
						if (uid == "" || token == "") { p.Send(255, new Writer()); return; }
						key = platform + ":" + uid; name = platform + uid;
						break;
					}
					default: p.Send(255, new Writer()); return;
				}
				if (a == null) a = st.ByPortal(key) ?? st.NewAccount(key, null, UniqueName(string.IsNullOrWhiteSpace(name) ? "Player" : name.Trim()), "", region, key);
			}
			if (a.Flags.Contains("banned")) { p.Send(255, new Writer()); return; }
			if (srv.Clients.TryGetValue(a.Id, out var old)) { old.Peer.Send(254, new Writer()); old.Peer.Tag = null; old.Peer.Close(); srv.Clients.Remove(a.Id); }
			var c = new Client { Peer = p, Acc = a, Kind = kind };
			p.Tag = c;
			srv.Clients[a.Id] = c;
			SendLogin(c, fbToken);
		}

		string UniqueName(string name)
		{
			string n = name;
			for (int i = 2; st.ByName(n) != null; i++) n = name + i;
			return n;
		}

		// The replies after a good log-in, ending with 56 (logged in).
		void SendLogin(Client c, string fbToken)
		{
			var a = c.Acc;
			var p = c.Peer;
			var w = new Writer().I16(srv.MinimumBuild).I32(a.Id).Str(a.Name).I32(a.Xp);
			if (fbToken != null) w.Str(fbToken);
			w.Byte(a.Region).Str(a.Email).Bool(a.Exiled).Str("");
			p.Send(1, w);
			if (c.Kind != 0 && a.Portal == "") p.Send(35, new Writer().Str(a.Login));
			if (a.Guest) p.Send(34, new Writer().Str(a.Login));
			p.Send(50, new Writer().Str(a.Email));
			p.Send(42, new Writer().Byte(a.Role));
			p.Send(36, new Writer().Str((string)data.Game["serverName"]));
			p.Send(62, new Writer().I64(DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
			p.Send(55, GameModes());
			p.Send(46, Rewards());
			p.Send(53, Settings());
			p.Send(45, ProgressionInfo());
			p.Send(44, Arenas());
			p.Send(43, Progress(a));
			p.Send(47, Promotions());
			SendCredits(c);
			p.Send(37, new Writer().Byte(a.LoadoutTeam).Byte(a.Loadout));
			p.Send(25, Equipped(a));
			p.Send(13, FriendList(a));
			p.Send(10, new Writer().I16(st.Db.Mail.Count(m => m.To == a.Id && !m.Read)));
			p.Send(66, new Writer().I16(VotesLeft(a)));
			p.Send(67, AchievementList(a));
			p.Send(65, Signed(a));
			var clan = st.ClanByName(a.Clan);
			if (clan != null && clan.Members.TryGetValue(a.Id, out int role) && role != Clan.Pending) SendClanAssignment(c, clan);
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			if (a.LastDaily != today && data.Boxes.ContainsKey(data.Int("dailyBox")))
			{
				p.Send(60, BoxContent(data.Int("dailyBox"), Streak(a)));
			}
			foreach (var f in a.Friends) if (srv.Clients.TryGetValue(f, out var fc)) { fc.Peer.Send(26, new Writer().I32(a.Id).Str(a.Name)); fc.Peer.Send(14, new Writer().I32(a.Id).Bool(true)); }
			foreach (var f in a.Friends) if (srv.Clients.TryGetValue(f, out var fc) && fc.ActiveAddr != "") p.Send(41, ActiveGame(fc));
			a.LastLogin = DateTime.UtcNow.ToString("o");
			st.Dirty = true;
			Log.Line("logged in: " + a.Name + " (" + a.Id + ")");
			p.Send(56, new Writer().Str((string)data.Game["serverName"]));
		}

		// ---------------------------------------------------------------- shared replies
		internal void SendCredits(Client c) { c.Peer.Send(23, new Writer().I32(c.Acc.Coins).I32(c.Acc.Honors)); }

		void Say(Client c, string text) { c.Peer.Send(7, new Writer().Byte(0).Str(text)); }

		void Push(int userID, int cmd, Writer w) { if (srv.Clients.TryGetValue(userID, out var c)) c.Peer.Send(cmd, w); }

		internal void SendClanAssignment(Client c, Clan clan)
		{
			c.Peer.Send(39, new Writer().Str(clan.Name).Str("127.0.0.1").I32(srv.Ports.Clan).Str(""));
		}

		static Writer Record(Writer w, int id, int count, int honors) { return w.I16(id).I16(count).I32(honors).I16(16); }

		int Honors(int id) { return data.Items.TryGetValue(id, out var o) ? GameData.I(o, "honors") : 0; }

		Writer Rewards()
		{
			var o = data.Game["rewards"].AsObject();
			var w = new Writer().I16(o.Count);
			foreach (var kv in o) w.Str(kv.Key).F32((float)(double)kv.Value);
			return w;
		}

		Writer Settings()
		{
			var o = data.Game["settings"].AsObject();
			var w = new Writer().I16(o.Count);
			foreach (var kv in o) w.Str(kv.Key).Str((string)kv.Value);
			return w;
		}

		Writer ProgressionInfo()
		{
			var levels = data.Arr("levels");
			var w = new Writer().I16(levels.Count);
			foreach (var l in levels) w.I32((int)l);
			var tables = data.Arr("progression");
			w.Byte(tables.Count);
			foreach (var t in tables)
			{
				var items = t["items"].AsArray();
				w.Byte((int)t["type"]).Byte(items.Count);
				for (int i = 0; i < items.Count; i++) w.I16((int)items[i]).Byte(UnlockLevel(t, i));
			}
			return w;
		}

		Writer Arenas()
		{
			var arenas = data.Arr("arenas");
			var w = new Writer().Byte(arenas.Count);
			foreach (var a in arenas)
			{
				var modes = a["modes"].AsArray();
				w.I16((int)a["id"]).Str((string)a["name"]).Byte((int)a["level"]).Str((string)a["thumb"]).Str((string)a["screen"]).Byte((int)a["version"]).Byte(modes.Count);
				foreach (var m in modes) w.Byte((int)m);
			}
			return w;
		}

		Writer Progress(Account a)
		{
			var w = new Writer().Byte(a.Progression.Count);
			foreach (var kv in a.Progression.OrderBy(k => k.Key)) w.Byte(kv.Key).Byte(kv.Value);
			return w;
		}

		Writer GameModes()
		{
			var modes = data.Arr("modes");
			var w = new Writer().I16(modes.Count);
			foreach (var m in modes)
			{
				w.Byte(5).I16((int)m["id"]).Str((string)m["name"]).Str((string)m["objectName"]).Bool((bool)m["infantryOnly"])
					.Byte((int)m["maxPlayers"]).Byte((int)m["minPlayers"]).F32((float)m["maxTime"]).F32((float)m["minTime"])
					.I16((int)m["respawns"]).Byte((int)m["teams"]).Byte((int)m["rounds"]).Bool((bool)m["radar"])
					.I16((int)m["pointsPerKill"]).I16((int)m["pointsPerDeath"]).I32((int)m["maxScore"]).I32((int)m["minScore"])
					.I16((int)m["xpReward"]).I16((int)m["honorReward"]).Bool((bool)m["lateJoining"]).I32((int)m["minScoreDifference"])
					.Byte((int)m["defaultPlayers"]).F32((float)m["defaultTime"]).I32((int)m["defaultScore"]).Bool((bool)m["inverseScoring"])
					.F32((float)m["losingPenaltyRatio"]);
			}
			return w;
		}

		JsonNode Promo(int id) { return data.Arr("promotions").FirstOrDefault(x => (int)x["id"] == id); }

		Writer Promotions()
		{
			var promos = data.Arr("promotions");
			var w = new Writer().Byte(promos.Count);
			foreach (var pr in promos)
			{
				int item = (int)pr["item"];
				float hours = (float)pr["hours"];
				w.I32((int)pr["id"]).Str((string)pr["tag"]).F32((float)pr["discount"]).F32(hours < 0 ? -1 : hours * 3600);
				Record(w, item, 1, Honors(item));
			}
			return w;
		}

		float SecondsLeft(Owned o) { return o.Expires < 0 ? -1 : Math.Max(0, o.Expires - DateTimeOffset.UtcNow.ToUnixTimeSeconds()); }

		void Purge(Account a)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			foreach (var o in a.Items.Where(o => o.Expires >= 0 && o.Expires <= now).ToList()) RemoveItem(a, o);
		}

		void RemoveItem(Account a, Owned o)
		{
			a.Items.Remove(o);
			foreach (var l in a.Loadouts) for (int i = 0; i < l.Length; i++) if (l[i] == o.Id) l[i] = -1;
			st.Dirty = true;
		}

		Writer Equipped(Account a)
		{
			Purge(a);
			var slots = a.Equipped;
			var w = new Writer().Byte(slots.Length);
			foreach (int id in slots)
			{
				var o = id < 0 ? null : a.Find(id);
				w.Bool(o != null);
				if (o != null) Record(w, o.Id, o.Count, Honors(o.Id)).F32(SecondsLeft(o)).Byte(o.Level).Str(o.Variation);
			}
			return w;
		}

		// The equipment blob that a game server reads after its Int32 serverID (master command 6).
		Writer EquipmentBlob(Writer w, Account a)
		{
			Purge(a);
			var slots = a.Equipped;
			w.Byte(slots.Length);
			foreach (int id in slots)
			{
				var o = id < 0 ? null : a.Find(id);
				if (o == null) w.I16(-1);
				else w.I16(o.Id).Byte(o.Level).Str(o.Variation).I16(o.Count);
			}
			return w;
		}

		Writer StoreBag(Account a, int bag)
		{
			var list = data.ItemList.Where(o => GameData.I(o, "category") == bag && (GameData.I(o, "coins") > 0 || GameData.I(o, "honors") > 0)).ToList();
			var w = new Writer().Byte(bag).I16(list.Count);
			foreach (var o in list)
			{
				int id = (int)o["id"];
				var own = a.Find(id);
				w.Byte(1);
				Record(w, id, 1, GameData.I(o, "honors")).F32(-1).Byte(own == null ? 0 : own.Level).Str("");
			}
			return w;
		}

		Writer OwnedBag(Account a, int bag)
		{
			Purge(a);
			var list = a.Items.Where(o => data.Items.TryGetValue(o.Id, out var d) && GameData.I(d, "category") == bag).ToList();
			var w = new Writer().Byte(bag).I16(list.Count);
			foreach (var o in list)
			{
				w.Byte(1);
				Record(w, o.Id, o.Count, Honors(o.Id)).F32(SecondsLeft(o)).Byte(o.Level).Str(o.Variation);
			}
			return w;
		}

		void RefreshItem(Client c, int itemID)
		{
			if (data.Items.TryGetValue(itemID, out var d)) c.Peer.Send(30, OwnedBag(c.Acc, GameData.I(d, "category")));
		}

		Writer FriendList(Account a)
		{
			var friends = a.Friends.Select(st.ById).Where(f => f != null).ToList();
			var w = new Writer().Byte(friends.Count);
			foreach (var f in friends) w.I32(f.Id).Str(f.Name).Bool(srv.Clients.ContainsKey(f.Id)).I32(f.Xp);
			return w.I32(a.Id).Str(a.Name).I32(a.Xp);
		}

		int VotesLeft(Account a)
		{
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			if (a.VotesDay != today) { a.VotesDay = today; a.Votes = data.Price("votesPerDay"); }
			return a.Votes;
		}

		internal Writer Signed(Account a)
		{
			const int version = 1;
			string key = SignKey(srv.SecretKey, a.Id, a.Role, version, a.Name, a.Xp, a.Clan);
			return new Writer().Byte(version).Str(a.Name).I32(a.Xp).Str(a.Clan).Str(key);
		}

		public static string SignKey(string secret, int userID, int role, int version, string name, int xp, string clan)
		{
			string s = secret + "|" + userID + "|" + role + "|" + version + "|" + name + "|" + xp + "|" + clan;
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
		}

		// ---------------------------------------------------------------- achievements
		PlayerAch Ach(Account a, int id)
		{
			var pa = a.Achievements.FirstOrDefault(x => x.Id == id);
			if (pa == null && data.Achievements.TryGetValue(id, out var d))
			{
				int n = d["obj"] == null ? 0 : d["obj"].AsArray().Count;
				pa = new PlayerAch { Id = id, Progress = new int[n] };
				a.Achievements.Add(pa);
			}
			return pa;
		}

		// rank = the rank being worked on (the last one once all are reached); a mission's timer runs
		// from its activation.
		Writer AchRecord(Writer w, PlayerAch pa)
		{
			var d = data.Achievements[pa.Id];
			int ranks = d["ranks"].AsArray().Count, reached = Rank(pa), timer = GameData.I(d, "timer");
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			int left = pa.Active && timer > 0 ? (int)Math.Max(0, timer * 60 - (now - pa.Started)) : -1;
			w.I16(pa.Id).Byte(Math.Min(reached, Math.Max(0, ranks - 1))).Bool(reached >= ranks).Bool(pa.Failed).I32((int)pa.Achieved).I32(left).Byte(pa.Progress.Length);
			foreach (int v in pa.Progress) w.I32(v);
			return w;
		}

		// The game counts every unfinished mission it is sent as active, so a stopped one is left out.
		Writer AchievementList(Account a)
		{
			var list = a.Achievements.Where(pa => pa.Active || pa.Failed || (int)data.Achievements[pa.Id]["type"] != 1 || Rank(pa) >= data.Achievements[pa.Id]["ranks"].AsArray().Count).ToList();
			var w = new Writer().Byte(0).I16(list.Count);
			foreach (var pa in list) AchRecord(w, pa);
			return w;
		}

		// Ranks reached: a rank counts when every objective's progress reaches its value (for a
		// "less" rule, stays at or below it).
		int Rank(PlayerAch pa)
		{
			var d = data.Achievements[pa.Id];
			var objs = d["obj"]?.AsArray();
			int rank = 0;
			foreach (var rk in d["ranks"].AsArray())
			{
				var vals = ((string)rk["objval"]).Split(',').Select(int.Parse).ToArray();
				bool ok = true;
				for (int i = 0; i < vals.Length && i < pa.Progress.Length; i++)
				{
					int rule = objs == null ? 1 : GameData.I(objs[i], "rule", 1);
					bool less = rule == 2 || rule == 3;
					if (less ? pa.Progress[i] > vals[i] : pa.Progress[i] < vals[i]) ok = false;
				}
				if (!ok) break;
				rank++;
			}
			return rank;
		}

		void SetAchievementProgress(Account a, int achID, int objective, int progress)
		{
			var pa = Ach(a, achID);
			if (pa == null || objective < 0 || objective >= pa.Progress.Length) return;
			int before = Rank(pa);
			pa.Progress[objective] = progress;
			int after = Rank(pa);
			var d = data.Achievements[achID];
			if (after > before)
			{
				pa.Achieved = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				a.Honors += GameData.I(d, "rwHP"); a.Coins += GameData.I(d, "rwCoins");
				AddXp(a, GameData.I(d, "rwXP"));
				int item = GameData.I(d, "rwItemID", -1);
				if (item > 0 && data.Items.ContainsKey(item)) Grant(a, item, 1, -1);
				if ((int)d["type"] == 1) pa.Active = false;
				if (srv.Clients.TryGetValue(a.Id, out var c)) { SendCredits(c); c.Peer.Send(24, new Writer().I32(a.Xp)); if (item > 0) c.Peer.Send(64, new Writer().I16(1).I32(item)); }
			}
			st.Dirty = true;
			Push(a.Id, 68, AchRecord(new Writer().I16(achID), pa));
		}

		// ---------------------------------------------------------------- items
		void Grant(Account a, int id, int count, long expires)
		{
			var d = data.Items[id];
			var o = a.Find(id);
			if (o == null) a.Items.Add(new Owned { Id = id, Count = count, Expires = expires });
			else if (GameData.B(d, "consumable")) o.Count += count;
			else if (expires < 0) o.Expires = -1;
			else if (o.Expires >= 0) o.Expires = Math.Max(o.Expires, DateTimeOffset.UtcNow.ToUnixTimeSeconds()) + (expires - DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			st.Dirty = true;
		}

		// Charges coins or honors; false (with a message and the unchanged balance) when too few.
		bool Charge(Client c, bool coins, int price)
		{
			var a = c.Acc;
			if (price < 0) price = 0;
			if (coins ? a.Coins < price : a.Honors < price)
			{
				Say(c, coins ? "Not enough coins." : "Not enough honor points.");
				SendCredits(c);
				return false;
			}
			if (coins) a.Coins -= price; else a.Honors -= price;
			st.Dirty = true;
			return true;
		}

		void AddXp(Account a, int xp)
		{
			if (xp == 0) return;
			int before = data.Level(a.Xp);
			a.Xp = Math.Max(0, a.Xp + xp);
			int after = data.Level(a.Xp);
			if (after > before)
			{
				a.Coins += (after - before) * (int)data.Reward("coinsPerLevel");
				a.Honors += (after - before) * (int)data.Reward("honorsPerLevel");
				Push(a.Id, 20, new Writer().Byte(after));
			}
			var all = Stats(a, 255);
			all[11] = a.Xp;
			st.Dirty = true;
		}

		float[] Stats(Account a, int cls)
		{
			if (!a.Stats.TryGetValue(cls, out var v)) a.Stats[cls] = v = new float[26];
			return v;
		}

		// The month's statistics, begun anew in a new month.
		float[] MonthStats(Account a, int cls)
		{
			string month = DateTime.UtcNow.ToString("yyyy-MM");
			if (a.StatsMonth != month) { a.MonthStats.Clear(); a.StatsMonth = month; }
			if (!a.MonthStats.TryGetValue(cls, out var v)) a.MonthStats[cls] = v = new float[26];
			return v;
		}

		// The lifetime's and the month's statistics of a class, which a match adds to alike.
		float[][] Kept(Account a, int cls) { return new[] { Stats(a, cls), MonthStats(a, cls) }; }

		// ---------------------------------------------------------------- client commands
		void ClientCommand(Client c, int cmd, Reader r)
		{
			var a = c.Acc;
			switch (cmd)
			{
				case 0:
					if (Encoding.ASCII.GetString(r.Rest()) == "useExtendedFormat") c.Peer.ExtendedSend = true;
					break;
				case 1: Profile(c, r.I32()); break;
				case 3: NewSession(c, r); break;
				case 4:
				{
					var top = st.Db.Accounts.Where(x => !x.Guest).OrderByDescending(x => x.Xp).Take(50).ToList();
					var w = new Writer().Byte(top.Count);
					foreach (var x in top) w.I32(x.Id).Str(x.Name).I32(x.Xp);
					c.Peer.Send(6, w);
					break;
				}
				case 5: c.Peer.Send(5, new Writer()); break;
				case 6:
					if (r.Remaining == 2) QuickMatch(c, r.Byte() - 1, r.Byte());
					break;
				case 7:
				{
					int to = r.I32(); int type = r.Byte(); string text = Cut(r.Str(), 200);
					var t = st.ById(to);
					if (t == null || !srv.Clients.TryGetValue(to, out var tc)) { Say(c, (t == null ? "Player" : t.Name) + " is offline."); break; }
					if (!t.Muted.Contains(a.Id)) tc.Peer.Send(7, new Writer().Byte(type == 0 ? 2 : type).I32(a.Id).Str(a.Name).Str(text));
					break;
				}
				case 8:
				{
					var mails = st.Db.Mail.Where(m => m.To == a.Id).ToList();
					var w = new Writer().Byte(Math.Min(255, mails.Count));
					foreach (var m in mails.Take(255)) MailEntry(w, m);
					c.Peer.Send(8, w);
					break;
				}
				case 9:
				{
					int id = r.I32();   // read once: the lookup's predicate runs for each mail
					var m = st.Db.Mail.FirstOrDefault(x => x.Id == id && x.To == a.Id);
					if (m == null) break;
					m.Read = true; st.Dirty = true;
					c.Peer.Send(9, new Writer().I32(m.Id).Str(m.Text));
					break;
				}
				case 10:
				{
					int to = r.I32(); int type = r.Byte(); string text = Cut(r.Str(), 1500);
					if (a.Guest || st.ById(to) == null || text.Length == 0) { Say(c, "Mail could not be sent."); break; }
					Deliver(st.AddMail(to, a, 0, 0, text));
					break;
				}
				case 11: { int id = r.I32(); st.Db.Mail.RemoveAll(m => m.Id == id && m.To == a.Id); st.Dirty = true; break; }
				case 12:
				{
					int to = r.I32();
					var t = st.ById(to);
					if (a.Guest || t == null || to == a.Id || a.Friends.Contains(to) || a.Friends.Count >= 255) break;
					if (st.Db.Mail.Any(m => m.To == to && m.From == a.Id && m.Type == 1)) break;
					Deliver(st.AddMail(to, a, 1, 0, a.Name + " wants to be your friend."));
					break;
				}
				case 13: AcceptRequest(c, r.I32(), r.I32()); break;
				case 14:
				{
					int f = r.I32();
					var t = st.ById(f);
					a.Friends.Remove(f); t?.Friends.Remove(a.Id); st.Dirty = true;
					c.Peer.Send(15, new Writer().I32(f));
					Push(f, 15, new Writer().I32(a.Id));
					break;
				}
				case 15:
				{
					string text = Cut(r.Str(), 200); int n = r.I16();
					for (int i = 0; i < n; i++)
					{
						int to = r.I32();
						var t = st.ById(to);
						if (t != null && a.Friends.Contains(to) && !t.Muted.Contains(a.Id)) Push(to, 7, new Writer().Byte(1).I32(a.Id).Str(a.Name).Str(text));
					}
					break;
				}
				case 16: { int f = r.I32(); if (!a.Muted.Contains(f)) a.Muted.Add(f); st.Dirty = true; Push(f, 16, new Writer().I32(a.Id)); break; }
				case 17:
				{
					string q = r.Str().Trim();
					var found = st.Db.Accounts.Where(x => x.Id.ToString() == q || (q.Length > 0 && x.Name.Contains(q, StringComparison.OrdinalIgnoreCase))).Take(20).ToList();
					var w = new Writer().Byte(found.Count);
					foreach (var x in found) w.I32(x.Id).Str(x.Name);
					c.Peer.Send(17, w);
					break;
				}
				case 18:
				{
					if (r.Bool()) { c.ActiveAddr = r.Str(); c.ActivePort = r.I32(); c.ActiveSession = r.I32(); c.ActiveMap = r.Byte(); c.ActiveType = r.Byte(); }
					else c.ActiveAddr = "";
					foreach (var f in a.Friends) Push(f, 41, ActiveGame(c));
					break;
				}
				case 19: Gift(c, r.I32(), r.Byte(), r.I32()); break;
				case 20: AcceptGift(c, r.I32()); break;
				case 22:
				{
					int id = r.I16(), slot = r.I16();
					var o = a.Find(id);
					if (o == null || !data.Items.TryGetValue(id, out var d)) break;
					if (slot < 0) slot = GameData.I(d, "slot", -1);
					if (slot < 0 || slot >= a.Equipped.Length) break;
					for (int i = 0; i < a.Equipped.Length; i++) if (a.Equipped[i] == id) a.Equipped[i] = -1;
					a.Equipped[slot] = id; st.Dirty = true;
					c.Peer.Send(25, Equipped(a));
					break;
				}
				case 23:
				{
					int id = r.I16();
					for (int i = 0; i < a.Equipped.Length; i++) if (a.Equipped[i] == id) a.Equipped[i] = -1;
					st.Dirty = true;
					c.Peer.Send(25, Equipped(a));
					break;
				}
				case 24: Buy(c, r.I16(), r.Byte(), r.Bool(), r.I16(), r.Byte(), r.Byte()); break;
				case 27:
				{
					string name = r.Str().Trim(); bool coins = r.Bool();
					if (name.Length < 3 || name.Length > 20 || st.ByName(name) != null) { Say(c, "Name already exists."); break; }
					if (!Charge(c, coins, data.Price(coins ? "nameChangeCoins" : "nameChangeHonors"))) break;
					a.Name = name;
					c.Peer.Send(49, new Writer().Str(name));
					SendCredits(c);
					c.Peer.Send(65, Signed(a));
					break;
				}
				case 28: a.Region = r.Byte(); st.Dirty = true; break;
				case 29: c.Peer.Send(22, StoreBag(a, r.Byte())); break;
				case 32: BuyBundle(c, r.Str(), r.Byte(), r.Bool(), r.Byte()); break;
				case 33: Sell(c, r.I16(), r.I16()); break;
				case 34: c.Peer.Send(30, OwnedBag(a, r.Byte())); break;
				case 39: a.TrackingCode = Encoding.ASCII.GetString(r.Rest()); st.Dirty = true; break;
				case 40:
					a.LoadoutTeam = r.Byte(); a.Loadout = r.Byte() % a.Loadouts.Count; st.Dirty = true;
					c.Peer.Send(37, new Writer().Byte(a.LoadoutTeam).Byte(a.Loadout));
					c.Peer.Send(25, Equipped(a));
					break;
				case 42: CreateClan(c, r.Str().Trim(), r.Byte(), r.Bool()); break;
				case 43:
				{
					string q = r.Str().Trim();
					var found = st.Db.Clans.Where(x => q == "" || x.Name.Contains(q, StringComparison.OrdinalIgnoreCase)).Take(50).ToList();
					var w = new Writer().Byte(found.Count);
					foreach (var x in found) w.Str(x.Name).Byte(x.Faction);
					c.Peer.Send(40, w);
					break;
				}
				case 44: srv.Clan.RequestJoin(c, r.Str().Trim()); break;
				case 45: srv.Clan.Leave(a); break;
				case 46: srv.Clan.Donate(c, r.I32()); break;
				case 48: c.Peer.Send(3, SessionList()); break;
				case 49: Unlock(c, r.Byte(), r.Byte(), r.Bool()); break;
				case 50: Upgrade(c, r.I16(), r.Byte(), r.Bool()); break;
				case 52: a.CoinGift = r.I32(); st.Dirty = true; c.Peer.Send(52, new Writer()); break;
				case 60: a.Email = r.Str().Trim(); st.Dirty = true; c.Peer.Send(50, new Writer().Str(a.Email)); break;
				case 63:
				{
					int id = r.I16(); bool coins = r.Bool();
					foreach (var t in data.Arr("progression"))
					{
						int type = (int)t["type"];
						var items = t["items"].AsArray().Select(x => (int)x).ToList();
						if (type != 8 && items.Contains(id)) { Unlock(c, items.IndexOf(id), type, coins); break; }
					}
					break;
				}
				case 64:
				{
					string name = r.Str(); int cat = r.Byte();
					var pk = data.ItemList.FirstOrDefault(o => (string)o["objectName"] == name);
					var contents = pk?["contents"]?.AsArray().Select(x => (int)x).ToList() ?? new List<int>();
					var w = new Writer().Str(name).Byte(cat).I16(contents.Count);
					foreach (int id in contents) Record(w, id, 1, Honors(id)).Byte(0);
					c.Peer.Send(57, w);
					break;
				}
				case 65: OpenBox(c, r.I16(), r.I16()); break;
				case 67: c.Peer.Send(59, BoxContent(r.I16(), -1)); break;
				case 68:
				{
					string addr = r.Str(); int port = r.I32();
					if (a.Role == 0) break;
					foreach (var g in srv.GameServers.Where(g => g.Address == addr && g.Port == port)) Array.Clear(g.Sessions);
					st.Event("moderator " + a.Id + " closed " + addr + ":" + port);
					break;
				}
				case 69:
				{
					int id = r.I16(); bool on = r.Bool();
					var pa = Ach(a, id);
					if (pa == null) break;
					int max = int.Parse((string)data.Game["settings"]["maxActiveMissions"]);
					if (on && !pa.Active && a.Achievements.Count(x => x.Active) >= max) { Say(c, "Too many active missions."); on = false; }
					// A finished mission started again (repeat or retry) starts from nothing.
					if (on && !pa.Active && (pa.Failed || Rank(pa) >= data.Achievements[id]["ranks"].AsArray().Count)) { pa.Progress = new int[pa.Progress.Length]; pa.Achieved = 0; }
					if (on && !pa.Active) pa.Started = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					pa.Active = on; if (on) pa.Failed = false;
					st.Dirty = true;
					if (on) c.Peer.Send(68, AchRecord(new Writer().I16(id), pa));
					break;
				}
				case 70: a.PlayerProgress = Math.Max(a.PlayerProgress, r.I16()); st.Dirty = true; break;
				case 199: a.Flags.Add("antihack:" + Encoding.ASCII.GetString(r.Rest())); st.Dirty = true; break;
				case 252:
				case 253:
				{
					int target = r.I32(); int mode = cmd == 252 ? r.Byte() : 0;
					if (a.Role == 0 || !srv.Clients.TryGetValue(target, out var tc)) break;
					if (cmd == 252) { tc.Acc.Flags.Add("banned"); tc.Peer.Send(252, new Writer().Str("moderator").F64(Math.Max(1, mode) * 86400.0)); }
					else tc.Peer.Send(253, new Writer());
					st.Event("moderator " + a.Id + (cmd == 252 ? " banned " : " kicked ") + target);
					tc.Peer.Close();
					break;
				}
			}
		}

		static string Cut(string s, int n) { return s.Length > n ? s.Substring(0, n) : s; }

		static void MailEntry(Writer w, Mail m) { w.I32(m.Id).Bool(m.Read).I32(m.From).Str(m.FromName).Byte(m.Type).I32(m.Attachment); }

		internal void Deliver(Mail m)
		{
			if (!srv.Clients.TryGetValue(m.To, out var t)) return;
			var w = new Writer();
			MailEntry(w, m);
			t.Peer.Send(11, w);
			t.Peer.Send(10, new Writer().I16(st.Db.Mail.Count(x => x.To == m.To && !x.Read)));
		}

		Writer ActiveGame(Client c)
		{
			var w = new Writer().I32(c.Acc.Id).Str(c.ActiveAddr);
			if (c.ActiveAddr != "") w.I32(c.ActivePort).I16(c.ActiveSession).I16(c.ActiveType).I16(c.ActiveMap);
			return w;
		}

		void Profile(Client c, int userID)
		{
			var a = st.ById(userID);
			if (a == null) { Say(c, "Player not found."); return; }
			var w = new Writer().I32(a.Id).Byte(0).Str(a.Name);
			Stats(a, 255)[11] = a.Xp;
			// a new month starts from an empty group (with its all-classes block)
			MonthStats(a, 255);
			foreach (var group in new[] { a.Stats, a.MonthStats })
			{
				w.Byte(group.Count);
				foreach (var kv in group) { w.Byte(kv.Key).Byte(kv.Value.Length); foreach (var v in kv.Value) w.F32(v); }
			}
			srv.Clients.TryGetValue(a.Id, out var ac);
			bool active = ac != null && ac.ActiveAddr != "";
			w.Bool(active);
			if (active) w.Str(ac.ActiveAddr).I32(ac.ActivePort).I32(ac.ActiveSession).Byte(ac.ActiveMap).Byte(ac.ActiveType);
			var shown = a.Achievements.Where(pa => data.Achievements.TryGetValue(pa.Id, out var d) && GameData.B(d, "vip")).ToList();
			w.Byte(Math.Min(255, shown.Count)).I16(shown.Count);
			foreach (var pa in shown) AchRecord(w, pa);
			w.Str(LastSeen(a)).Str("");
			// The reader stores this byte as the viewer's staff role, so it is the viewer's.
			w.Byte(c.Acc.Role);
			if (c.Acc.Role > 0) w.Str(a.Flags.Contains("banned") ? "Banned" : a.Exiled ? "Exiled" : "");
			w.Str(a.Clan);
			c.Peer.Send(2, w);
		}

		string LastSeen(Account a)
		{
			if (srv.Clients.ContainsKey(a.Id)) return "0 minutes ago";
			if (!DateTime.TryParse(a.LastLogin, null, System.Globalization.DateTimeStyles.RoundtripKind, out var t)) return "Inactive";
			var d = DateTime.UtcNow - t.ToUniversalTime();
			if (d.TotalMinutes < 60) return (int)d.TotalMinutes + " minutes ago";
			if (d.TotalHours < 24) return (int)d.TotalHours + " hours ago";
			if (d.TotalDays < 30) return (int)d.TotalDays + " days ago";
			return (int)(d.TotalDays / 30) + " months ago";
		}

		void AcceptRequest(Client c, int mailID, int senderID)
		{
			var a = c.Acc;
			var m = st.Db.Mail.FirstOrDefault(x => x.Id == mailID && x.To == a.Id);
			if (m == null) return;
			st.Db.Mail.Remove(m); st.Dirty = true;
			var s = st.ById(m.From);
			if (s == null) return;
			if (m.Type == 1)
			{
				if (!a.Friends.Contains(s.Id)) a.Friends.Add(s.Id);
				if (!s.Friends.Contains(a.Id)) s.Friends.Add(a.Id);
				c.Peer.Send(12, new Writer().I32(s.Id).Str(s.Name).Bool(srv.Clients.ContainsKey(s.Id)).I32(s.Xp));
				Push(s.Id, 12, new Writer().I32(a.Id).Str(a.Name).Bool(true).I32(a.Xp));
			}
			else if (m.Type == 5) srv.Clan.AcceptInvite(c, m.Text);
		}

		void Gift(Client c, int to, int kind, int value)
		{
			var a = c.Acc;
			var t = st.ById(to);
			if (a.Guest || t == null || t.Id == a.Id) { Say(c, "The gift could not be sent."); return; }
			if (kind == 0)
			{
				if (value <= 0 || !Charge(c, true, value)) return;
				// The mail screen shows "<sender> sent you <text>!" and reads a coin amount as "N coins".
				Deliver(st.AddMail(to, a, 2, -value, value + " coins"));
			}
			else
			{
				if (!data.Items.TryGetValue(value, out var d)) return;
				if (!Charge(c, true, GameData.I(d, "coins"))) return;
				// A gift mail (type 2) carries an item id (>= 0) or a coin amount (< 0); its text is what was sent.
				Deliver(st.AddMail(to, a, 2, value, (string)d["title"]));
			}
			SendCredits(c);
		}

		void AcceptGift(Client c, int mailID)
		{
			var a = c.Acc;
			var m = st.Db.Mail.FirstOrDefault(x => x.Id == mailID && x.To == a.Id && (x.Type == 2 || x.Type == 3 || x.Type == 4));
			if (m == null) return;
			st.Db.Mail.Remove(m); st.Dirty = true;
			if (m.Attachment < 0) { a.Coins += -m.Attachment; SendCredits(c); }
			else if (data.Items.ContainsKey(m.Attachment))
			{
				Grant(a, m.Attachment, 1, -1);
				c.Peer.Send(64, new Writer().I16(1).I32(m.Attachment));
				RefreshItem(c, m.Attachment);
			}
		}

		void Buy(Client c, int id, int method, bool coins, int qty, int promo, int slot)
		{
			var a = c.Acc;
			if (!data.Items.TryGetValue(id, out var d)) { Say(c, "Unknown item."); return; }
			bool consumable = GameData.B(d, "consumable");
			if (qty < 1 || !consumable) qty = 1;
			if (method != 0 && (!GameData.B(d, "rentable") || consumable)) method = 0;
			var own = a.Find(id);
			if (own != null && !consumable && own.Expires < 0) { Say(c, "You already own this item."); return; }
			double cp = GameData.I(d, "coins"), hp = GameData.I(d, "honors");
			if (coins ? !GameData.B(d, "buyWithCoins") || cp <= 0 : !GameData.B(d, "buyWithHonors") || hp <= 0) { Say(c, "This item is not for sale."); return; }
			long days = method == 1 ? 1 : method == 2 ? 7 : method == 3 ? 30 : 0;
			if (method == 1) { cp /= 10; hp /= 30; if (data.Reward("freeRentals") > 0) cp = hp = 0; }
			else if (method == 2) { cp /= 5; hp = hp * 7 * 0.75 / 30; }
			else if (method == 3) { cp /= 2; hp *= 0.5; }
			var pr = promo == 255 ? null : Promo(promo);
			if (pr != null && (int)pr["item"] == id) { cp *= 1 - (double)pr["discount"]; hp *= 1 - (double)pr["discount"]; }
			int price = (int)Math.Round((coins ? cp : hp) * qty);
			if (!Charge(c, coins, price)) return;
			Grant(a, id, consumable ? qty : 1, days == 0 ? -1 : DateTimeOffset.UtcNow.ToUnixTimeSeconds() + days * 86400);
			st.Event("buy user=" + a.Id + " item=" + id + " method=" + method + " price=" + price + (coins ? " coins" : " honors"));
			SendCredits(c);
			c.Peer.Send(64, new Writer().I16(1).I32(id));
			RefreshItem(c, id);
			if (slot != 255 && slot < a.Equipped.Length) { a.Equipped[slot] = id; c.Peer.Send(25, Equipped(a)); }
		}

		void BuyBundle(Client c, string name, int cat, bool coins, int promo)
		{
			var a = c.Acc;
			var d = data.ItemList.FirstOrDefault(o => (string)o["objectName"] == name && o["contents"] != null);
			if (d == null) { Say(c, "Unknown package."); return; }
			double price = coins ? GameData.I(d, "coins") : GameData.I(d, "honors");
			if (price <= 0) { Say(c, "This package is not for sale."); return; }
			var pr = promo == 255 ? null : Promo(promo);
			if (pr != null && (int)pr["item"] == (int)d["id"]) price *= 1 - (double)pr["discount"];
			var contents = d["contents"].AsArray().Select(x => (int)x).ToList();
			if (contents.All(i => a.Find(i) != null && a.Find(i).Expires < 0)) { Say(c, "You already own everything in this package."); return; }
			if (!Charge(c, coins, (int)Math.Round(price))) return;
			foreach (int i in contents) Grant(a, i, 1, -1);
			SendCredits(c);
			var w = new Writer().I16(contents.Count);
			foreach (int i in contents) w.I32(i);
			c.Peer.Send(64, w);
			foreach (int i in contents) RefreshItem(c, i);
		}

		void Sell(Client c, int id, int qty)
		{
			var a = c.Acc;
			var o = a.Find(id);
			if (o == null || !data.Items.TryGetValue(id, out var d) || !GameData.B(d, "sellable")) { Say(c, "This item cannot be sold."); return; }
			bool consumable = GameData.B(d, "consumable");
			qty = consumable ? Math.Clamp(qty, 1, o.Count) : 1;
			int each = Math.Max(1, (int)(GameData.I(d, "honors") * data.Reward("honorSellRatio")));
			a.Honors += each * qty;
			if (consumable && o.Count > qty) o.Count -= qty;
			else RemoveItem(a, o);
			st.Dirty = true;
			SendCredits(c);
			RefreshItem(c, id);
			c.Peer.Send(25, Equipped(a));
		}

		void Upgrade(Client c, int id, int steps, bool coins)
		{
			var a = c.Acc;
			var o = a.Find(id);
			if (o == null) { Say(c, "You do not own this item."); return; }
			if (o.Level >= data.Price("maxUpgradeLevel")) { Say(c, "This item is at its highest level."); return; }
			// One step's price, as the game's upgrade window shows it.
			int price = (int)data.Reward(coins ? "upgradeWeaponCoins" : "upgradeWeaponHonors");
			if (!Charge(c, coins, price)) return;
			o.Level++;
			SendCredits(c);
			RefreshItem(c, id);
			c.Peer.Send(25, Equipped(a));
		}

		void Unlock(Client c, int index, int type, bool coins)
		{
			var a = c.Acc;
			var table = data.Arr("progression").FirstOrDefault(t => (int)t["type"] == type);
			a.Progression.TryGetValue(type, out int cur);
			if (table == null || index != cur || index >= table["items"].AsArray().Count) { Say(c, "This cannot be unlocked yet."); return; }
			int level = type == 8 ? GameData.I(data.Arr("arenas")[index], "level") : UnlockLevel(table, index);
			if (PlayerLevel(a) < level) { Say(c, "Reach level " + level + " to unlock this."); return; }
			string k = type == 8 ? "unlockArena" : "unlockWeapon";
			if (!Charge(c, coins, (int)data.Reward(k + (coins ? "Coins" : "Honors")))) return;
			a.Progression[type] = cur + 1;
			st.Dirty = true;
			SendCredits(c);
			c.Peer.Send(43, Progress(a));
		}

		// The level an unlock table's entry opens at (the table's "levels", else 1).
		static int UnlockLevel(JsonNode table, int index)
		{
			var levels = table["levels"]?.AsArray();
			return levels != null && index < levels.Count ? (int)levels[index] : 1;
		}

		// The player's level as the game counts it: 1 below the second xp threshold.
		int PlayerLevel(Account a) { return data.Level(a.Xp) + 1; }

		// Consecutive days with a daily reward, counting today's.
		static int Streak(Account a) { return a.LastDaily == DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd") ? a.LoginStreak + 1 : 1; }

		JsonNode Box(int id) { return data.Boxes.TryGetValue(id, out var b) ? b : null; }

		Writer BoxContent(int id, int logins)
		{
			var box = Box(id);
			var w = new Writer().I32(id);
			if (logins >= 0) w.Byte(Math.Min(255, logins));
			var cont = box == null ? new List<JsonNode>() : box["contents"].AsArray().ToList();
			var items = cont.Where(x => (int)x["type"] == 0 && data.Items.ContainsKey((int)x["id"])).ToList();
			w.I16(items.Count);
			foreach (var x in items) Record(w, (int)x["id"], (int)x["quantity"], Honors((int)x["id"])).F32(-1).Byte(0).Str("");
			foreach (int t in new[] { 2, 3, 4 })
			{
				var l = cont.Where(x => (int)x["type"] == t).ToList();
				w.I16(l.Count);
				foreach (var x in l) w.I32((int)x["quantity"]);
			}
			return w;
		}

		void OpenBox(Client c, int id, int count)
		{
			var a = c.Acc;
			var box = Box(id);
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			bool daily = id == data.Int("dailyBox") && a.LastDaily != today;
			var own = a.Find(id);
			if (box == null || (!daily && (own == null || own.Count < Math.Max(1, count)))) { Say(c, "You have no such box."); return; }
			if (daily) { count = 1; a.LoginStreak = Streak(a); a.LastDaily = today; }
			else { count = Math.Max(1, count); own.Count -= count; if (own.Count <= 0) RemoveItem(a, own); }
			int coins = 0, honors = 0, xp = 0;
			var won = new List<KeyValuePair<int, int>>();   // item id, quantity won
			var cont = box["contents"].AsArray().ToList();
			double total = cont.Sum(x => (double)x["chance"]);
			for (int n = 0; n < count * Math.Max(1, GameData.I(box, "rolls", 1)); n++)
			{
				double roll = st.Rng.NextDouble() * total;
				var pick = cont.Last();
				foreach (var x in cont) { roll -= (double)x["chance"]; if (roll < 0) { pick = x; break; } }
				int q = (int)pick["quantity"];
				switch ((int)pick["type"])
				{
					case 0: if (data.Items.ContainsKey((int)pick["id"])) { Grant(a, (int)pick["id"], q, -1); won.Add(new KeyValuePair<int, int>((int)pick["id"], q)); } break;
					case 2: coins += q; break;
					case 3: honors += q; break;
					case 4: xp += q; break;
				}
			}
			a.Coins += coins; a.Honors += honors; AddXp(a, xp);
			st.Dirty = true;
			var w = new Writer().I32(id).I32(coins).I32(honors).I32(xp).I16(won.Count);
			// Each record counts what was won (as the box's contents count it), not what is owned now.
			foreach (var x in won) { var o = a.Find(x.Key); Record(w, x.Key, x.Value, Honors(x.Key)).F32(SecondsLeft(o)).Byte(o.Level).Str(o.Variation); }
			c.Peer.Send(daily ? 61 : 58, w);
			SendCredits(c);
			c.Peer.Send(24, new Writer().I32(a.Xp));
			if (won.Count > 0) { var nw = new Writer().I16(won.Count); foreach (var x in won) nw.I32(x.Key); c.Peer.Send(64, nw); }
			RefreshItem(c, id);
		}

		void CreateClan(Client c, string name, int faction, bool coins)
		{
			var a = c.Acc;
			if (a.Guest || name.Length < 3 || name.Length > 30 || st.ClanByName(name) != null || st.ClanByName(a.Clan) != null)
			{
				c.Peer.Send(38, new Writer().Bool(false));
				return;
			}
			if (!Charge(c, coins, data.Price(coins ? "clanCoins" : "clanHonors"))) return;
			var clan = new Clan { Name = name, Faction = faction, Slots = data.Price("clanSlots") };
			clan.Members[a.Id] = 1;
			st.Db.Clans.Add(clan);
			a.Clan = name;
			st.Dirty = true;
			c.Peer.Send(38, new Writer().Bool(true));
			SendCredits(c);
			SendClanAssignment(c, clan);
			c.Peer.Send(65, Signed(a));
		}

		// ---------------------------------------------------------------- matches
		Writer SessionList()
		{
			var all = srv.GameServers.Where(g => g.Running).SelectMany(g => g.Sessions.Where(s => s != null)).ToList();
			var w = new Writer().I16(all.Count);
			foreach (var s in all)
				w.I16(s.Id).Str(s.Server.Address).I32(s.Server.Port).Str(s.Name).Byte(s.Map).Byte(s.Type).Byte(s.Teams)
					.I16(s.PlayerLimit).I16(s.Respawn).I32(s.SecondsLeft).I16(s.Score).Bool(s.Radar).I16(s.Players).Str(s.Opp1).Str(s.Opp2);
			return w;
		}

		JsonNode Mode(int id) { return data.Arr("modes").FirstOrDefault(m => (int)m["id"] == id); }

		// Arenas the player may use: an arena's index in the list must be below the arena progress.
		List<JsonNode> OpenArenas(Account a)
		{
			a.Progression.TryGetValue(8, out int n);
			return data.Arr("arenas").Where((x, i) => a.Role > 0 || i < n).ToList();
		}

		void JoinReply(Client c, Session s)
		{
			c.Peer.Send(4, new Writer().I16(s.Id).Str(s.Server.Address).I32(s.Server.Port).Byte(s.Map).Byte(s.Type));
			// The client reports no game it was sent to (an auto-join): its friends hear of it from here.
			c.ActiveAddr = s.Server.Address; c.ActivePort = s.Server.Port; c.ActiveSession = s.Id; c.ActiveMap = s.Map; c.ActiveType = s.Type;
			foreach (var f in c.Acc.Friends) Push(f, 41, ActiveGame(c));
		}

		Session Open(Client c, string name, int map, int type, int teams, int limit, int respawn, int time, int score, bool radar, bool infantry, string opp1, string opp2)
		{
			var g = srv.GameServers.Where(x => x.Running && x.Sessions.Any(s => s == null)).OrderBy(x => x.Sessions.Count(s => s != null)).FirstOrDefault();
			if (g == null) { Say(c, "No game server is available."); return null; }
			int slot = Array.IndexOf(g.Sessions, null);
			var se = new Session { Server = g, Id = slot, Name = name, Map = map, Type = type, Teams = teams, PlayerLimit = limit, Respawn = respawn, Time = time, SecondsLeft = time * 60, Score = score, Radar = radar, InfantryOnly = infantry, RankPool = data.Level(c.Acc.Xp) / 5, Opp1 = opp1, Opp2 = opp2 };
			g.Sessions[slot] = se;
			g.Peer.Send(0, new Writer().I16(se.Id).Str(se.Name).Byte(se.Map).Byte(se.Type).Byte(se.Teams).I16(se.PlayerLimit).I16(se.Respawn)
				.I32(se.Time).I16(se.Score).Bool(se.Radar).Bool(se.InfantryOnly).Byte(se.RankPool).Str(se.Opp1).Str(se.Opp2));
			Log.Line("session " + slot + " on " + g.Address + ":" + g.Port + ": " + name);
			return se;
		}

		void NewSession(Client c, Reader r)
		{
			string name = r.Str(); int map = r.Byte(), type = r.Byte(), teams = r.Byte(), limit = r.I16(), respawn = r.I16(), time = r.I32(), score = r.I16();
			bool radar = r.Bool(), infantry = r.Bool(); int pool = r.Byte(); string clan = r.Str();
			var arena = OpenArenas(c.Acc).FirstOrDefault(x => (int)x["id"] == map);
			var mode = Mode(type);
			if (arena == null || mode == null || !arena["modes"].AsArray().Any(m => (int)m == type)) { Say(c, "This arena or mode is not available."); return; }
			limit = Math.Clamp(limit, (int)mode["minPlayers"], (int)mode["maxPlayers"]);
			time = (int)Math.Clamp(time, (float)mode["minTime"], (float)mode["maxTime"]);
			if (string.IsNullOrWhiteSpace(name)) name = c.Acc.Name + "'s match";
			// The pool type: 1 private (both opponents "_P"), 2 the player's clan against all, 3 against the clan named.
			bool clanMatch = pool >= 2 && c.Acc.Clan != "";
			string opp1 = pool == 1 ? "_P" : clanMatch ? c.Acc.Clan : "", opp2 = pool == 1 ? "_P" : clanMatch && pool == 3 ? clan : "";
			var s = Open(c, Cut(name, 40), map, type, teams, limit, respawn, time, score, radar, infantry, opp1, opp2);
			if (s != null) JoinReply(c, s);
		}

		void QuickMatch(Client c, int type, int map)
		{
			var open = OpenArenas(c.Acc).Where(x => (int)x["level"] != 255).ToList();
			var best = srv.GameServers.Where(g => g.Running).SelectMany(g => g.Sessions.Where(s => s != null))
				.Where(s => (type < 0 || s.Type == type) && (map == 255 || s.Map == map) && s.Players < s.PlayerLimit && s.Opp1 == "" && open.Any(x => (int)x["id"] == s.Map))
				.OrderByDescending(s => s.Players).FirstOrDefault();
			if (best == null)
			{
				var arena = open.FirstOrDefault(x => (map == 255 || (int)x["id"] == map) && (type < 0 || x["modes"].AsArray().Any(m => (int)m == type)));
				if (arena == null) { Say(c, "No match is available for this arena and mode."); return; }
				var mode = Mode(type < 0 ? (int)arena["modes"][0] : type);
				best = Open(c, (string)arena["name"] + " " + (string)mode["name"], (int)arena["id"], (int)mode["id"], (int)mode["teams"], (int)mode["defaultPlayers"],
					(int)mode["respawns"], (int)(float)mode["defaultTime"], (int)mode["defaultScore"], (bool)mode["radar"], (bool)mode["infantryOnly"], "", "");
			}
			if (best != null) JoinReply(c, best);
		}

		// ---------------------------------------------------------------- game-server commands
		void ServerCommand(GameServer g, int cmd, Reader r)
		{
			switch (cmd)
			{
				case 1:
				{
					int result = r.Byte(), userID = r.I32(), xp = r.I16(), honors = r.I16(); r.I16(); r.I16();
					var a = st.ById(userID);
					if (a == null) break;
					int n = r.Byte();
					for (int i = 0; i < n; i++)
					{
						int cls = r.Byte(), m = r.Byte();
						// The block's class (255, all classes, comes as its own block).
						var kept = Kept(a, cls);
						for (int j = 0; j < m; j++)
						{
							float f = r.F32();
							foreach (var v in kept) if (j < v.Length) v[j] = j >= 22 && j < 25 ? Math.Max(v[j], f) : v[j] + f;
						}
					}
					foreach (var all in Kept(a, 255)) all[1] += 1;
					a.Honors += Math.Max(0, honors);
					AddXp(a, Math.Max(0, xp));
					if (srv.Clients.TryGetValue(userID, out var c)) { SendCredits(c); c.Peer.Send(24, new Writer().I32(a.Xp)); c.Peer.Send(65, Signed(a)); }
					break;
				}
				case 2:
				{
					var s = Sess(g, r.I16());
					int left = r.I32(), players = r.I16(), max = r.I16();
					if (s != null) { s.SecondsLeft = left; s.Players = players; s.PlayerLimit = max; }
					break;
				}
				case 3: { int id = r.I16(); if (id >= 0 && id < g.Sessions.Length) g.Sessions[id] = null; break; }
				case 4:
				{
					int userID = r.I32(), kills = r.Byte(); r.Byte(); r.Byte(); r.Byte(); int head = r.Byte(), knife = r.Byte();
					var a = st.ById(userID);
					if (a == null) break;
					foreach (var all in Kept(a, 255))
					{ all[22] = Math.Max(all[22], kills); all[23] = Math.Max(all[23], head); all[24] = Math.Max(all[24], knife); }
					st.Dirty = true;
					if (kills >= 3) Push(userID, 19, new Writer().Byte(kills));
					break;
				}
				case 5: g.Peer.Send(5, new Writer()); break;
				case 6:
				{
					int userID = r.I32(), id = r.I16(), qty = r.I16();
					var a = st.ById(userID);
					if (a == null || !data.Items.ContainsKey(id)) break;
					Grant(a, id, Math.Max(1, qty), -1);
					Push(userID, 21, new Writer().Byte(id));
					Push(userID, 64, new Writer().I16(1).I32(id));
					break;
				}
				case 7:
				{
					int port = r.I32(); g.Port = port; g.Running = g.Launched = true;
					int slot = Array.IndexOf(g.Sessions, null);
					if (slot < 0) break;
					g.Sessions[slot] = new Session { Server = g, Id = slot, Name = r.Str(), Map = r.Byte(), Type = r.Byte(), Teams = r.Byte(), PlayerLimit = r.I16(), Respawn = r.I16(), Time = r.I32(), Score = r.I16(), Radar = r.Bool(), InfantryOnly = r.Bool(), RankPool = r.Byte() };
					g.Sessions[slot].SecondsLeft = g.Sessions[slot].Time * 60;
					break;
				}
				case 8:
				{
					int serverID = r.I32(), userID = r.I32();
					var a = st.ById(userID);
					if (a != null) g.Peer.Send(6, EquipmentBlob(new Writer().I32(serverID), a));
					break;
				}
				case 9:
				{
					int serverID = r.I32(), userID = r.I32(), id = r.I16(), slot = r.Byte();
					var a = st.ById(userID);
					var o = a?.Find(id);
					if (o == null) break;
					if (o.Count > 0 && data.Items.TryGetValue(id, out var d) && GameData.B(d, "consumable")) o.Count--;
					st.Dirty = true;
					g.Peer.Send(7, new Writer().I32(serverID).I16(id).Byte(slot).I16(o.Count));
					Push(userID, 54, new Writer().I16(slot).I16(o.Count));
					break;
				}
				case 12:
					if (!g.Launched)
					{
						g.Launched = true;
						g.Port = srv.NextGamePort();
						g.Peer.Send(13, new Writer().I32(g.Port).Byte(data.Int("gameServerUpdateRate")));
						Log.Line("game server told to listen on " + g.Port);
					}
					break;
				case 13:
				{
					var a = st.ById(r.I32());
					int xp = r.I16(), honors = r.I16();
					if (a == null) break;
					a.Honors += Math.Max(0, honors); AddXp(a, Math.Max(0, xp));
					if (srv.Clients.TryGetValue(a.Id, out var c)) { SendCredits(c); c.Peer.Send(24, new Writer().I32(a.Xp)); }
					break;
				}
				case 14: { var a = st.ById(r.I32()); int p = r.I16(); if (a != null) { a.PlayerProgress = Math.Max(a.PlayerProgress, p); st.Dirty = true; } break; }
				// Time played: the battle time is already in the results' stats (slot 0), so it is not added again.
				case 15: r.I32(); r.F32(); break;
				case 16: g.Running = true; Log.Line("game server running on " + g.Address + ":" + g.Port); break;
				case 18: st.Event("game server " + g.Port + " closed a session for " + r.I32()); break;
				case 20:
				{
					int userID = r.I32(), serverID = r.I32(), itemID = r.I32(); string script = r.Str(); var pos = r.Vec3(); var rot = r.Vec3();
					var a = st.ById(userID);
					if (a?.Find(itemID) == null) break;
					g.Peer.Send(20, new Writer().I32(serverID).I32(itemID).Byte(a.LoadoutTeam).Str(script).Vec3(pos).Vec3(rot));
					break;
				}
				case 22:
				{
					int initiator = r.I32(), target = r.I32(), serverID = r.I32();
					var a = st.ById(initiator);
					if (a == null || VotesLeft(a) <= 0) break;
					// The client counts its own vote down when the vote begins (ClientScript.beginVoteKick).
					a.Votes--; st.Dirty = true;
					g.Peer.Send(22, new Writer().I32(serverID).I32(target));
					break;
				}
				case 23: { int target = r.I32(), by = r.I32(); string reason = r.Str(); st.Event("vote kick of " + target + " by " + by + ": " + reason); break; }
				case 24:
				{
					int userID = r.I32(), ach = r.I16(), obj = r.Byte(), progress = r.I32(); r.Byte();
					var a = st.ById(userID);
					if (a != null) SetAchievementProgress(a, ach, obj, progress);
					break;
				}
				case 252: { var a = st.ById(r.I32()); if (a != null) { a.Flags.Add("banned"); st.Dirty = true; } break; }
			}
		}

		static Session Sess(GameServer g, int id) { return id >= 0 && id < g.Sessions.Length ? g.Sessions[id] : null; }
	}
}
