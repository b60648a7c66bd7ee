using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Headless;
using UnityEngine;
using Xunit;

// The match's explosives besides the grenade (MatchJobTests): a land mine and an artillery strike, bought
// in the lobby and brought into the match in their asset bundles, against the game server Program
// starts (--server).
public class ExplosiveJobTests
{
	[Fact]
	public void AnArtilleryStrikeCalledOnTheAIBombsItFromAbove ()
	{
		using (LobbyClient client = Match.ClientAskingForAI (2))
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			Player me = Match.Join (client, server, 0, () => Explosives.BuyAndEquip (client, 28));
			Player enemy = null;
			int health = me.networkPlayerController.thePlayerController.maxHealth;
			Assert.True (Frames.Until (() => (enemy = Match.Enemy ()) != null && enemy.damage == health, 20));
			Assert.True (Frames.Until (() => InventoryController.theInstance.masterItemList [28].spawnable is DeployableObject, 20), "the strike's bundle");

			// Aim at the enemy across the arena and press G once: the phone call, then the bombs
			// falling on the point aimed at.
			bool called = false;
			bool hurt = Frames.Until (() =>
			{
				if (enemy.networkPlayerController == null)
					return enemy.deaths > 0;
				if (!called)
					called = Explosives.Aim (enemy.networkPlayerController.theCharacterTransform.position + Vector3.up * 0.5f, "key G\n");
				else
					InputDriver.Load (new StringReader (""));
				return enemy.damage < health || enemy.deaths > 0;
			}, 30);
			Assert.True (hurt, hurt ? "" : Match.State () + " called " + called);
			InputDriver.Load (new StringReader (""));
			Assert.Equal (0, InventoryController.getItemCount (28));
			Assert.Equal (0, ClientScript.matchStats.shotsFired);
			Assert.True (server.WaitFor ("applyPlayerDamage", 5));
		}
	}

	[Fact]
	public void AMineLaidInTheEnemysPathGoesOffUnderItOnItsOwnClient ()
	{
		using (LobbyClient client = new LobbyClient ())
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			// The enemy, a client program of its own, logs in meanwhile.
			using (GameProcess second = GameProcess.SecondPlayer (client.Server, ""))
			{
				// A deathmatch (mode 0): no teams, one spawn area, every other player an enemy.
				Player me = Match.Join (client, server, -1, () => Explosives.BuyAndEquip (client, 27), 0);
				Assert.True (Frames.Until (() => InventoryController.theInstance.masterItemList [27].spawnable is DeployableObject, 20), "the mine's bundle");
				// The enemy's quick match (this session) and the deploy screen's join button.
				second.Input ("click PLAY\nwait 3\nclick JOIN\n");
				Player enemy = null;
				int health = me.networkPlayerController.thePlayerController.maxHealth;
				Assert.True (Frames.Until (() => (enemy = Array.Find (ClientScript.players, p => p != null && p.playerName == "Second" && p.networkPlayerController != null)) != null, 40), "the enemy spawns");

				// It stands facing -z: walk onto its line a few steps ahead of it, from farther
				// ahead, and lay the mine there facing it.
				Vector3 at = enemy.networkPlayerController.theCharacterTransform.position;
				Vector3[] path = { new Vector3 (at.x, 1.6f, at.z - 9f), new Vector3 (at.x, 1.6f, at.z - 4f) };
				int leg = 0;
				bool pressed = false;
				Transform mine = null;
				Assert.True (Frames.Until (() =>
				{
					Vector3 from = me.networkPlayerController.theCharacterTransform.position;
					if (leg < 2 && new Vector2 (path [leg].x - from.x, path [leg].z - from.z).magnitude < 0.5f)
						leg++;
					if (leg < 2)
						Explosives.Aim (path [leg], "hold W 0.05\n");
					else if (!pressed)
						pressed = Explosives.Aim (at + Vector3.up * 0.5f, "key G\n");
					else
						InputDriver.Load (new StringReader (""));
					foreach (MineScript laid in UnityEngine.Object.FindObjectsOfType (typeof (MineScript)))
						if (laid.transform.parent == null)
							mine = laid.transform;
					return mine != null;
				}, 30), "the mine laid");

				// The enemy walks forward into it; its own client sets it off and hurts it.
				second.Input ("hold W 5\n");
				bool hurt = Frames.Until (() => enemy.damage < health || enemy.deaths > 0, 15);
				Assert.True (hurt, hurt ? "" : "mine at " + mine.position + " enemy at " + (enemy.networkPlayerController != null ? enemy.networkPlayerController.theCharacterTransform.position.ToString () : "-"));
				Assert.Equal (0, ClientScript.matchStats.shotsFired);
				Assert.True (server.WaitFor ("applyPlayerDamage", 5));
			}
		}
	}
}

// The lobby's store and inventory, through their pages as a player clicks them.
static class Explosives
{
	// Buys an item with honors in the store (CHARACTER, STORE, its tab and type, the item, BUY, the
	// honors price, BUY) and puts it on in the inventory: a consumable in the first quickbar slot
	// (26, the "Item 1" key), a boost activated.
	public static void BuyAndEquip (LobbyClient client, int id)
	{
		InventoryItem item = InventoryController.itemList [id];
		bool boost = item.itemType == ItemType.AddOn;
		string title = item.title.ToUpper ();
		if (Find ("STORE", true) == null)
			Tap (client, "CHARACTER");
		Tap (client, "STORE");
		Tap (client, "ITEMS", true);
		Tap (client, boost ? "BOOSTS" : "CONSUMABLES");
		Tap (client, title);
		Tap (client, "BUY");
		Tap (client, item.honors.ToString ("N0", CultureInfo.InvariantCulture));
		Tap (client, "BUY");
		Assert.True (client.Until (() => InventoryController.getItemData (id) != null && !client.Screen.Contains ("\"TOTAL:\"")), "bought " + title + "\n" + client.Screen);
		Tap (client, "INVENTORY");
		Tap (client, "ITEMS", true);
		Tap (client, boost ? "BOOSTS" : "CONSUMABLES");
		Tap (client, title);
		Tap (client, boost ? "ACTIVATE" : "ASSIGN");
		Assert.True (client.Until (() => boost ? InventoryController.theInstance.isEquipped (id) : InventoryController.equipedItems [26]?.id == id), "put on " + title + "\n" + client.Screen);
	}

	// A click at the middle of the control showing exactly this text (the last drawn, a dialog's
	// button over the page's, or the first).
	static void Tap (LobbyClient client, string text, bool first = false)
	{
		// Where it stands still (a page slides in).
		string at = null, last = null;
		Assert.True (client.Until (() =>
		{
			last = at;
			at = Find (text, first);
			Frames.Step (3);
			return at != null && at == last;
		}, 10), "no control " + text + "\n" + client.Screen);
		InputDriver.Load (new StringReader ("click @" + at + "\n"));
		Assert.True (client.Until (() => InputDriver.Finished, 5));
		Frames.Step (10);

	}

	static string Find (string text, bool first)
	{
		Func<Tuple<string, Rect, string>, bool> match = c => c.Item3 == text && (c.Item1 == "draw" || c.Item1 == "button" || c.Item1 == "toggle");
		List<Tuple<string, Rect, string>> controls = LobbyClient.Controls ();
		Tuple<string, Rect, string> hit = first ? controls.FirstOrDefault (match) : controls.LastOrDefault (match);
		return hit == null ? null : hit.Item2.center.x.ToString (CultureInfo.InvariantCulture) + "," + hit.Item2.center.y.ToString (CultureInfo.InvariantCulture);
	}

	// Turns the view with the mouse toward a point; once on it (within a tenth of a degree, as a
	// strike called across the arena lands where a low aim meets the ground), adds the script's
	// keys. True then.
	public static bool Aim (Vector3 point, string keys)
	{
		Transform cam = CameraControllerScript.theInstance.transform;
		Vector3 to = point - cam.position;
		float yaw = Mathf.DeltaAngle (Mathf.Atan2 (cam.forward.x, cam.forward.z) * Mathf.Rad2Deg, Mathf.Atan2 (to.x, to.z) * Mathf.Rad2Deg);
		float pitch = Mathf.Atan2 (to.y, new Vector2 (to.x, to.z).magnitude) * Mathf.Rad2Deg - (float)Math.Asin (Mathf.Clamp (cam.forward.y, -1f, 1f)) * Mathf.Rad2Deg;
		string script = "axis Mouse X " + (yaw * 0.1f).ToString (CultureInfo.InvariantCulture) + "\naxis Mouse Y " + (pitch * 0.1f).ToString (CultureInfo.InvariantCulture) + "\n";
		bool on = Mathf.Abs (yaw) < 0.1f && Mathf.Abs (pitch) < 0.1f;
		InputDriver.Load (new StringReader (on ? script + keys : script));
		return on;
	}
}
