using System;
using System.Globalization;
using System.IO;
using Headless;
using UnityEngine;
using Xunit;

// Job M3's explosives besides the grenade (MatchJobTests): a land mine and an artillery strike, bought
// in the lobby and brought into the match in their asset bundles, against the game server Program
// starts (--server).
public class ExplosiveJobTests
{
	[Fact]
	public void M3_AnArtilleryStrikeCalledOnTheAIBombsItFromAbove ()
	{
		using (LobbyClient client = Match.ClientAskingForAI (2))
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			Player me = Match.Join (client, server, 0, () => Explosives.BuyAndEquip (client, 28, 1));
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
	public void M3_AMineLaidInTheEnemysPathGoesOffUnderItOnItsOwnClient ()
	{
		using (LobbyClient client = new LobbyClient ())
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			// The enemy, a client program of its own, logs in meanwhile.
			using (GameProcess second = GameProcess.SecondPlayer (client.Server, ""))
			{
				// A deathmatch (mode 0): no teams, one spawn area, every other player an enemy.
				Player me = Match.Join (client, server, -1, () => Explosives.BuyAndEquip (client, 27, 1), 0);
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

// The lobby's store and inventory, through the code behind their buttons.
static class Explosives
{
	// Buys count of an item with honors and puts it in the first quickbar slot (26, the "Item 1" key).
	public static void BuyAndEquip (LobbyClient client, int id, int count)
	{
		InventoryViewController.instance.BuyItem (id, count, false);
		InventoryViewController.instance.EquipItem (id, 0);
		Assert.True (client.Until (() => InventoryController.equipedItems [26]?.id == id && InventoryController.getItemCount (id) == count), "bought and equipped");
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
