using System.IO;
using System.Text.Json.Nodes;
using Headless;
using UnityEngine;
using Xunit;

// Vehicles in a match and the rules they rest on: a player of a match on the real `--server` process spawns a
// vehicle at the arena's vehicle zone through the vehicle menu, drives it, gets out and back in,
// and another player of the match has it too.
public class VehicleJobTests
{
	[Fact]
	public void APlayerSpawnsATankAtTheVehicleZoneDrivesItGetsOutAndBackIn ()
	{
		using (LobbyClient client = new LobbyClient ())
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			// The new player owns the catalogue's tank (item 25).
			lock (client.Server.Sync)
				client.Server.State.Data.Arr ("starterItems").Add (JsonNode.Parse ("{\"id\": 25}"));
			Player me = Match.Join (client, server, 0);
			PlayerController controller = me.networkPlayerController.thePlayerController;
			// A second player, a client program of its own, plays the quick match (the same session)
			// meanwhile; the server hands it the match's vehicles.
			using GameProcess second = GameProcess.SecondPlayer (client.Server, "wait 3\nclick PLAY\n");

			// The blue side's vehicle zone is to its right: walked into, the action key opens the
			// vehicle menu, which lists the tank; its spawn button asks the server, which seats the
			// owner at the wheel.
			InputDriver.Load (new StringReader ("hold D 10\n"));
			Assert.True (Frames.Until (() => SpawnTrigger.ActiveTrigger != null, 10), "in the vehicle zone");
			Frames.Step (30);
			InputDriver.Load (new StringReader ("key E\n"));
			Assert.True (Frames.Until (() => VehicleSpawnGUI.theInstance.IsOpen () && VehicleSpawnGUI.theInstance.spawnButton.activeSelf, 10), "the vehicle menu");
			Assert.True (client.Run ("click SPAWN\n", () => controller.operable != null, 30), "seated in the tank");
			OperableController tank = controller.operable;
			Assert.Equal ("VH_Tank", InventoryController.itemList [tank.spawnable.itemID].objectName);
			Assert.Same (tank.driverSeat, tank.getPlayerSeat (controller));
			Assert.True (Frames.Until (() => !VehicleSpawnGUI.theInstance.IsOpen (), 5), "the menu closes");
			// The HUD shows the vehicle: who rides in it.
			Assert.True (client.Until (() => client.Screen.Contains (Riding), 5), "the vehicle HUD");

			// Forward (W): the tank rolls ahead out of the zone.
			Vector3 start = tank.transform.position;
			InputDriver.Load (new StringReader ("hold W 10\n"));
			Assert.True (Frames.Until (() => Vector3.Dot (tank.transform.position - start, tank.transform.forward) > 14f, 15), "driven " + (tank.transform.position - start) + Drive (tank));
			InputDriver.Load (new StringReader (""));
			Frames.Step (50);

			// The action key gets out beside it; the server puts the player out and tells the session.
			Vector3 parked = tank.transform.position;
			InputDriver.Load (new StringReader ("key E\n"));
			Assert.True (Frames.Until (() => controller.operable == null, 10), "out of the tank");
			Assert.True (tank != null, "the tank stays");
			Assert.True (controller.theCharacter.gameObject.activeSelf);
			Assert.Equal (0, tank.seatsTaken);
			Assert.True (Vector3.Distance (me.networkPlayerController.theCharacterTransform.position, parked) < 6f);
			Assert.DoesNotContain (Riding, client.Screen);

			// Beside it, the action key gets the owner back in, at the wheel.
			Frames.Step (20);
			InputDriver.Load (new StringReader ("key E\n"));
			Assert.True (Frames.Until (() => controller.operable == tank, 10), "back in the tank");
			Assert.Same (tank.driverSeat, tank.getPlayerSeat (controller));
			Assert.True (client.Until (() => client.Screen.Contains (Riding), 5), "the vehicle HUD again");

			// The second player's program has the tank too (its prefab made ready when the server
			// sent it).
			Assert.True (second.WaitFor ("VehiclePool initialized: 25", 60), "the second player sees the tank");
		}
	}

	// The vehicle HUD's passenger line: the player's name in the first passenger label.
	const string Riding = "\"Tester\" (vehiclePassengers0)";

	// The same for an attack helicopter (item 23): the vehicle menu's third tab (Strafe Right twice)
	// lists it; seated at its controls, Jump lifts it off, Move flies it ahead, Crouch sets it down,
	// and the action key gets the pilot out on the ground, the helicopter staying (no bail-out), and
	// back in beside it.
	[Fact]
	public void APlayerSpawnsAHelicopterLiftsOffFliesLandsGetsOutAndBackIn ()
	{
		using (LobbyClient client = new LobbyClient ())
		using (GameServerProcess server = new GameServerProcess (client.Server, true))
		{
			lock (client.Server.Sync)
				client.Server.State.Data.Arr ("starterItems").Add (JsonNode.Parse ("{\"id\": 23}"));
			Player me = Match.Join (client, server, 0);
			PlayerController controller = me.networkPlayerController.thePlayerController;
			InputDriver.Load (new StringReader ("hold D 10\n"));
			Assert.True (Frames.Until (() => SpawnTrigger.ActiveTrigger != null, 10), "in the vehicle zone");
			Frames.Step (30);
			InputDriver.Load (new StringReader ("key E\nwait 0.5\nkey D\nwait 0.2\nkey D\n"));
			Assert.True (Frames.Until (() => VehicleSpawnGUI.theInstance.IsOpen () && VehicleSpawnGUI.theInstance.types.selectedTab == 2 && VehicleSpawnGUI.theInstance.spawnButton.activeSelf, 10), "the helicopters' tab");
			Assert.True (client.Run ("click SPAWN\n", () => controller.operable != null, 30), "seated in the helicopter");
			OperableController helicopter = controller.operable;
			Assert.Equal ("VH_AttackHeli", InventoryController.itemList [helicopter.spawnable.itemID].objectName);
			Assert.IsType<HelicopterController> (helicopter.operableBehavior);
			Assert.Same (helicopter.driverSeat, helicopter.getPlayerSeat (controller));

			Vector3 start = helicopter.transform.position;
			InputDriver.Load (new StringReader ("hold Space 10\n"));
			Assert.True (Frames.Until (() => helicopter.transform.position.y > start.y + 6f, 10), "lifted off " + (helicopter.transform.position - start));
			InputDriver.Load (new StringReader ("hold W 10\n"));
			Assert.True (Frames.Until (() => Vector3.Distance (Flat (helicopter.transform.position), Flat (start)) > 10f, 10), "flown " + (helicopter.transform.position - start));
			InputDriver.Load (new StringReader ("hold C 20\n"));
			Assert.True (Frames.Until (() => helicopter.transform.position.y < start.y + 0.5f, 20), "landed " + (helicopter.transform.position - start));
			// It settles on the ground.
			Frames.Step (90);
			InputDriver.Load (new StringReader (""));
			Frames.Step (20);

			InputDriver.Load (new StringReader ("key E\n"));
			Assert.True (Frames.Until (() => controller.operable == null, 10), "out of the helicopter");
			Assert.True (controller.theCharacter.gameObject.activeSelf);
			Frames.Step (60);
			Assert.True (helicopter != null, "the helicopter stays");
			InputDriver.Load (new StringReader ("key E\n"));
			Assert.True (Frames.Until (() => controller.operable != null && controller.operable == helicopter, 10), "back in the helicopter");
		}
	}

	static Vector3 Flat (Vector3 v)
	{
		return new Vector3 (v.x, 0f, v.z);
	}

	// Seats, on the server (in this process, players joined as in GameModeTests): a sound vehicle's
	// wheel is its owner's; others ride along; a driver who bails hands the wheel to a passenger,
	// and a last driver who bails loses the vehicle.
	[Fact]
	public void Seats_OnlyTheOwnerTakesTheWheelOfASoundVehicle_AndABailingDriverHandsItOnOrLosesIt ()
	{
		using (ModeServer server = new ModeServer ())
		{
			server.Open (1, 2, -1, 10, 25);
			Player owner = server.Join ("Owner", 0), rider = server.Join ("Rider", 0);
			server.Join ("Enemy", 1);
			server.Begin ();
			OperableController tank = Spawn (owner);
			int id = tank.spawnable.id;
			Assert.Same (tank.driverSeat, tank.getPlayerSeat (Controller (owner)));

			// The owner gets out; the tank stays, and its wheel stays the owner's.
			NetworkFunctions.theInstance.exitOperable (owner.serverID, tank.transform.position + Vector3.right * 3f, tank.transform.position, tank.transform.rotation, false);
			Assert.Null (Controller (owner).operable);
			Assert.Equal (0, tank.seatsTaken);
			NetworkFunctions.theInstance.OnOperate (rider.serverID, id, 0);
			Assert.Null (Controller (rider).operable);
			NetworkFunctions.theInstance.OnOperate (rider.serverID, id, 1);
			NetworkFunctions.theInstance.OnOperate (owner.serverID, id, 0);
			Assert.Equal (2, tank.seatsTaken);
			Assert.Same (Controller (owner), tank.getDriver ());

			// The owner bails out: the passenger takes the wheel, the tank is left at 10 health.
			NetworkFunctions.theInstance.exitOperable (owner.serverID, tank.transform.position + Vector3.right * 3f, tank.transform.position, tank.transform.rotation, true);
			Assert.Same (Controller (rider), tank.getDriver ());
			Assert.Equal (1, tank.seatsTaken);
			Assert.Equal (10, server.Session.dynamicObjects.items [id].health);

			// The last one in it bails out: the tank is lost.
			NetworkFunctions.theInstance.exitOperable (rider.serverID, tank.transform.position + Vector3.right * 3f, tank.transform.position, tank.transform.rotation, true);
			Assert.Null (Controller (rider).operable);
			Assert.Null (server.Session.dynamicObjects.items [id]);
		}
	}

	// Damage to a vehicle, on the server: an empty one is spawn protected; a bullet only scratches
	// an occupied one where an explosive does its full damage; its destruction kills who is in it.
	[Fact]
	public void Damage_AnEmptyVehicleIsProtected_BulletsScratchIt_ExplosivesDestroyItWithItsCrew ()
	{
		using (ModeServer server = new ModeServer ())
		{
			server.Open (1, 2, -1, 10, 25);
			Player owner = server.Join ("Owner", 0), enemy = server.Join ("Enemy", 1);
			server.Begin ();
			OperableController tank = Spawn (owner);
			int id = tank.spawnable.id;
			DynamicObject vehicle = server.Session.dynamicObjects.items [id];
			int health = vehicle.health;
			Assert.Equal (2000, health);
			NetworkFunctions.theInstance.exitOperable (owner.serverID, tank.transform.position + Vector3.right * 3f, tank.transform.position, tank.transform.rotation, false);
			Hit (id, 500, enemy, 9);
			Assert.Equal (health, vehicle.health);

			// With the owner back in it (its spawn protection over), a rifle bullet (method 5) does a
			// twentieth of the gun's damage, a grenade's blast (method 9) all of it.
			NetworkFunctions.theInstance.OnOperate (owner.serverID, id, 0);
			while (Controller (owner).isInvincible ())
				server.Run (0.25f);
			Hit (id, 30, enemy, 5);
			Assert.True (vehicle.health < health && vehicle.health >= health - 5, "a bullet: " + vehicle.health);
			health = vehicle.health;
			Hit (id, 500, enemy, 9);
			Assert.Equal (health - 500, vehicle.health);

			// Destroyed, the tank is gone and its driver dies, the enemy's kill.
			int deaths = owner.deaths;
			Hit (id, 5000, enemy, 9);
			Assert.Null (server.Session.dynamicObjects.items [id]);
			Assert.Equal (deaths + 1, owner.deaths);
			Assert.Equal (1, enemy.kills);
		}
	}

	// The tank (item 25) the master grants the player's request for (master command 20, answered to
	// ServerScript.createOperable), its owner seated at the wheel.
	static OperableController Spawn (Player owner)
	{
		Assert.True (InventoryController.itemDataLoaded);
		BinaryStream b = new BinaryStream ();
		b.WriteInt32 (owner.serverID);
		b.WriteInt32 (25);
		b.WriteByte ((byte)owner.teamID);
		b.WriteString ("VehicleController");
		b.WriteVector3 (new Vector3 (-30f, 0f, -20f));
		b.WriteVector3 (Vector3.zero);
		ServerScript.theInstance.createOperable (new BinaryStream (b.GetBytes ()));
		OperableController tank = Controller (owner).operable;
		Assert.NotNull (tank);
		Assert.IsType<VehicleController> (tank.operableBehavior);
		return tank;
	}

	static PlayerController Controller (Player p)
	{
		return p.networkPlayerController.thePlayerController;
	}

	// Damage from the attacker's client to the object (NetworkFunctions.applyObjectDamage_v2).
	static void Hit (int id, int damage, Player attacker, int method)
	{
		NetworkFunctions.network.RPC (GameNetworkCommand.SERVER_OBJ_DAM, RPCMode.Server, id, damage, attacker.serverID, method, false);
	}

	// What the driving tank is doing, for a failure's message.
	static string Drive (OperableController tank)
	{
		VehicleController v = (VehicleController)tank.operableBehavior;
		return " motor " + v.motorInput + " kinematic " + v.theRigidbody.isKinematic + " velocity " + v.theRigidbody.velocity + " seats " + tank.seatsTaken;
	}
}
