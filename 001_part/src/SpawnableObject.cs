/*
 * Networked scene objects with health, a state, ten integer values and a list of registered
 * players. Almost every setter here sends the change to the server instead of writing the field:
 * on the server through NetworkFunctions.theInstance, from a client as an RPC. The static
 * spawnables list holds placeholders waiting for their item to load. updateScene then swaps each
 * one for an instance of the loaded prefab, and transferSettings carries the id, ownership,
 * health, arena object and seated players across. Clients register each object with
 * GameControllerScript for per-frame updates, and the server never does.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;

[Serializable]
public class SpawnableObject : SpawnableBase, IUpdateable, IActor {

	/// <summary>
	/// -1 means no network id yet: DoUpdate and applyDamage do nothing, and addSpawnable appends
	/// without replacing an earlier entry.
	/// </summary>
	public int id  = -1;
	public string tagName = string.Empty;
	/// <summary>
	/// InitImmediate copies this into health, so with the default of -1 an object starts at -1
	/// health until stats arrive and health is set.
	/// </summary>
	public int maxHealth = -1;
	public ConsumableBehavior consumableBehavior;
	public string consumableScriptName = string.Empty;
	public string controllerScriptName = string.Empty;
	/// <summary>
	/// Scales damage for methods 5 and 6 only, truncated to an int: 50 becomes 7, and 100 becomes
	/// 14.
	/// </summary>
	public float infantryDamageMultiplier = 0.14f;
    // 0 = unspawned
    // 1 = spawned
	public int state;
	/// <summary>
	/// Ten slots, made by InitImmediate and init; setValue compares against them, so valid indices
	/// are 0 to 9.
	/// </summary>
	public int[] values;
	public int health;
	public bool indestructable = false;
	/// <summary>
	/// Keeps the object at 1 health: a hit that would bring it to 0 or below sets health to 1, and
	/// later hits are ignored.
	/// </summary>
	public bool dontDestroy = false;
	
	[NonSerialized]
    public ArenaObject arenaObject;
	public GameObject storePreview;
	public bool hideStorePreviewObject;
	public Vector3 storePreviewDistance = new Vector3(0f, 0f, 7f);
	[NonSerialized]
	public int timeAlive = 0;
	
	// not for editor use
	[NonSerialized]
	public int itemID = -1;
	public int ownerID = -1;
	public int teamID = -1;
	[NonSerialized]
	public Dictionary<int, bool> registrationList;
	[NonSerialized]
	public static List<SpawnableObject> spawnables = new List<SpawnableObject>();

	private int[] registrationsAll;

	/// <summary>
	/// Linear scan of ClientScript.dynamicObjects for any live spawnable with this item id.
	/// </summary>
	public static bool isLoaded(int itemID) {
		SpawnableObject sObject = null;

		foreach(DynamicObject dObj in ClientScript.dynamicObjects) {
			if(dObj != null) {
				sObject = dObj.spawnable;
				if(sObject && sObject.itemID == itemID) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Scanning from the end, the first entry that is destroyed or has the same id is removed, and
	/// only that one because of the break. A same-id entry whose arena object is instantiated hands
	/// its settings to sp1, which also destroys its object; otherwise its object is destroyed. A -1
	/// id skips all of this.
	/// </summary>
	public static void addSpawnable(SpawnableObject sp1) {
		SpawnableObject sp2 = null;

		if(sp1.id != -1) {
			for(int i = spawnables.Count-1; i >= 0; i--) {
				sp2 = spawnables[i];
				if(!sp2|| sp2.id == sp1.id){

					if(sp2) {
						if(sp2.arenaObject && sp2.arenaObject.isInstantiated) 
							transferSettings(sp2, sp1, sp2.itemID, sp2.controllerScriptName);
						else
							UnityEngine.Object.Destroy(sp2.gameObject);
					}

					spawnables.RemoveAt(i);
					break;
				}
			}
		}

		spawnables.Add(sp1);

	}

	/// <summary>
	/// Walks backwards so RemoveAt does not skip entries. Every placeholder with this item id
	/// leaves the list, and destroyed entries are pruned on the way.
	/// </summary>
	public static void updateScene(int itemID, SpawnableObject spn) {
		SpawnableObject sp1 = null;
		SpawnableObject sp2 = null;
		DynamicObject dObject = null;
		// Taken from the prefab, so every replacement gets the same controller name.
		string controllerScriptName = spn.getOperableScriptName();
		
		for(var i = spawnables.Count-1; i >= 0; i--) {
			sp1 = spawnables[i];
			
			if(sp1 && sp1.itemID == itemID) {

				if(sp1.arenaObject)
				{
                    LogMgr.Log("initializing on server");
					sp1.arenaObject.initialize(controllerScriptName);
				}

				// An arena object that is not instantiated means the placeholder is simply
				// dropped, together with its arena object's local object when that is a different
				// object.
				if(sp1.arenaObject && !sp1.arenaObject.isInstantiated) {
					
					if(sp1.arenaObject.localObject != sp1) {
						UnityEngine.Object.Destroy(sp1.arenaObject.localObject.gameObject);
					}
					
					sp1.arenaObject.localObject = null;
					sp1.arenaObject = null;
                    UnityEngine.Object.Destroy(sp1.gameObject);

					LogMgr.LogWarning("initialize: destroyed placeholder");
				}
				else {
					
					try {
						// The prefab takes the placeholder's position and rotation; a failed
						// Instantiate is logged and nothing replaces the placeholder.
						sp2 = UnityEngine.Object.Instantiate(spn, sp1.transform.position, sp1.transform.rotation);
					}
					catch(Exception e) {
						LogMgr.LogWarning("Exception error while spawning: " + spn.itemID);
					}

					if(sp2) {

						// preserve ownership
						transferSettings(sp1, sp2, itemID, controllerScriptName);

						// link the dynamicObject to the new spawnable
						int id = sp2.id;
						if(id != -1) {
							// dynamicObjects is indexed by object id; pointing it at sp2 makes
							// later lookups find the new instance rather than the destroyed
							// placeholder.
							dObject = ClientScript.dynamicObjects[id];
							if(dObject != null)
								dObject.spawnable = sp2;
						}

						// adjust quality to match user setings
						GameSettingsController.updateObjectQuality(sp2.gameObject);
						// The false argument is passed to OnNetworkAwake receivers;
						// DontRequireReceiver means objects without one raise no error.
						sp2.SendMessage("OnNetworkAwake", false, SendMessageOptions.DontRequireReceiver);

					}
					
				}
				
				spawnables.RemoveAt(i);
			}
			else if(sp1 == null) {
				spawnables.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Moves everything from sp1 to sp2 and then destroys sp1. The arena object's previous local
	/// object is destroyed first, and the arena object then points at sp2.
	/// </summary>
	private static void transferSettings(SpawnableObject sp1, SpawnableObject sp2, int itemID, string controllerScriptName){
		OperableController operable1, operable2;

		ItemScript item;
           
		if(sp1.arenaObject) {
			
			if(sp1.arenaObject.localObject)
				UnityEngine.Object.Destroy(sp1.arenaObject.localObject.gameObject);

			// move ownership
			sp2.arenaObject = sp1.arenaObject;
			sp2.arenaObject.localObject = sp2;

			sp1.arenaObject = null;
		}
		
		sp2.id = sp1.id;
		sp2.itemID = sp1.itemID;
		sp2.state = sp1.state;
		sp2.values = sp1.values;
		sp2.timeAlive = sp1.timeAlive;
		sp2.tagName = sp1.tagName;
		sp2.teamID = sp1.teamID;
		sp2.ownerID = sp1.ownerID;
		sp2.controllerScriptName = controllerScriptName;

		// An exact type match, so a subclass of ObjectiveObject is neither copied nor added as an
		// objective here.
		if(sp2.GetType() == typeof(ObjectiveObject)) {
			((sp2 as ObjectiveObject).objectiveState) = (sp1 as ObjectiveObject).objectiveState;
			GameModeController.addObjective(sp2 as ObjectiveObject); 
		}
		
		// Stats are applied before health is copied, so the new object keeps sp1's current health
		// rather than a fresh value.
		item = InventoryController.theInstance.masterItemList[itemID];
		if(item.spawnableData != null)
			sp2.updateStats(item.spawnableData);

		sp2.health = sp1.health;
		
		// pass operable settings
		operable1 = sp1.GetComponent(typeof(OperableController)) as OperableController;
		operable2 = sp2.GetComponent(typeof(OperableController)) as OperableController;
		
		if(operable1 && operable2) {
			operable2.spawnable.id = operable1.spawnable.id;
			operable2.teamID = operable1.teamID;
			// Carrying this over keeps spawn protection as it was on the replaced vehicle.
			operable2.isInvincible = operable1.isInvincible;
			
			for(var i = 0; i < operable1.seats.Length; i++) {
                // Each occupant is seated at the same index. The player's object still hangs under
                // sp1's seat at that moment, so that seat becomes its former parent, which is
                // destroyed with sp1 below.
                if(operable1.seats[i].playerController){
				    var pController = operable1.seats[i].playerController;
				    operable1.seats[i].playerController.operable = null;
				    operable2.setOperable(pController, operable1.seats[i].index);
                }
			}
			
		}
		
		UnityEngine.Object.Destroy(sp1.gameObject);

	}
	
	/// <summary>
	/// Includes inactive renderers, since the search is run with true.
	/// </summary>
	public override void OnBuild() {
		foreach(var renderer in GetComponentsInChildren<Renderer>(true)) {
			if(renderer) renderer.useLightProbes = true;
		}
	}
	
	public override void Awake() {
		
		// Detached to the scene root, so the object's position no longer follows whatever it was
		// spawned under.
		transform.parent = null;
		
		// show the default prefab for storePreview if it hasn't been set
		if(!storePreview) storePreview = gameObject;
		
		// disable temporary placeholder if specified
		if(hideStorePreviewObject && storePreview) storePreview.SetActive(false);
		
		InitImmediate();
		
	}

	/// <summary>
	/// All the work is done at once; the returned enumerator is empty, so a caller that yields on
	/// it finishes immediately.
	/// </summary>
	public override IEnumerator Init () {
		InitImmediate();
		return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
	}

	/// <summary>
	/// Resets health, the values and the registrations, unlike init, which leaves health alone.
	/// </summary>
	public override void InitImmediate() {
		health = maxHealth;
		values = new int[10];

		ClearRegistrationList();
		
		CaptureTransformState();
	}
	
	/// <summary>
	/// A pooled object with an OperableController also empties its seats and restores spawn
	/// protection through OperableController.OnSpawn.
	/// </summary>
	public override void OnSpawn() {
		base.OnSpawn();
		OperableController operableController = GetComponent(typeof(OperableController)) as OperableController;
		if(operableController != null)
			operableController.OnSpawn();
	}
	
	/// <summary>
	/// Seated players are released before the object is pooled.
	/// </summary>
	public override void OnDespawn() {
		OperableController operableController = GetComponent(typeof(OperableController)) as OperableController;
		if(operableController != null)
			operableController.OnDespawn();
	}
	
	/// <summary>
	/// Only clients run per-frame updates through GameControllerScript.
	/// </summary>
	public override void OnEnable() {
		// Client machine...
		if (NetworkFunctions.network.isServer)
			return;
			
		GameControllerScript.registerUpdateableObject(this);
	}

	public override void OnDisable() {
		// Client machine...
		if (NetworkFunctions.network.isServer)
			return;
		
		GameControllerScript.unregisterUpdateableObject(this);
	}

	public override void DoUpdate() {
		// Skipped until the object has an id, and on a client until a game mode controller exists.
		if(id == -1 || (NetworkFunctions.network.isClient && GameControllerScript.gameModeController == null)) return;
		OnUpdate();
	}

	public override void DoLateUpdate() {}
	
	public override void OnDestroy() {
		
		// Client machine...
		if (!NetworkFunctions.network.isServer)
			GameControllerScript.unregisterUpdateableObject(this);
		
		if(!arenaObject) return;

		arenaObject = null;
	}
	
	public override void init() {
		values = new int[10];
		ClearRegistrationList();
	}

	public override void ClearRegistrationList() {
		if(registrationList == null) registrationList = new Dictionary<int, bool>();
		else registrationList.Clear();
	}

	/// <summary>
	/// Data that is not OperableData reaches the controller as null. Only maxHealth changes here;
	/// health keeps its value.
	/// </summary>
	public override void updateStats(SpawnableData data) {
        OperableController operableController = GetComponent(typeof(OperableController)) as OperableController;
        if (operableController != null) operableController.setOperableStats(data as OperableData);
		maxHealth = data.health;
	}
	
	public override void OnNetworkAwake() {}

	public override void OnUpdate() {}

	public override void OnPlayerRegistrationCleared() {}
	
	public override void OnDrawGUI() {}
	
	public override int GetID() {
		return id;
	}

	public override int GetHealth() {
		return health;
	}

	public override int GetMaxHealth() {
		return maxHealth;
	}

	/// <summary>
	/// An explicit controllerScriptName wins. Otherwise only these four exact behaviour types are
	/// named: a subclass, or no behaviour, gives an empty string.
	/// </summary>
	public override string getOperableScriptName() {
		string controllerScriptName;
		OperableController operable;

		// specified controllerScriptName overrides default operable behaviors
		if(this.controllerScriptName != string.Empty) controllerScriptName = this.controllerScriptName;
		else {

			operable = GetComponent(typeof(OperableController)) as OperableController;
			if(operable && operable.operableBehavior) {
				if(operable.operableBehavior.GetType() == typeof(VehicleController)) controllerScriptName = "VehicleController";
				else if(operable.operableBehavior.GetType() == typeof(HelicopterController)) controllerScriptName = "HelicopterController";
				else if(operable.operableBehavior.GetType() == typeof(AircraftController)) controllerScriptName = "AircraftController";
				else if(operable.operableBehavior.GetType() == typeof(StationaryController)) controllerScriptName = "StationaryController";
				else controllerScriptName = string.Empty;
			}
			else controllerScriptName = string.Empty;

		}

		return controllerScriptName;
	}

	/// <summary>
	/// Equal values send nothing. The field itself is not written here, so a caller reading state
	/// right after sees the old value.
	/// </summary>
	public override void setState(int value) {
	    if(state == value)
	        return;

		if(NetworkFunctions.network.isServer)
			NetworkFunctions.theInstance.setObjectState(id, value);
		else
			NetworkFunctions.network.RPC(GameNetworkCommand.setObjectState, RPCMode.Server, id, value);
	}

    public override void registerPlayer(int playerID) { registerPlayer (playerID, true); }

    /// <summary>
    /// On a client, a player with a delayed unregister still pending is not sent again; instead
    /// that unregister is cancelled by setting its id to -1, which unregisterPlayerDelayed checks.
    /// For example, with a 3 s delay started at t=10, calling this at t=11 for the same player
    /// keeps the player registered.
    /// </summary>
    public override void registerPlayer(int playerID, bool onlyRegisterIfAlive) {

        // A player already in the list is only logged and not sent again, unless a delayed unregister is pending for it.
        if(registrationList.ContainsKey(playerID) && (NetworkFunctions.network.isServer || Time.time >= delayedUnregisterTime || playerID != delayedUnregisterPlayerID)) LogMgr.LogWarning("Player already registered: " + playerID);
        else if(NetworkFunctions.network.isServer) NetworkFunctions.theInstance.registerPlayer(this.id, playerID, onlyRegisterIfAlive);
        else if ((Time.time >= delayedUnregisterTime) || playerID != delayedUnregisterPlayerID) {
            NetworkFunctions.network.RPC(GameNetworkCommand.registerPlayer, RPCMode.Server, id, playerID, onlyRegisterIfAlive);
        }
        else {
            LogMgr.LogWarning("Player already pending removal: " + playerID);
            delayedUnregisterPlayerID = -1;
        }
    }
	
	/// <summary>
	/// Resets the delayed-unregister bookkeeping; the local dictionary is not cleared here.
	/// </summary>
	public override void clearRegistrationList() {
		delayedUnregisterPlayerID = 0;
		delayedUnregisterTime = 0;
		
		if(NetworkFunctions.network.isServer) NetworkFunctions.theInstance.clearRegistrationList(this.id);
		else NetworkFunctions.network.RPC(GameNetworkCommand.clearRegistrationList, RPCMode.Server, id);
	}
	
	/// <summary>
	/// A client drops the player from its local list at once, before telling the server.
	/// </summary>
	public override void unregisterPlayer(int playerID) {
		
        if (!registrationList.ContainsKey(playerID)) return;
        if(NetworkFunctions.network.isServer) NetworkFunctions.theInstance.unregisterPlayer(this.id, playerID);
		else {
            registrationList.Remove(playerID);
			NetworkFunctions.network.RPC(GameNetworkCommand.unregisterPlayer, RPCMode.Server, id, playerID);
		}
	}

	// delayed unregister for the kill camera effect on the client to make sure we don't respawn while waiting for the server to return true on IsAlive()
	float delayedUnregisterTime;
	int delayedUnregisterPlayerID;
	/// <summary>
	/// The server unregisters immediately. A client waits until Time.time reaches the deadline,
	/// checking each frame for registerPlayer's cancel mark of -1. It then sends the RPC but leaves
	/// its local list unchanged.
	/// </summary>
	public override IEnumerator unregisterPlayerDelayed(int playerID, float delay) {
		if(NetworkFunctions.network.isServer) {
            if (!registrationList.ContainsKey(playerID)) yield break;
            NetworkFunctions.theInstance.unregisterPlayer(this.id, playerID);
			yield break;
		}
		else {
			delayedUnregisterTime = Time.time + delay;
			delayedUnregisterPlayerID = playerID;
			
			while(Time.time < delayedUnregisterTime) {
				yield return null;
				if(delayedUnregisterPlayerID == -1) {
					delayedUnregisterTime = 0;
					delayedUnregisterPlayerID = 0;
					yield break;
				}
			}
			
			NetworkFunctions.network.RPC(GameNetworkCommand.unregisterPlayer, RPCMode.Server, id, playerID);
			
		}
	}

	float nextRegistrationListUpdate;
	/// <summary>
	/// Returns null, not an empty array, when nobody is registered.
	/// </summary>
	public override int[] getRegistrationList() {
		if(registrationList == null || registrationList.Count == 0)
			return null;

		return registrationList.Keys.ToArray();

	}
	
	int[] registrationsBlue, registrationsRed;
	/// <summary>
	/// The server looks only at session 0. IDs past the end of the players array or in empty slots
	/// are left out: with 8 slots, a registered ID of 9 is skipped.
	/// </summary>
	public override int[] getRegistrationList(int teamID) {
		if(registrationList == null || registrationList.Count == 0) return null;
		
		// cull players that don't exist anymore
		Player[] players = null;
		if(NetworkFunctions.network.isServer) {
			GameSession session = ServerScript.gameSessions[0];
			if(session) players = session.players;
			else return null; 
		}
		else {
			players = ClientScript.players;
		}
		if(players == null) return null;
		
		int playerListLen = players.Length;
		int rlistLen = registrationList.Count;
		
		List<int> result = new List<int>(rlistLen);

		foreach(int playerID in registrationList.Keys) {
            if (playerID >= playerListLen || players[playerID] == null) continue;
            if (players[playerID].teamID == teamID)
                result.Add(playerID);
		}
		
		return result.ToArray();

	}

	public override int getRegistrationCount() { return registrationList.Count; }

	/// <summary>
	/// Counts as the array getter above filters, and returns 0 when there is no session or player
	/// list.
	/// </summary>
	public override int getRegistrationCount(int teamID) {
		// cull players that don't exist anymore
		Player[] players = null;
		if(NetworkFunctions.network.isServer) {
			GameSession session = ServerScript.gameSessions[0];
			if(session) players = session.players;
			else return 0;
		}
		else players = ClientScript.players;

		if(players == null) return 0;

		int result = 0;
		int playerListLen = players.Length;

		foreach(int playerID in registrationList.Keys) {
            if (playerID >= playerListLen || players[playerID] == null) continue;
			if(players[playerID].teamID == teamID) result++;
		}

		return result;
	}

	public override void setValue(int index, int value) {
		// already set. no need to transmit the rpc
		if(values[index] == value)
			return;
		
		if(NetworkFunctions.network.isServer)
			NetworkFunctions.theInstance.setObjectValue(this.id, index, value);
		else
			NetworkFunctions.network.RPC(GameNetworkCommand.setObjectValue, RPCMode.Server, id, index, value);
	}

	/// <summary>
	/// Unlike setValue, this has no shortcut for an unchanged value: every call reaches the server.
	/// </summary>
	public override void addValue(int index) {
		if(NetworkFunctions.network.isServer)
			NetworkFunctions.theInstance.addObjectValue(this.id, index);
		else
			NetworkFunctions.network.RPC(GameNetworkCommand.addObjectValue, RPCMode.Server, id, index);
	}

	public override void subtractValue(int index) {
		if(NetworkFunctions.network.isServer)
			NetworkFunctions.theInstance.subtractObjectValue(this.id, index);
		else
			NetworkFunctions.network.RPC(GameNetworkCommand.subtractObjectValue, RPCMode.Server, id, index);
	}
	
	/// <summary>
	/// Server only. Both the spawnable and its dynamic object get the new owner, and every player
	/// in session 0 is told; an unchanged owner sends nothing.
	/// </summary>
	public override void setOwner(int playerID) {
	    if(NetworkFunctions.network.isClient)
	        LogMgr.LogError("setOwner not allowed on client side. Please only call this function from the server.");
        else {
            GameSession session = ServerScript.gameSessions[0];
            if(session) {
                DynamicObject dynamicObject = null;
                dynamicObject = session.dynamicObjects.items[id];
                if(dynamicObject != null && dynamicObject.spawnable) {
                    if(dynamicObject.spawnable.ownerID != playerID) {
                        LogMgr.Log("setOwner of Obj " + id + " from " + dynamicObject.owner + " to " + playerID);
                        dynamicObject.spawnable.ownerID = playerID;
                        dynamicObject.owner = playerID;
                        foreach(Player player in session.players) {
                            if(player != null)
                                session.serverNetwork.RPC(GameNetworkCommand.setObjectOwner, player.networkPlayer, this.id, playerID);
                        }
                    }
                }
            }
        }
	}

	public override void setPosition(Vector3 v) {
        // Unity's Vector3 equality is approximate, so a position that differs only slightly sends
        // no update.
        if(transform.position == v)
            return;

		if(NetworkFunctions.network.isServer)
			NetworkFunctions.theInstance.setObjectPosition(this.id, v);
		else
			NetworkFunctions.network.RPC(GameNetworkCommand.setObjectPosition, RPCMode.Server, id, v);

	}

	public override void setRotation(Quaternion q) {
        if(transform.rotation == q)
            return;

		if(NetworkFunctions.network.isServer)
			NetworkFunctions.theInstance.setObjectRotation(this.id, q);
		else
			NetworkFunctions.network.RPC(GameNetworkCommand.setObjectRotation, RPCMode.Server, id, q);

	}

	/// <summary>
	/// Method 5 is infantry damage, which the multiplier below reduces.
	/// </summary>
	public override void applyDamage(int aDamage) {
		applyDamage(aDamage, 5); // 5 = Infantry
	}

	public override void applyDamage(int aDamage, int method) {
		
		if(id == -1 || indestructable || (dontDestroy && health == 1)) return;

		Player p1 = null, p2 = null;
		// In team games, damage to an object owned by another player on the local player's team is
		// dropped.
		if(ClientScript.teamCount != 0 && ownerID != -1 && ownerID != ClientScript.playerID) {
			p1 = ClientScript.players[ownerID];
			p2 = ClientScript.players[ClientScript.playerID];
			if(p1.teamID == p2.teamID) return;
		}

		// Uses the unscaled damage: with health 40 and aDamage 50 on a dontDestroy object, local
		// health becomes 1 before any scaling.
		if(dontDestroy && health - aDamage <= 0) {
			health = 1;
		}

		// non-penetrating rounds do less damage to infantry
		if(method == 5 || method == 6)
			aDamage = (int)(aDamage * infantryDamageMultiplier);

		// A hit counts only when the damage, after scaling, is over 2% of current health. At 1000
		// health, 100 infantry damage scales to 14, which is 1.4%, so no hit marker is shown.
		if(GameControllerScript.thePlayerController && method != -2 && !(((float)aDamage / health) <= 0.02f)) {
			ClientScript.matchStats.shotsHit++;
			GameControllerScript.thePlayerController.hitMarkerTime = Time.time;
		}
		
		// Health is not reduced here; the server receives the amount, this client's server id and
		// the dontDestroy flag.
		NetworkFunctions.network.RPC(GameNetworkCommand.applyObjectDamage, RPCMode.Server, id, aDamage, ClientScript.serverID, method, dontDestroy);
		
	}

	public override void destroyObject() {
		if(NetworkFunctions.network.isClient) {
			// A client may only ask for the destruction of an object it owns.
			if(ownerID == ClientScript.playerID) NetworkFunctions.network.RPC
				(GameNetworkCommand.destroyObject, RPCMode.Server, id, ClientScript.playerID,false);
			else LogMgr.LogError("destroyObject not allowed on client side. Please only call this function from the server.");
		}
		else {
			
			Player p;
			Player[] plist;

			GameSession session = ServerScript.gameSessions[0];

			// An id the session no longer holds does nothing. Otherwise the object leaves the
			// session, every player is told, and its game object is destroyed.
			DynamicObject dynamicObject = session.dynamicObjects.items[id];
			if(dynamicObject != null) {

                // piggyback respawn timer here since insta rep spawnables will never call OnDespawn()
                dynamicObject.respawnTimer = Time.time;

				session.dynamicObjects.remove(id);
				plist = session.players;
				foreach(Player p0 in plist) {
					p = p0;
					if(p != null) {
						NetworkFunctions.network.RPC(GameNetworkCommand.destroyObject, p.networkPlayer, id, -1, false);
					}
				}
				UnityEngine.Object.Destroy(dynamicObject.spawnable.gameObject);
			}

		}
	}

}
