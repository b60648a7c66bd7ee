// Stand-in for the web API and file servers: server list, IP lookup, game data, news, account and helpdesk pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Backend
{
	internal sealed class HttpHost
	{
		sealed class Req
		{
			public string Method = "", Path = "", LocalAddress = "", RemoteAddress = "";
			public Dictionary<string, string> Q = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			public string Get(string k) { return Q.TryGetValue(k, out var v) ? v : ""; }
		}

		sealed class Reply
		{
			public int Status = 200;
			public string Type = "text/plain; charset=utf-8";
			public byte[] Body;
			public Reply(string text) { Body = Encoding.UTF8.GetBytes(text); }
			public Reply(byte[] b, string type) { Body = b; Type = type; }
		}

		readonly Server srv;
		TcpListener listener;
		State st { get { return srv.State; } }
		GameData data { get { return srv.State.Data; } }

		public HttpHost(Server s) { srv = s; }

		public int Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					TcpClient c;
					try { c = listener.AcceptTcpClient(); } catch (Exception) { return; }
					new Thread(() => Serve(c)) { IsBackground = true }.Start();
				}
			}) { IsBackground = true }.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		public void Stop() { try { listener?.Stop(); } catch (Exception) { } }

		void Serve(TcpClient c)
		{
			using (c)
			{
				try
				{
					c.ReceiveTimeout = 10000;
					var s = c.GetStream();
					var head = new MemoryStream();
					while (!EndsWith(head, "\r\n\r\n"))
					{
						int b = s.ReadByte();
						if (b < 0 || head.Length > 65536) return;
						head.WriteByte((byte)b);
					}
					var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
					var first = lines[0].Split(' ');
					var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (var l in lines.Skip(1)) { int i = l.IndexOf(':'); if (i > 0) headers[l.Substring(0, i).Trim()] = l.Substring(i + 1).Trim(); }
					byte[] body = new byte[headers.TryGetValue("Content-Length", out var cl) ? int.Parse(cl) : 0];
					for (int got = 0; got < body.Length;) { int n = s.Read(body, got, body.Length - got); if (n <= 0) break; got += n; }
					var req = new Req { Method = first[0], LocalAddress = ((IPEndPoint)c.Client.LocalEndPoint).Address.ToString(), RemoteAddress = ((IPEndPoint)c.Client.RemoteEndPoint).Address.ToString() };
					string target = first.Length > 1 ? first[1] : "/";
					if (target.StartsWith("http://") || target.StartsWith("https://")) target = new Uri(target).PathAndQuery;
					int qi = target.IndexOf('?');
					req.Path = Uri.UnescapeDataString(qi < 0 ? target : target.Substring(0, qi));
					if (qi >= 0) Form(req.Q, target.Substring(qi + 1));
					headers.TryGetValue("Content-Type", out var ctype);
					if (body.Length > 0) ParseBody(req.Q, body, ctype ?? "");
					Reply rep;
					lock (srv.Sync) rep = Route(req);
					var hdr = "HTTP/1.1 " + rep.Status + (rep.Status == 200 ? " OK" : rep.Status == 402 ? " Payment Required" : " Not Found") + "\r\nContent-Type: " + rep.Type +
						"\r\nContent-Length: " + rep.Body.Length + "\r\nConnection: close\r\n\r\n";
					var hb = Encoding.ASCII.GetBytes(hdr);
					s.Write(hb, 0, hb.Length);
					if (req.Method != "HEAD") s.Write(rep.Body, 0, rep.Body.Length);
				}
				catch (Exception e) { Log.Line("http: " + e.Message); }
			}
		}

		static bool EndsWith(MemoryStream m, string t)
		{
			if (m.Length < t.Length) return false;
			var b = m.GetBuffer();
			for (int i = 0; i < t.Length; i++) if (b[m.Length - t.Length + i] != t[i]) return false;
			return true;
		}

		static void Form(Dictionary<string, string> q, string s)
		{
			foreach (var kv in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int i = kv.IndexOf('=');
				string k = Uri.UnescapeDataString((i < 0 ? kv : kv.Substring(0, i)).Replace('+', ' '));
				q[k] = i < 0 ? "" : Uri.UnescapeDataString(kv.Substring(i + 1).Replace('+', ' '));
			}
		}

		static void ParseBody(Dictionary<string, string> q, byte[] body, string ctype)
		{
			string text = Encoding.UTF8.GetString(body);
			int bi = ctype.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (bi < 0) { Form(q, text); return; }
			string boundary = "--" + ctype.Substring(bi + 9).Trim('"');
			foreach (var part in text.Split(boundary))
			{
				int ni = part.IndexOf("name=\"");
				int hi = part.IndexOf("\r\n\r\n");
				if (ni < 0 || hi < 0) continue;
				string name = part.Substring(ni + 6, part.IndexOf('"', ni + 6) - ni - 6);
				string v = part.Substring(hi + 4);
				if (v.EndsWith("\r\n")) v = v.Substring(0, v.Length - 2);
				q[name] = v;
			}
		}

		// Base64 of the GZip of the text: what CompressUtil.UnZip reverses.
		static string Zip(string text)
		{
			var ms = new MemoryStream();
			using (var gz = new GZipStream(ms, CompressionLevel.Optimal, true)) { var b = Encoding.UTF8.GetBytes(text); gz.Write(b, 0, b.Length); }
			return Convert.ToBase64String(ms.ToArray());
		}

		Reply Route(Req q)
		{
			string path = q.Path.TrimEnd('/');
			string name = path.Substring(path.LastIndexOf('/') + 1).ToLowerInvariant();
			string ext = Path.GetExtension(name);
			string stem = Path.GetFileNameWithoutExtension(name);
			string lang = stem.Contains('_') ? stem.Substring(stem.LastIndexOf('_') + 1) : "eng";
			if (name == "serverlist.txt") return new Reply(q.LocalAddress + "\n");
			if (name == "getip.php")
			{
				string d = q.Get("d");
				string code = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(srv.SecretKey + d))).Substring(0, 8).ToLowerInvariant();
				return new Reply(q.RemoteAddress + "," + q.RemoteAddress + "," + (string)data.Game["regionCode"] + "," + code);
			}
			if (name == "analytics")
			{
				st.Event("analytics " + string.Join("&", q.Q.Select(kv => kv.Key + "=" + kv.Value)));
				return new Reply("ok");
			}
			if (name == "hackbanlogger.php")
			{
				if (!int.TryParse(q.Get("gid"), out int gid)) return new Reply("error: gid");
				st.Event("banlog tag=" + q.Get("tag") + " gid=" + gid + " info=" + q.Get("info"));
				return new Reply("success");
			}
			if (name == "callback")
			{
				if (!int.TryParse(q.Get("userid"), out int uid) || st.ById(uid) == null) return new Reply("error: user");
				var a = st.ById(uid);
				a.Exiled = true; a.Flags.Add("tool:" + q.Get("tool")); st.Dirty = true;
				return new Reply("success");
			}
			if (name == "account.php")
			{
				if (q.Get("action") != "resetpassword") return new Reply("error: action");
				var a = st.ByLogin(q.Get("loginid")) ?? (int.TryParse(q.Get("gamerid").Replace("-", "").TrimStart('#'), out int gid) ? st.ById(gid) : null);
				if (a == null) return new Reply("Account not found.");
				if (!a.Email.Contains('@')) return new Reply("No e-mail address is set for this account.");
				st.Event("password reset mail to " + a.Email + " for " + a.Id);
				return new Reply("success");
			}
			if (name == "accountops.php")
			{
				string email = q.Get("email");
				if (q.Get("action") != "get") return new Reply("error: action");
				if (!email.Contains('@') || !email.Contains('.')) return new Reply("Invalid Email");
				string code = RandomNumberGenerator.GetInt32(100000, 999999).ToString();
				srv.VerificationCodes[email] = code;
				st.Event("verification code " + code + " to " + email + " game=" + q.Get("game"));
				Log.Line("verification code " + code + " mailed to " + email);
				return new Reply("0");
			}
			if (name == "helpdesk.php")
			{
				var t = new Ticket { Subject = q.Get("subject"), LoginId = q.Get("loginid"), GamerId = q.Get("gamerid") + q.Get("userid"), Email = q.Get("email"), Message = q.Get("message"), Time = DateTime.UtcNow.ToString("s") };
				if (t.Subject == "" || !t.Email.Contains('@') || t.Message.Trim().Length == 0) return new Reply("Please fill in every field.");
				st.Db.Tickets.Add(t); st.Dirty = true;
				return new Reply("success");
			}
			if (name == "matchcreatetracker.php") { st.Event("match created gid=" + q.Get("gid") + " arena=" + q.Get("arena")); return new Reply("success"); }
			if (name == "requestlogin.php")
			{
				string code = RandomNumberGenerator.GetInt32(10000000, 99999999).ToString();
				srv.SocialCodes[code] = null;
				return new Reply(code + ",http://" + q.LocalAddress + ":" + srv.Ports.Http + "/social/signin?code=" + code);
			}
			if (name == "verifylogin.php")
			{
				if (!srv.SocialCodes.TryGetValue(q.Get("code"), out var who)) return new Reply("failed");
				if (who == null) return new Reply("pending");
				srv.SocialCodes.Remove(q.Get("code"));
				return new Reply(Convert.ToBase64String(Encoding.UTF8.GetBytes(who[0])) + "," + Convert.ToBase64String(Encoding.UTF8.GetBytes(who[2])));
			}
			if (path == "/social/signin" || (name.StartsWith("code_") && ext == ".php"))
			{
				// The social network's sign-in page and its redirect target: a plain stand-in that
				// signs in the social ID given.
				string code = name.StartsWith("code_") ? stem.Substring(5) : q.Get("code");
				if (q.Get("id") == "") return new Reply("Sign-in stand-in: add &id=SOCIALID&name=NAME to sign in.");
				if (!srv.SocialCodes.ContainsKey(code)) return new Reply("Unknown code.");
				srv.ApproveSocialLogin(code, q.Get("id"), q.Get("name") == "" ? "Player" : q.Get("name"));
				return new Reply("Signed in. You can return to the game.");
			}
			if (name == "buy.php" || path.Contains("purchase", StringComparison.OrdinalIgnoreCase) || path.Contains("payment", StringComparison.OrdinalIgnoreCase) || name.Contains("checkout"))
			{
				st.Event("coin purchase unpaid user=" + q.Get("userid") + " coins=" + q.Get("coins") + q.Get("productid"));
				return new Reply("unpaid") { Status = 402 };
			}
			if (name == "items_rcf.php" || stem == "items") return new Reply(Zip(data.Text("items.json")));
			if (stem.StartsWith("spawnable")) return new Reply(Zip(data.Text("spawnables.json")));
			if (stem.StartsWith("achievement")) return new Reply(Zip(data.Text("achievements.json")));
			if (stem.StartsWith("mysterybox")) return new Reply(Zip(data.Text("mysteryboxes.json")));
			if (stem.StartsWith("prconfig")) return new Reply(data.Text("prConfig.json"));
			if (stem.StartsWith("news_") || stem == "news") return new Reply(data.Text("news.json"));
			if (stem.StartsWith("tips")) return new Reply(data.Text("tips.txt"));
			if (stem.StartsWith("faq")) return new Reply(data.Text("faq.txt"));
			if (stem == "tos" || stem.StartsWith("terms")) return new Reply(data.Text("tos.txt"));
			if (stem.StartsWith("arenas_")) return new Reply(string.Concat(data.Arr("arenas").Where(a => (int)a["level"] != 255).Select(a => (int)a["id"] + ";" + (string)a["name"] + "\n")));
			if (stem.StartsWith("modes_")) return new Reply(data.Text("modes.txt"));
			if (name == "serverstatus.txt") return new Reply(srv.Ports != null ? "" : "The servers are down for maintenance.");
			if (name == "processlistlin.txt" || name == "applistlin.txt") return new Reply(data.Has("blocked.txt") ? data.Text("blocked.txt") : "");
			// Unlike Facebook's Graph API, which refuses a friends request without a valid access
			// token, this reads no token and answers for any social ID taken from the path.
			if (name == "friends" && path.Split('/').Length >= 3)
			{
				// Social graph stand-in: the friends of the account signed in with that social ID.
				string sid = path.Split('/')[^2];
				var a = st.ByPortal("fb:" + sid);
				var list = new JsonArray();
				if (a != null) foreach (var f in a.Friends.Select(st.ById).Where(f => f != null && f.Portal.StartsWith("fb:")))
					list.Add(new JsonObject { ["name"] = f.Name, ["id"] = f.Portal.Substring(3) });
				return new Reply(Encoding.UTF8.GetBytes(new JsonObject { ["data"] = list }.ToJsonString()), "application/json");
			}
			// Unlike the real OK REST API, which requires an application key and a valid request
			// signature, this checks neither and answers any method, giving content only for
			// users.getInfo.
			if (name == "fb.do")
			{
				// The OK network's REST API stand-in (EVA log-in): a profile for each uid asked for, named
				// after the account signed in with it, and no friends.
				string ns = "<ns2:" + q.Get("method").Replace('.', '_') + "_response xmlns:ns2=\"http://api.forticom.com/1.0/\">";
				var sb = new StringBuilder(ns);
				if (q.Get("method") == "users.getInfo")
					foreach (string uid in q.Get("uids").Split(',', StringSplitOptions.RemoveEmptyEntries))
					{
						string pic = "http://" + q.LocalAddress + ":" + srv.Ports.Http + "/ok/" + uid + ".jpg";
						sb.Append("<user><uid>" + uid + "</uid><first_name>" + System.Security.SecurityElement.Escape(st.ByPortal("portal10-1:" + uid)?.Name ?? "OK" + uid) + "</first_name><last_name></last_name><pic_1>" + pic + "</pic_1><pic_2>" + pic + "</pic_2><pic_3>" + pic + "</pic_3><url_profile></url_profile></user>");
					}
				// An empty answer is the network's self-closed element.
				if (sb.Length == ns.Length) return new Reply(ns.Replace("\">", "\"/>"));
				return new Reply(sb.Append("</ns2:" + q.Get("method").Replace('.', '_') + "_response>").ToString());
			}
			// Unlike the real VK and My World APIs, which reject a request whose sig does not
			// match, this never reads sig, so the signature VKAdapter computes is not checked
			// here.
			if ((name == "api.php" && q.Get("api_id") != "") || (path == "/platform/api" && q.Get("app_id") != ""))
			{
				// The VK and My World networks' APIs (EVA log-in), as the OK one above: profiles and no friends.
				bool vk = name == "api.php";
				string root = vk ? "response" : "response_" + q.Get("method").Replace('.', '_');
				var sb = new StringBuilder("<" + root + ">");
				if (q.Get("method") == (vk ? "getProfiles" : "users.getInfo"))
					foreach (string uid in q.Get("uids").Split(',', StringSplitOptions.RemoveEmptyEntries))
					{
						string pic = "http://" + q.LocalAddress + ":" + srv.Ports.Http + (vk ? "/vk/" : "/mm/") + uid + ".jpg";
						string first = System.Security.SecurityElement.Escape(st.ByPortal("portal10-" + (vk ? 0 : 2) + ":" + uid)?.Name ?? (vk ? "VK" : "MM") + uid);
						sb.Append("<user><uid>" + uid + "</uid><first_name>" + first + "</first_name><last_name></last_name>" + (vk
							? "<photo>" + pic + "</photo><photo_medium>" + pic + "</photo_medium><photo_big>" + pic + "</photo_big>"
							: "<pic_small>" + pic + "</pic_small><pic>" + pic + "</pic><pic_big>" + pic + "</pic_big><link></link>") + "</user>");
					}
				return new Reply(sb.Append("</" + root + ">").ToString());
			}
			if (name == "user_info.json") return new Reply(Encoding.UTF8.GetBytes("[{\"uid\":\"" + q.Get("user_id") + "\",\"user_vars\":{\"avatar_url\":\"\"}}]"), "application/json");
			if (ext == ".png" || ext == ".jpg" || name == "picture")
			{
				int w = int.TryParse(q.Get("w"), out int iw) ? iw : path.Contains("news") ? 256 : 64;
				int h = int.TryParse(q.Get("h"), out int ih) ? ih : path.Contains("news") ? 128 : 64;
				return new Reply(Png(Math.Clamp(w, 1, 2048), Math.Clamp(h, 1, 2048), path.GetHashCode()), "image/png");
			}
			if (path.Contains("/_shared/") || path.Contains("/arenas") || ext == ".bin" || ext == ".spn" || ext == ".unity3d" || ext == ".data")
				return new Reply(Encoding.UTF8.GetBytes("stand-in asset bundle " + path), "application/octet-stream");
			return new Reply("not found: " + q.Path) { Status = 404 };
		}

		// A plain one-colour PNG of the given size.
		static byte[] Png(int w, int h, int seed)
		{
			var raw = new MemoryStream();
			byte r = (byte)(seed & 0x7f | 0x40), g = (byte)(seed >> 8 & 0x7f | 0x40), b = (byte)(seed >> 16 & 0x7f | 0x40);
			for (int y = 0; y < h; y++) { raw.WriteByte(0); for (int x = 0; x < w; x++) { raw.WriteByte(r); raw.WriteByte(g); raw.WriteByte(b); } }
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var o = new MemoryStream();
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new MemoryStream();
			ihdr.Write(BE(w)); ihdr.Write(BE(h)); ihdr.Write(new byte[] { 8, 2, 0, 0, 0 });
			Chunk(o, "IHDR", ihdr.ToArray());
			Chunk(o, "IDAT", z.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		static byte[] BE(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		static void Chunk(Stream o, string type, byte[] d)
		{
			o.Write(BE(d.Length));
			var td = Encoding.ASCII.GetBytes(type).Concat(d).ToArray();
			o.Write(td);
			uint crc = 0xffffffff;
			foreach (byte x in td) { crc ^= x; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1; }
			o.Write(BE((int)~crc));
		}
	}
}
