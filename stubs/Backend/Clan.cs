// Stand-in for the clan server: membership, roles, board, treasury and clan chat.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Backend
{
	internal sealed class ClanServer
	{
		sealed class Link { public Account Acc; public Clan Clan; }

		readonly Server srv;
		State st { get { return srv.State; } }

		public ClanServer(Server s) { srv = s; }

		static string Now() { return DateTime.UtcNow.ToString("s"); }

		public void OnClosed(Peer p)
		{
			lock (srv.Sync)
			{
				if (p.Tag is Link l && srv.ClanLinks.TryGetValue(l.Acc.Id, out var cur) && cur == p)
				{
					srv.ClanLinks.Remove(l.Acc.Id);
					Broadcast(l.Clan, 2, new Writer().I32(l.Acc.Id).Bool(false));
				}
			}
		}

		public void OnCommand(Peer p, int cmd, byte[] payload)
		{
			lock (srv.Sync)
			{
				var r = new Reader(payload);
				if (p.Tag is Link l) Command(p, l, cmd, r);
				else if (cmd == 0) Join(p, payload, r);
			}
		}

		void Join(Peer p, byte[] payload, Reader r)
		{
			if (Encoding.ASCII.GetString(payload) == "port") { p.Send(255, new Writer().I32(srv.Ports.ClanLogin)); return; }
			string name = r.Str(); int userID = r.I32();
			var a = st.ById(userID);
			var clan = st.ClanByName(name);
			if (a == null || clan == null || !clan.Members.TryGetValue(userID, out int role) || role == Clan.Pending) { p.Send(254, new Writer()); p.Close(); return; }
			if (srv.ClanLinks.TryGetValue(userID, out var old)) { old.Tag = null; old.Close(); }
			p.Tag = new Link { Acc = a, Clan = clan };
			srv.ClanLinks[userID] = p;
			var w = new Writer().I16(clan.Members.Count);
			foreach (var m in clan.Members) Member(w, m.Key, m.Value);
			p.Send(0, w);
			p.Send(8, new Writer().Byte(clan.Faction));
			p.Send(9, new Writer().I32(clan.Coins));
			w = new Writer().I16(clan.Notices.Count);
			foreach (var n in clan.Notices) Notice(w, n);
			p.Send(11, w);
			w = new Writer().I16(clan.Posts.Count);
			foreach (var post in clan.Posts) Post(w, post, true);
			p.Send(12, w);
			Broadcast(clan, 2, new Writer().I32(userID).Bool(true), userID);
		}

		Writer Member(Writer w, int id, int role)
		{
			var a = st.ById(id);
			return w.I32(id).Str(a?.Name ?? "").Bool(srv.ClanLinks.ContainsKey(id)).I32(a?.Xp ?? 0).Byte(role);
		}

		static Writer Notice(Writer w, ClanNotice n) { return w.Str(n.Time).Str(n.FromClan).I32(n.From).Str(n.Subject).Str(n.Body); }

		// Command 12 lists each post with its comments; command 14 carries one new post without them.
		static Writer Post(Writer w, ClanPost p, bool comments)
		{
			w.I32(p.Creator).Str(p.Subject).Str(p.Body).Str(p.Time).I16(p.Likes.Count);
			if (!comments) return w;
			w.I16(p.Comments.Count);
			foreach (var c in p.Comments) w.I32(c.Key).Str(c.Value);
			return w;
		}

		void Broadcast(Clan clan, int cmd, Writer w, int except = -1)
		{
			byte[] payload = w.ToArray();
			foreach (var id in clan.Members.Keys.ToList())
				if (id != except && srv.ClanLinks.TryGetValue(id, out var p)) p.Send(cmd, payload);
		}

		void AddNotice(Clan clan, Account from, string subject, string body)
		{
			var n = new ClanNotice { Time = Now(), FromClan = clan.Name, From = from?.Id ?? -1, Subject = subject, Body = body };
			clan.Notices.Add(n);
			st.Dirty = true;
			Broadcast(clan, 13, Notice(new Writer(), n));
		}

		static bool Officer(Clan c, int id) { return c.Members.TryGetValue(id, out int r) && (r == 1 || r == 2); }

		int Active(Clan c) { return c.Members.Count(m => m.Value != Clan.Pending); }

		void Say(Peer p, string text) { p.Send(6, new Writer().Byte(0).Str(text)); }

		void Command(Peer p, Link l, int cmd, Reader r)
		{
			var clan = l.Clan;
			var a = l.Acc;
			if (!clan.Members.ContainsKey(a.Id) || !st.Db.Clans.Contains(clan)) { p.Send(254, new Writer()); return; }
			switch (cmd)
			{
				case 2:
				case 14:
				{
					string text = r.Str(); if (text.Length > 200) text = text.Substring(0, 200);
					int n = r.I16();
					var to = new List<int>();
					for (int i = 0; i < n && r.Remaining >= 4; i++) to.Add(r.I32());
					var w = new Writer().Byte(1).I32(cmd == 14 ? -2 : a.Id).Str(text);
					byte[] payload = w.ToArray();
					foreach (var id in clan.Members.Keys.Where(id => id != a.Id && (to.Count == 0 || to.Contains(id))))
						if (srv.ClanLinks.TryGetValue(id, out var tp)) tp.Send(6, payload);
					break;
				}
				case 3:
				{
					int id = r.I32(); bool ok = r.Bool();
					if (!Officer(clan, a.Id) || !clan.Members.TryGetValue(id, out int role) || role != Clan.Pending) break;
					var t = st.ById(id);
					if (ok && Active(clan) >= clan.Slots) { p.Send(7, new Writer().I32(clan.Slots)); break; }
					if (ok && t != null && st.ClanByName(t.Clan) == null)
					{
						clan.Members[id] = 3; t.Clan = clan.Name;
						Broadcast(clan, 1, Member(new Writer(), id, 3));
						if (srv.Clients.TryGetValue(id, out var tc)) { srv.Master.SendClanAssignment(tc, clan); tc.Peer.Send(65, srv.Master.Signed(t)); }
					}
					else { clan.Members.Remove(id); Broadcast(clan, 3, new Writer().I32(id)); }
					st.Dirty = true;
					break;
				}
				case 4:
				{
					int k = r.Byte();
					var costs = st.Data.Game["prices"]["slotPackCoins"].AsArray(); var sizes = st.Data.Game["prices"]["slotPackSize"].AsArray();
					if (!Officer(clan, a.Id) || k >= costs.Count) break;
					int cost = (int)costs[k];
					if (clan.Coins < cost) { Say(p, "Not enough coins in the clan treasury."); break; }
					clan.Coins -= cost; clan.Slots += (int)sizes[k]; st.Dirty = true;
					Broadcast(clan, 9, new Writer().I32(clan.Coins));
					AddNotice(clan, a, "Slots", a.Name + " bought " + (int)sizes[k] + " member slots.");
					break;
				}
				case 5: p.Send(5, new Writer()); break;
				case 6:
				{
					var post = new ClanPost { Creator = a.Id, Subject = r.Str(), Body = r.Str(), Time = Now() };
					clan.Posts.Add(post); st.Dirty = true;
					Broadcast(clan, 14, Post(new Writer(), post, false));
					break;
				}
				case 7:
				{
					int i = r.I16(); string text = r.Str();
					if (i < 0 || i >= clan.Posts.Count || text.Length == 0) break;
					clan.Posts[i].Comments.Add(new KeyValuePair<int, string>(a.Id, text)); st.Dirty = true;
					Broadcast(clan, 16, new Writer().I16(i).I32(a.Id).Str(text));
					break;
				}
				case 8:
				{
					int i = r.I16();
					if (i < 0 || i >= clan.Posts.Count || clan.Posts[i].Likes.Contains(a.Id)) break;
					clan.Posts[i].Likes.Add(a.Id); st.Dirty = true;
					Broadcast(clan, 18, new Writer().I16(i));
					break;
				}
				case 9:
				{
					int i = r.I16();
					if (i < 0 || i >= clan.Posts.Count || (clan.Posts[i].Creator != a.Id && !Officer(clan, a.Id))) break;
					clan.Posts.RemoveAt(i); st.Dirty = true;
					Broadcast(clan, 15, new Writer().I16(i));
					break;
				}
				case 10:
				{
					int i = r.I16(), j = r.I16();
					if (i < 0 || i >= clan.Posts.Count || j < 0 || j >= clan.Posts[i].Comments.Count) break;
					if (clan.Posts[i].Comments[j].Key != a.Id && !Officer(clan, a.Id)) break;
					clan.Posts[i].Comments.RemoveAt(j); st.Dirty = true;
					Broadcast(clan, 17, new Writer().I16(i).I16(j));
					break;
				}
				case 11:
				{
					int id = r.I32(); bool admin = r.Bool();
					if (clan.Members.GetValueOrDefault(a.Id) != 1 || !clan.Members.TryGetValue(id, out int role) || role == Clan.Pending || role == 1) break;
					clan.Members[id] = admin ? 2 : 3; st.Dirty = true;
					Broadcast(clan, 1, Member(new Writer(), id, clan.Members[id]));
					break;
				}
				case 12:
				{
					int id = r.I32();
					if (!Officer(clan, a.Id) || !clan.Members.TryGetValue(id, out int role) || role == 1 || id == a.Id) break;
					Remove(clan, id);
					break;
				}
				case 13:
				{
					int id = r.I32();
					var t = st.ById(id);
					if (t == null || a.Guest || clan.Members.ContainsKey(id)) break;
					srv.Master.Deliver(st.AddMail(id, a, 5, 0, clan.Name));
					Say(p, "Invitation sent to " + t.Name + ".");
					break;
				}
			}
		}

		void Remove(Clan clan, int id)
		{
			clan.Members.Remove(id);
			var t = st.ById(id);
			if (t != null && string.Equals(t.Clan, clan.Name, StringComparison.OrdinalIgnoreCase)) t.Clan = "";
			if (srv.ClanLinks.TryGetValue(id, out var tp)) { tp.Send(254, new Writer()); tp.Tag = null; srv.ClanLinks.Remove(id); }
			Broadcast(clan, 3, new Writer().I32(id));
			if (!clan.Members.ContainsValue(1))
			{
				var next = clan.Members.Where(m => m.Value != Clan.Pending).OrderBy(m => m.Value).Select(m => m.Key).FirstOrDefault(-1);
				if (next < 0) st.Db.Clans.Remove(clan);
				else { clan.Members[next] = 1; Broadcast(clan, 1, Member(new Writer(), next, 1)); }
			}
			if (t != null && srv.Clients.TryGetValue(id, out var c)) c.Peer.Send(65, srv.Master.Signed(t));
			st.Dirty = true;
		}

		// Master command 44: a join request waits for an officer's approval (clan command 3).
		public void RequestJoin(Client c, string name)
		{
			var clan = st.ClanByName(name);
			var a = c.Acc;
			if (clan == null || a.Guest || st.ClanByName(a.Clan) != null || clan.Members.ContainsKey(a.Id)) { c.Peer.Send(7, new Writer().Byte(0).Str("You cannot join this clan.")); return; }
			clan.Members[a.Id] = Clan.Pending; st.Dirty = true;
			Broadcast(clan, 1, Member(new Writer(), a.Id, Clan.Pending));
			c.Peer.Send(7, new Writer().Byte(0).Str("Your request to join " + clan.Name + " was sent."));
		}

		// Master command 13 on a clan invitation mail.
		public void AcceptInvite(Client c, string name)
		{
			var clan = st.ClanByName(name);
			var a = c.Acc;
			if (clan == null || st.ClanByName(a.Clan) != null) return;
			if (Active(clan) >= clan.Slots) { c.Peer.Send(7, new Writer().Byte(0).Str("The clan is full.")); return; }
			clan.Members[a.Id] = 3; a.Clan = clan.Name; st.Dirty = true;
			Broadcast(clan, 1, Member(new Writer(), a.Id, 3));
			srv.Master.SendClanAssignment(c, clan);
			c.Peer.Send(65, srv.Master.Signed(a));
		}

		public void Leave(Account a)
		{
			var clan = st.ClanByName(a.Clan) ?? st.Db.Clans.FirstOrDefault(x => x.Members.ContainsKey(a.Id));
			if (clan != null) Remove(clan, a.Id);
		}

		public void Donate(Client c, int coins)
		{
			var a = c.Acc;
			var clan = st.ClanByName(a.Clan);
			if (clan == null || coins <= 0) return;
			if (a.Coins < coins) { c.Peer.Send(7, new Writer().Byte(0).Str("Not enough coins.")); srv.Master.SendCredits(c); return; }
			a.Coins -= coins; clan.Coins += coins; st.Dirty = true;
			srv.Master.SendCredits(c);
			Broadcast(clan, 9, new Writer().I32(clan.Coins));
			// The clan screen lists "Donation" notices with the message read as the coin amount.
			AddNotice(clan, a, "Donation", coins.ToString());
		}
	}
}
