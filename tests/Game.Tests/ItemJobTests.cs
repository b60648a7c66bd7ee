using System;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using Headless;
using UnityEngine;
using Xunit;

// Items in a match and the rules they rest on: a player of a match on the real `--server` process takes ammo
// at the arena's ammo dump, runs faster with a speed boost and calls in an airdrop whose crate it
// picks up, both bought in the lobby's store; a second player, a client program of its own, heals
// with a med kit.
public class ItemJobTests
{
	[Fact]
	public void APlayerTakesAmmoAtTheDumpRunsWithABoostPicksUpItsAirdropAndAnotherHealsWithAMedKit ()
	{
		using (LobbyClient client = new LobbyClient ())
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			// A speed boost (item 40) and an airdrop (item 484, in the first item slot, the "Item 1"
			// key) bought in the store and put on in the inventory.
			Player me = Match.Join (client, server, 0, () => { Explosives.BuyAndEquip (client, 40); Explosives.BuyAndEquip (client, 484); });
			PlayerController controller = me.networkPlayerController.thePlayerController;
			WeaponsController weapons = controller.weaponsControllerScript;

			// Ammo: more than a clip fired, then a walk to the dump beside the blue spawn area; the
			// server hears of it and refills the rounds.
			InputDriver.Load (new StringReader ("hold Mouse0 4\n"));
			Assert.True (Frames.Until (() => weapons.primaryTotalAmmoCounter > 0, 15), "a clip fired " + weapons.primaryAmmoCounter);
			Assert.True (Walk (me, new Vector3 (-30f, 0f, 12f), () => weapons.primaryTotalAmmoCounter == 0, 20), "refilled at the dump " + Position (me));

			// The boost: the server has the player's equipment from the master (command 8) and
			// sends it to the session; the player, as the server has it, runs 20% faster.
			Assert.True (Frames.Until (() => me.getBoostSpeed () > 1f, 10), "the server's equipment");
			Assert.Equal (1.2f, me.getBoostSpeed (), 3);

			// The airdrop, called in where the soldier looks (down at its feet): the master counts it
			// used, a jet drops the crate, and the soldier who touches it gets what it holds.
			Look (me, -60f);
			InputDriver.Load (new StringReader ("key G\n"));
			Assert.True (Frames.Until (() => InventoryController.getItemCount (484) == 0, 10), "the master counts the airdrop used");
			AirDropScript crate = null;
			Assert.True (Frames.Until (() => (crate = (AirDropScript)Array.Find (UnityEngine.Object.FindObjectsOfType (typeof (AirDropScript)), o => true)) != null, 10), "the crate dropped");
			Assert.True (Walk (me, crate.transform.position, () => Owns (client, 9), 25), "the crate picked up " + crate.transform.position + " " + Position (me));

			// The med kit: the second player, on the other team, shot once, presses G (a new
			// player's med kits are in its first item slot); its own client and this one set the
			// health the server sets, three quarters of the default armour (38 of 50, 76%).
			using (GameProcess second = GameProcess.SecondPlayer (client.Server, "wait 3\nclick PLAY\nwait 3\nclick TEAM 2\n"))
			{
				Player medic = null;
				Assert.True (Frames.Until (() => (medic = Array.Find (ClientScript.players, p => p != null && p.playerName == "Second" && p.networkPlayerController != null)) != null, 60), "the second player spawns");
				// The clients hear of a kill only: the server's log tells of the hit.
				int hits = server.Count ("applyPlayerDamage: ");
				bool fired = false;
				Assert.True (Frames.Until (() =>
				{
					if (Frames.Every (3))
						fired = false;
					if (!fired)
						fired = Explosives.Aim (medic.networkPlayerController.theCharacterTransform.position, "key Mouse0\n");
					else
						InputDriver.Load (new StringReader (""));
					return server.Count ("applyPlayerDamage: ") > hits;
				}, 20), "the second player hit");
				InputDriver.Load (new StringReader (""));
				Frames.Step (10);
				Assert.Equal (0, medic.deaths);
				second.Input ("key G\nwait 2\nscreen\n");
				Assert.True (Frames.Until (() => medic.damage == 38, 10), "healed on this client: " + medic.damage);
				Assert.True (second.WaitFor ("\"76\" (health)", 10), "healed on its own client");
			}
		}
	}

	// The game server's side of an item (ServerScript.server_useItem, as the player's client asks
	// for it): one use is taken at a time, until the master has counted it (commands 9 and 7), and
	// the consumable named runs on the server: a med kit heals to three quarters of the armour.
	[Fact]
	public void Items_TheServerTakesOneUseUntilTheMasterCountsItAndRunsTheConsumable ()
	{
		using (ModeServer server = new ModeServer ())
		{
			lock (server.backend.Sync)
				server.backend.State.Data.Arr ("starterItems").Add (JsonNode.Parse ("{\"id\": 10, \"count\": 3, \"slot\": 26}"));
			server.Open (1, 2, -1, 10, 25);
			Player p = server.Join ("Medic", 0);
			Assert.True (Until (server, () => p.equipedItems [26] != null && p.equipedItems [26].count == 3), "the master's equipment");
			p.damage = 10;

			UseItem (p, "MedKit", false);
			Assert.Equal (38, p.damage);
			Assert.False (p.isEquippedItemReady [26]);
			// Asked again before the master's answer: refused.
			p.damage = 10;
			UseItem (p, "MedKit", false);
			Assert.Equal (10, p.damage);
			Assert.True (Until (server, () => p.isEquippedItemReady [26]), "the master's answer");
			Assert.Equal (2, p.equipedItems [26].count);
			lock (server.backend.Sync)
				Assert.Equal (2, server.backend.State.ById (p.userID).Find (10).Count);

			// The last uses, then none is left to take.
			UseItem (p, "MedKit", false);
			Assert.True (Until (server, () => p.isEquippedItemReady [26]));
			UseItem (p, "MedKit", false);
			Assert.True (Until (server, () => p.isEquippedItemReady [26]));
			Assert.Equal (0, p.equipedItems [26].count);
			p.damage = 10;
			UseItem (p, "MedKit", false);
			Assert.Equal (10, p.damage);
		}
	}

	// An airdrop's package is an object of the server's that holds item 9 once consumed; the first
	// player to reach it gets the item from the master and every client hears it is gone; a second
	// touch finds nothing.
	[Fact]
	public void Airdrop_TheFirstToReachThePackageGetsItsItemFromTheMaster ()
	{
		using (ModeServer server = new ModeServer ())
		{
			lock (server.backend.Sync)
				server.backend.State.Data.Arr ("starterItems").Add (JsonNode.Parse ("{\"id\": 484, \"count\": 1, \"slot\": 26}"));
			server.Open (1, 2, -1, 10, 25);
			Player caller = server.Join ("Caller", 0), enemy = server.Join ("Enemy", 1);
			Assert.True (Until (server, () => caller.equipedItems [26] != null), "the master's equipment");
			UseItem (caller, "Airdrop", true);
			DynamicObject package = Array.Find (server.Session.dynamicObjects.items, d => d != null && d.item != null && d.item.id == 484);
			Assert.NotNull (package);
			Assert.Equal (9, package.type);
			Assert.Equal (caller.id, package.owner);

			ServerScript.theInstance.pickupPackage (package.id, enemy.serverID);
			Assert.Null (server.Session.dynamicObjects.items [package.id]);
			Assert.True (Until (server, () => Owns (server.backend, enemy.userID, 9)), "the master grants the package's item");
			ServerScript.theInstance.pickupPackage (package.id, caller.serverID);
			server.Run (1f);
			Assert.False (Owns (server.backend, caller.userID, 9));
		}
	}

	// Survivor's life pickups (item 651) come at the arena's item spawns; the client of the soldier
	// who touches one names its collector and marks it taken (AddTimePickup), and the mode gives
	// the collector 15 points and removes it.
	[Fact]
	public void LifePickup_InSurvivorTheCollectorGetsFifteenPoints ()
	{
		using (ModeServer server = new ModeServer ())
		{
			// A score limit of 0: Survivor scores inversely, so both start at 0 points.
			server.Open (ModeServer.Survivor, 0, -1, 10, 0);
			for (int i = 0; i < 3; i++)
				server.ArenaObject ("ItemSpawn" + i, "ItemSpawn", new Vector3 (i * 5f, 0f, 20f), false, string.Empty);
			Player a = server.Join ("Alpha", -1), b = server.Join ("Bravo", -1);
			server.Begin ();
			SpawnableObject[] pickups = null;
			Assert.True (Until (server, () => (pickups = server.Session.gameModeController.findSpawnableObjectsByTag ("LifePickup")).Length == 2), "two pickups");
			SpawnableObject pickup = pickups [0];
			Assert.Equal (651, pickup.itemID);

			NetworkFunctions.network.RPC (GameNetworkCommand.setObjectValue, RPCMode.Server, pickup.id, 0, a.id);
			NetworkFunctions.network.RPC (GameNetworkCommand.setObjectState, RPCMode.Server, pickup.id, 1);
			server.Run (0.5f);
			Assert.InRange (a.score, 14, 15);
			Assert.Equal (0, b.score);
			Assert.Single (server.Session.gameModeController.findSpawnableObjectsByTag ("LifePickup"));
		}
		using (ModeServer server = new ModeServer ())
		{
			// With two item spawns the draw repeats the last spawn; the second pickup comes at the
			// other one, and both stay.
			server.Open (ModeServer.Survivor, 0, -1, 10, 0);
			for (int i = 0; i < 2; i++)
				server.ArenaObject ("ItemSpawn" + i, "ItemSpawn", new Vector3 (i * 5f, 0f, 20f), false, string.Empty);
			server.Join ("Alpha", -1);
			server.Join ("Bravo", -1);
			server.Begin ();
			Assert.True (Until (server, () => server.Session.gameModeController.findSpawnableObjectsByTag ("LifePickup").Length == 2), "two pickups");
			server.Run (1f);
			Assert.Equal (2, server.Session.gameModeController.findSpawnableObjectsByTag ("LifePickup").Length);
		}
	}

	// Who a consumable may be used on (ConsumableBehavior.allowConsume, asked by the user's client;
	// an empty answer allows): ammo for oneself, a team mate, or anyone by a player on no team; a
	// med kit only below three quarters of full health; a repair kit only in a vehicle.
	[Fact]
	public void Consumables_AllowTheirUserTeamMatesAndTheHurtButNotEnemies ()
	{
		EngineLoop.Reset ();
		Player me = Soldier (0, 100), mate = Soldier (0, 100), enemy = Soldier (1, 100), loner = Soldier (-1, 100);
		ConsumableBehavior ammo = new GameObject ("Ammo").AddComponent<Ammo> ();
		Assert.Equal (string.Empty, ammo.allowConsume (me, me));
		Assert.Equal (string.Empty, ammo.allowConsume (me, mate));
		Assert.Equal ("Can't refill that target!", ammo.allowConsume (me, enemy));
		Assert.Equal (string.Empty, ammo.allowConsume (loner, enemy));
		Assert.NotEqual (string.Empty, ammo.allowConsume (me, null));
		Assert.Equal (me.id, ammo.getTargetPlayer (me.id, -1));

		ConsumableBehavior medKit = new GameObject ("MedKit").AddComponent<MedKit> ();
		// At or above floor(100 * 0.75) = 75 health it is full enough.
		mate.damage = 75;
		Assert.Equal ("Health is already full!", medKit.allowConsume (me, mate));
		mate.damage = 74;
		Assert.Equal (string.Empty, medKit.allowConsume (me, mate));
		enemy.damage = 10;
		Assert.Equal ("Can't heal that target!", medKit.allowConsume (me, enemy));

		ConsumableBehavior repairKit = new GameObject ("RepairKit").AddComponent<RepairKit> ();
		Assert.Equal ("Can't repair that!", repairKit.allowConsume (me, me));
	}

	// What the equipped items add, in percent, makes a player's boosts (armor, power, speed, and
	// xp from the boost slots); a vehicle's or a hat's own bonus does not count for the soldier.
	[Fact]
	public void Boosts_AddTheEquippedItemsPercentsButNotAVehiclesOrAHats ()
	{
		EngineLoop.Reset ();
		InventoryItem[] saved = InventoryController.itemList;
		try
		{
			InventoryController.itemList = new InventoryItem[4];
			InventoryController.itemList [1] = new InventoryItem (1) { add_speed = 20, add_armor = 5 };
			InventoryController.itemList [2] = new InventoryItem (2) { add_armor = 10 };
			InventoryController.itemList [3] = new InventoryItem (3) { add_speed = 50 };
			Player p = new Player ();
			Assert.Equal (1f, p.getBoostSpeed ());
			p.equipedItems = new InventoryItem[50];
			p.equipedItems [19] = new InventoryItem (1);
			p.equipedItems [17] = new InventoryItem (2);
			// Slot 11 is the vehicle's, slot 7 the hat's.
			p.equipedItems [11] = new InventoryItem (3);
			p.equipedItems [7] = new InventoryItem (3);
			Assert.Equal (1.2f, p.getBoostSpeed (), 3);
			Assert.Equal (1.15f, p.getBoostArmor (), 3);
			Assert.Equal (1f, p.getBoostPower (), 3);
			Assert.Equal (1.25f, p.getBoostXP (), 3);
		}
		finally
		{
			InventoryController.itemList = saved;
		}
	}

	// A player of the match with its controller, on a team, at a health out of 100.
	static Player Soldier (int team, int health)
	{
		GameObject go = new GameObject ("Soldier");
		go.SetActive (false);
		NetworkPlayerScript script = go.AddComponent<NetworkPlayerScript> ();
		script.thePlayerController = go.AddComponent<PlayerController> ();
		script.thePlayerController.maxHealth = 100;
		return new Player { id = ++soldiers, teamID = team, damage = health, networkPlayerController = script };
	}

	static int soldiers;

	static void UseItem (Player p, string consumeScript, bool createOnServer)
	{
		ServerScript.theInstance.server_useItem (p.serverID, 26, -1, Vector3.zero, Quaternion.identity, string.Empty, consumeScript, createOnServer, -1, new GameNetworkMessageInfo ());
	}

	static bool Until (ModeServer server, Func<bool> done)
	{
		for (int i = 0; i < 100 && !done (); i++)
		{
			System.Threading.Thread.Sleep (20);
			server.Run (0.05f);
		}
		return done ();
	}

	static bool Owns (Backend.Server backend, int userID, int item)
	{
		lock (backend.Sync)
			return backend.State.ById (userID).Find (item) != null;
	}

	static bool Owns (LobbyClient client, int item)
	{
		lock (client.Server.Sync)
			return client.Server.State.ByLogin ("tester").Find (item) != null;
	}

	static string Position (Player p)
	{
		return p.networkPlayerController.theCharacterTransform.position.ToString ();
	}

	// Turns the view onto the pitch given (degrees, up positive) with the mouse.
	static void Look (Player me, float pitch)
	{
		Frames.Until (() =>
		{
			Transform cam = CameraControllerScript.theInstance.transform;
			float turn = pitch - (float)Math.Asin (Mathf.Clamp (cam.forward.y, -1f, 1f)) * Mathf.Rad2Deg;
			InputDriver.Load (new StringReader ("axis Mouse Y " + (turn * 0.1f).ToString (CultureInfo.InvariantCulture) + "\n"));
			return Mathf.Abs (turn) < 1f;
		}, 5);
		InputDriver.Load (new StringReader (""));
	}

	// Turns toward the point with the mouse and runs forward until done.
	static bool Walk (Player me, Vector3 to, Func<bool> done, double seconds)
	{
		bool reached = Frames.Until (() =>
		{
			Transform cam = CameraControllerScript.theInstance.transform;
			Vector3 way = to - me.networkPlayerController.theCharacterTransform.position;
			float yaw = Mathf.DeltaAngle (Mathf.Atan2 (cam.forward.x, cam.forward.z) * Mathf.Rad2Deg, Mathf.Atan2 (way.x, way.z) * Mathf.Rad2Deg);
			string script = "axis Mouse X " + (yaw * 0.1f).ToString (CultureInfo.InvariantCulture) + "\n";
			if (Mathf.Abs (yaw) < 15f && new Vector2 (way.x, way.z).magnitude > 0.5f)
				script += "hold W 0.1\n";
			InputDriver.Load (new StringReader (script));
			return done ();
		}, seconds);
		InputDriver.Load (new StringReader (""));
		return reached;
	}
}
