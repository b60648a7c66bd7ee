/*
 * Routes game RPCs between a GameNetwork server and its clients. One singleton component registers
 * its methods with GameNetwork, and each handler branches on network.isServer or network.isClient.
 * On the server a handler usually checks the sender's index against ServerScript.players or a
 * session's dynamicObjects, updates the authoritative state, then relays a GameNetworkCommand to
 * every player of the session. The client copy of the handler applies that change to
 * ClientScript.players or ClientScript.dynamicObjects. Ping and throttle handlers keep a running
 * round-trip estimate per connection and pick a throttle mode from it. Damage, ownership,
 * registration, object values, seats, weapons, game mode states and objectives all follow this
 * check, update and broadcast pattern.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class NetworkFunctions : MonoBehaviour
{
    [System.NonSerialized]
    public static NetworkFunctions theInstance = null;
    [System.NonSerialized]
    public static GameNetwork network = null;
    [System.NonSerialized]
    public static int FPS = 0;

    public virtual void Awake()
    {
        // A duplicate destroys its whole GameObject, not just this component, so only the first
        // instance registers handlers.
        if (theInstance != null)
            Destroy(this.gameObject);
        else
        {
            theInstance = this;
            network = (GameNetwork)GetComponent(typeof(GameNetwork));

            // Registration comes last, so theInstance and network are already set by the time
            // GameNetwork holds these methods.
            network.RegisterNetworkMethods(this);
        }
    }

    /// <summary>
    /// Has no [RPC] attribute. A client only turns compression on for itself. The server turns on
    /// delta compression for that player's connection and sends SET_COMPRESSION back to that player
    /// alone, and it ignores ids that are out of range or empty.
    /// </summary>
    public virtual void SetCompression(int playerServerID)
    {
        if (network.isClient)
            network.SetCompression(true);
        else if (network.isServer)
        {
            // This guard recurs throughout: an index at or past ServerScript.players.Length, or a
            // negative one, ends the call silently.
            if ((playerServerID >= ServerScript.players.Length || playerServerID < 0))
            {
                return;
            }

            var player = ServerScript.players[playerServerID];
            if (player != null)
            {
                player.networkPlayer.useDeltaCompression = true;
                network.RPC(GameNetworkCommand.SET_COMPRESSION, player.networkPlayer, playerServerID);
            }
        }
    }


    [RPC]
    public virtual void SetNetworkVersion(int networkVersion)
    {

        // Only clients act on this call. A stored version above 0 turns on the adaptive throttling
        // in pingServer.
        if (network.isClient)
        {
            GameNetwork.networkVersion = networkVersion;

            // A non-legacy connection starts at HIGH and reports that to the server at once. A
            // LegacyNetworkConnection keeps its current mode until pingServer picks one.
            if (network.ConnectionType != typeof(LegacyNetworkConnection))
            {
                network.localThrottleMode = NetworkThrottleMode.HIGH;
                network.RPC(GameNetworkCommand.THROTTLE_CONNECTION,RPCMode.Server, ClientScript.serverID, (int)network.localThrottleMode);
            }
        }
    }

    /// <summary>
    /// The server answers each ping with PING, which carries the player's id and the same time
    /// value. A client receiving it measures Time.time minus that value. The server also uses the
    /// gap between pings to spot clients that have stalled.
    /// </summary>
    [RPC]
    public virtual void pingServer(int playerServerID, float time)
    {
        if (network.isClient)
        {
            // The first sample is stored as it is, and later samples are averaged with the old
            // estimate at weight 0.5. Example: a stored 200 ms and a new 400 ms sample give 300
            // ms. A stored 0 makes the next sample replace the estimate instead of blending with
            // it.
            if (network.connections[0].ping == 0)
                network.connections[0].ping = (int)((Time.time - time) * 1000);
            else
                network.connections[0].ping = (int)Mathf.Lerp(network.connections[0].ping, (Time.time - time) * 1000, 0.5f);

            if (GameNetwork.networkVersion > 0)
            {
                int ping = network.connections[0].ping;

                // FPS sets the base mode: FPS 30 gives NONE and FPS 10 gives LOW. Ping then
                // overrides it: above 500 ms gives LOW, above 1000 ms HIGH and above 2000 ms
                // INSANE. Example: 1200 ms yields HIGH whatever the FPS.
                NetworkThrottleMode lastThrottleMode = FPS > 15 ? NetworkThrottleMode.NONE : NetworkThrottleMode.LOW;

                if (ping > 2000)
                    lastThrottleMode = NetworkThrottleMode.INSANE;
                else if (ping > 1000)
                    lastThrottleMode = NetworkThrottleMode.HIGH;
                else if (ping > 500)
                    lastThrottleMode = NetworkThrottleMode.LOW;

                // The mode is sent only when it changes, so steady conditions produce no
                // THROTTLE_CONNECTION traffic.
                if (network.localThrottleMode != lastThrottleMode)
                {
                    network.localThrottleMode = lastThrottleMode;
                    network.RPC(GameNetworkCommand.THROTTLE_CONNECTION, RPCMode.Server, ClientScript.serverID, (int)network.localThrottleMode);
                }
            }
        }
        else if (network.isServer)
        {
            // Server side: the sender's id selects the Player whose stored ping times are checked
            // and updated.
            Player player = null;
            if (playerServerID >= ServerScript.players.Length || playerServerID < 0)
            {
                return;
            }

            player = ServerScript.players[playerServerID];

            if (player != null)
            {
                // This is the stall allowed before a disconnect, in seconds. It is 3 for NONE, 2.5
                // for LOW, 2 for HIGH and 1.5 for INSANE. A legacy socket gets a flat 8, which
                // replaces the throttle adjustment.
                float clientPingTimeOut = 3f;

                //Adapt timeout based on throttle
                if (player.networkPlayer.throttleMode == NetworkThrottleMode.LOW)
                    clientPingTimeOut -= 0.5f;
                else if (player.networkPlayer.throttleMode == NetworkThrottleMode.HIGH)
                    clientPingTimeOut -= 1;
                else if (player.networkPlayer.throttleMode == NetworkThrottleMode.INSANE)
                    clientPingTimeOut -= 1.5f;

                if (player.networkPlayer.socket != null && player.networkPlayer.socket.GetType() == typeof(LegacyNetworkConnection))
                {
                    clientPingTimeOut = 8f;
                }

                // The echo goes out before the timeout check, so a player who is about to be
                // disconnected still gets this reply.
                network.RPC(GameNetworkCommand.PING, player.networkPlayer, player.id, time);

                // Skipped until an earlier ping has been stored, with both times above 0. The
                // check subtracts the elapsed time the client reports from the elapsed time the
                // server saw. Example: server receipts at 100 s and 104 s give 4; client times 50
                // and 51 give 1; the 3 s difference meets a 3 s limit and disconnects the player.
                if (player.clientTime > 0 && player.timePassed > 0)
                {
                    if ((Time.time - player.clientTime) - (time - player.timePassed) >= clientPingTimeOut)
                    {
                        //Timeout
                        ServerScript.disconnectPlayer(player);
                    }
                }

                // Stored after the check, so the next ping is measured against this one. These two
                // fields are the only state the timeout check uses.
                player.clientTime = Time.time;
                player.timePassed = time;
            }
        }
    }

    [RPC]
    public virtual void throttleConnection(int playerServerID, int mode)
    {
        // Acts only on the server. The int is cast straight to NetworkThrottleMode, matching the
        // localThrottleMode value that clients send in pingServer and SetNetworkVersion.
        if (network.isClient) return;

        if (network.isServer)
        {
            if ((playerServerID >= ServerScript.players.Length || playerServerID < 0))
            {
                return;
            }

            var player = ServerScript.players[playerServerID];

            network.ThrottleUser(player.networkPlayer, (NetworkThrottleMode)mode);
        }
    }

    [RPC]
    public virtual void kickAntiHack(DataPointType type)
    {
        // Forwards the data point type to MSConnectionClientSide's singleton, with no server or
        // client branching here.
        MSConnectionClientSide.theInstance.kickAntiHack(type);
    }

    [RPC]
    public virtual void enterSpawnProtection(int serverID, float duration)
    {
        Player player = null;
        OperableController vc;

        Player[] players;

        // Server only. The player's controller decides through allowEnterSpawnProtection whether
        // protection may start. If it may, the player becomes invincible for duration seconds and
        // SPAWN_PROTECTION_ENTER goes to every non-empty slot of ServerScript.players, not just
        // one session.
        if (network.isServer)
        {
            if ((serverID >= ServerScript.players.Length || serverID < 0))
            {
                return;
            }

            player = ServerScript.players[serverID];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

            // A refusal here means no invincibility and no broadcast.
            if (!player.networkPlayerController.thePlayerController.allowEnterSpawnProtection())
                return;

            player.networkPlayerController.thePlayerController.setInvincible(duration);

            vc = player.networkPlayerController.thePlayerController.operable;

            players = null;

            players = ServerScript.players;

            foreach (Player up in players)
            {
                if (up != null)
                    network.RPC(GameNetworkCommand.SPAWN_PROTECTION_ENTER, up.networkPlayer, player.id, duration);
            }
        }
    }

    [RPC]
    public virtual void exitSpawnProtection(int serverID, float delay)
    {
        Player player = null;
        OperableController vc;

        Player[] players;

        // The server ends protection after delay and tells every connected player. If the player
        // is operating something, it also sends SET_OPERABLE_INVUL with false for that operable's
        // spawnable id. Clients only apply the exit to their own copy of the player.
        if (network.isServer)
        {
            if ((serverID >= ServerScript.players.Length || serverID < 0))
            {
                return;
            }

            player = ServerScript.players[serverID];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

            player.networkPlayerController.thePlayerController.exitSpawnProtection(delay);

            vc = player.networkPlayerController.thePlayerController.operable;

            players = null;

            players = ServerScript.players;

            foreach (Player up in players)
            {
                if (up != null)
                {
                    network.RPC(GameNetworkCommand.SPAWN_PROTECTION_EXIT, up.networkPlayer, player.id, delay);

                    // The operable is looked up once before the loop, so each recipient gets both
                    // messages in the same order.
                    if (vc != null)
                    {
                        network.RPC(GameNetworkCommand.SET_OPERABLE_INVUL, up.networkPlayer, vc.spawnable.id, false);
                    }
                }
            }
        }
        else
        {
            // Client branch: the same bounds and null guards, but against ClientScript.players.
            if ((serverID >= ClientScript.players.Length || serverID < 0))
            {
                return;
            }

            player = ClientScript.players[serverID];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

            player.networkPlayerController.thePlayerController.exitSpawnProtection(delay);
        }
    }

    [RPC]
    public virtual void displaySpawnProtectionMessage()
    {
        // HUD notice shown only on clients, printed in yellow with text looked up through Language
        // under HUD.
        if (network.isServer)
            return;

        GameControllerScript.printMessage(Language.getText("HUD", "Spawn Protection: Can't damage target!"), Color.yellow);
    }

    [RPC]
    public virtual void setPlayerInvincible(int id, float timeRemaining)
    {
        // Acts only on clients: the remaining time is applied to the local copy of player id.
        if (network.isServer) return;

        Player player = null;

        if ((id >= ClientScript.players.Length || id < 0))
        {
            return;
        }

        player = ClientScript.players[id];

        if (player == null || player.networkPlayerController == null)
        {
            return;
        }

        player.networkPlayerController.thePlayerController.setInvincible(timeRemaining);
    }

    [RPC]
    public virtual void setOperableInvincible(int id, bool value)
    {
        // Acts only on clients. The flag is stored on the object's OperableController, the same
        // flag the server damage path checks when an operable has nobody aboard.
        if (network.isServer) return;
        DynamicObject dynamicObject = null;
        OperableController vc = null;

        if (id >= ClientScript.dynamicObjects.Length)
            LogMgr.LogWarning("setOperableInvincible; Invalid object id: " + id);
        else
        {
            dynamicObject = ClientScript.dynamicObjects[id];

            if (dynamicObject != null && dynamicObject.spawnable)
            {
                vc = (OperableController)dynamicObject.spawnable.GetComponent(typeof(OperableController));

                if (vc)
                    vc.isInvincible = value;
            }
        }
    }

    [RPC]
    public virtual void applyObjectDamageUnoccupied(int id, int aDamage, int attackerServerID, int method, bool dontDestroy, UnityEngine.NetworkMessageInfo info)
    {
        // Passes the call on unchanged, so objects with nobody aboard take exactly the same damage
        // path.
        applyObjectDamage(id, aDamage, attackerServerID, method, dontDestroy, info);
    }

    /// <summary>
    /// Variant that takes GameNetworkMessageInfo instead of Unity's NetworkMessageInfo. It has no
    /// [RPC] attribute and delegates to applyObjectDamage_v2.
    /// </summary>
    public virtual void applyObjectDamageUnoccupied_v2(int id, int aDamage, int attackerServerID, int method, bool dontDestroy, GameNetworkMessageInfo info)
    {
        applyObjectDamage_v2(id, aDamage, attackerServerID, method, dontDestroy, info);
    }

    [RPC]
    public virtual void applyObjectDamage(int id, int aDamage, int attackerServerID, int method, bool dontDestroy, NetworkMessageInfo info)
    {
        // The share flag is fixed to false, so plain damage never sends SHARE_OBJECT_DAMAGE.
        applyObjectDamage_share(id, aDamage, attackerServerID, method, dontDestroy, false, info);
    }

    public virtual void applyObjectDamage_v2(int id, int aDamage, int attackerServerID, int method, bool dontDestroy, GameNetworkMessageInfo info)
    {
        applyObjectDamage_share_v2(id, aDamage, attackerServerID, method, dontDestroy, false, info);
    }

    [RPC]
    public virtual void applyObjectDamage_share(int id, int aDamage, int attackerServerID, int method, bool dontDestroy, bool shareDamageWithAttacker, NetworkMessageInfo info)
    {
        // Both _share entry points end in the same private routine. The legacy timestamp is cast
        // to float here, while the v2 timestamp is passed without a cast.
        m_applyObjectDamage_share(id, aDamage, attackerServerID, method, dontDestroy, shareDamageWithAttacker,(float)info.timestamp);
    }

    public virtual void applyObjectDamage_share_v2(int id, int aDamage, int attackerServerID, int method, bool dontDestroy, bool shareDamageWithAttacker, GameNetworkMessageInfo info)
    {
        m_applyObjectDamage_share(id, aDamage, attackerServerID, method, dontDestroy, shareDamageWithAttacker,info.timestamp);
    }

    /// <summary>
    /// On the server this checks the damaging player and the object id, may replace and scale the
    /// damage, and refuses damage to spawn-protected occupants. It then subtracts the damage,
    /// notifies clients and, at zero health, removes and destroys the object. A client applies the
    /// damage the server already decided, shows hit feedback to the local operator and sends
    /// OnDamaged.
    /// </summary>
    private void m_applyObjectDamage_share(int id, int aDamage, int attackerServerID, int method, bool dontDestroy, bool shareDamageWithAttacker, float timestamp)
    {
		Player[] players = null;
		Player apl = null;
		Player attacker = null;
		OperableController vc = null;

        if (network.isServer)
        {
            if (attackerServerID >= ServerScript.players.Length || attackerServerID < 0)
            {
                return;
            }

            attacker = ServerScript.players[attackerServerID];

            if (attacker == null || attacker.networkPlayerController == null)
            {
                return;
            }

            // The session comes from the damaging player's sessionID, unlike most handlers here,
            // which always use session 0. The object id is checked against that session's item
            // table.
            GameSession gameSession = ServerScript.gameSessions[attacker.sessionID];
            if (gameSession == null || id < 0 || id >= gameSession.dynamicObjects.items.Length)
            {
                return;
            }

            int rDamage = aDamage;

            // For method codes outside this listed set, the incoming damage is not taken as given.
            // The codes are compared here only as raw numbers.
            if (   !(method == -2
                || method == -1
                || method == 0
                || method == 1
                || method == 2
                || method == 3
                || method == 4
                || method == 9 ) )
            {
                // On foot, with no operable, the damage becomes the equipped weapon's
                // stats_damage. An empty slot falls back to the class default from getWeaponSlot,
                // and demolitions weapons keep the incoming value. aDamage is overwritten too, so
                // targets that are not operables take the weapon value.
                if (attacker.networkPlayerController != null
                    && attacker.networkPlayerController.thePlayerController.operable == null)
                {
                    int slot = attacker.networkPlayerController.weaponSlot;
                    InventoryItem item = attacker.equipedItems[slot];

                    if (item == null)
                    {
                        item = InventoryController.itemList[InventoryController.getWeaponSlot(0, attacker.infantryClass, slot)];
                    }
                    else
                        item = InventoryController.itemList[item.id];

                    if (item != null && item.weaponType != (int)ItemWeaponType.Demolitions)
                    {
                        rDamage = item.stats_damage;
                        aDamage = rDamage;
                    }
                }

                // Small hits shrink to a twentieth, truncated: 40 becomes 2, 19 becomes 0, and 60
                // stays 60. Only operables use this reduced rDamage; other targets are reset to
                // aDamage below.
                if (rDamage <= 50)
                    rDamage = (int)(rDamage / 20.0f);
            }


            DynamicObject sobj = gameSession.dynamicObjects.items[id];
            if (sobj != null)
            {
                vc = (OperableController)sobj.spawnable.GetComponent(typeof(OperableController));

                // Damage is refused with SPAWN_PROTECTION_FAIL, sent only to the damaging player,
                // when the protected occupant is invincible and is not the one dealing the damage.
                // The occupant is the driver or, with no driver, the first player aboard. An empty
                // operable is refused only when its own isInvincible flag is set.
                if (vc != null)
                {
                    PlayerController driver = vc.getDriver();
                    if (driver != null)
                    {
                        if (driver.isInvincible())
                            if (attacker.networkPlayerController == null || attacker.networkPlayerController.thePlayerController != driver)
                            {
                                network.RPC(GameNetworkCommand.SPAWN_PROTECTION_FAIL, attacker.networkPlayer);
                                return;
                            }
                    }
                    else
                    {
                        PlayerController player = vc.getFirstPlayer();

                        if (player != null)
                        {
                            if (player.isInvincible())
                                if (attacker.networkPlayerController == null || attacker.networkPlayerController.thePlayerController != player)
                                {
                                    network.RPC(GameNetworkCommand.SPAWN_PROTECTION_FAIL, attacker.networkPlayer);
                                    return;
                                }
                        }
                        else
                        if (vc.isInvincible)
                        {
                            network.RPC(GameNetworkCommand.SPAWN_PROTECTION_FAIL, attacker.networkPlayer);
                            return;
                        }
                    }
                }

                if (!vc)
                    rDamage = aDamage;

                // Health may go negative here; the overkill is worked out from that value further
                // down.
                sobj.health = sobj.health - rDamage;

                // dontDestroy floors health at 1, so such damage can weaken an object but never
                // reaches the destruction block.
                if (dontDestroy && sobj.health <= 0)
                    sobj.health = 1;

                if (vc)
                {
                    vc.setHealth(sobj.health);

                    // While the operable is still alive with someone aboard, the first player's
                    // client gets SERVER_OBJ_DAM. The damaging player is credited, and with the
                    // share flag set also gets SHARE_OBJECT_DAMAGE. An empty operable sends
                    // SERVER_OBJ_DAM_ANAL to the whole session instead.
                    if (sobj.health > 0)
                    {
						PlayerController player = vc.getFirstPlayer();

                        if (player)
                        {
                            // The occupant's Player entry is found by playerID in the session. A
                            // missing entry only skips that notice, not the credit below.
                            apl = gameSession.players[player.networkPlayerScript.playerID];

                            if (!dontDestroy)
                                attacker.addDamageDone(rDamage, timestamp);
                            attacker.addStats(PlayerStatType.VehiclePointsEarned, rDamage);

                            if (apl != null)
                                network.RPC(GameNetworkCommand.SERVER_OBJ_DAM, apl.networkPlayer, id, rDamage, attacker.id, method, dontDestroy);

                            if(shareDamageWithAttacker && attacker!=null)
                                network.RPC(GameNetworkCommand.SHARE_OBJECT_DAMAGE, attacker.networkPlayer, id, rDamage, attacker.id, method);
                        }
                        else
                        {
                            players = gameSession.players;

                            foreach (Player pl in players)
                            {
                                apl = pl;

                                if (apl != null)
                                    network.RPC(GameNetworkCommand.SERVER_OBJ_DAM_ANAL, apl.networkPlayer, id, rDamage, attacker.id, method, dontDestroy);
                            }
                        }
                    }
                }
                else
                {
                    // Targets that are not operables also keep health on the spawnable, and every
                    // session player receives SERVER_OBJ_DAM while they survive.
                    sobj.spawnable.health = sobj.health;
                    if (sobj.health > 0)
                    {
                        players = gameSession.players;

                        foreach (Player pl in players)
                        {
                            apl = pl;

                            if (apl != null)
                                network.RPC(GameNetworkCommand.SERVER_OBJ_DAM, apl.networkPlayer, id, rDamage, attacker.id, method, dontDestroy);
                        }
                    }
                }


                // The credit on destruction leaves out overkill. Health is zero or below here, so
                // health 30 hit for 50 ends at -20 and credits 50 + (-20) = 30.
                if (sobj.health <= 0)
                {
                    if (!dontDestroy)
                        attacker.addDamageDone(rDamage + sobj.health,timestamp);

                    // The respawn time is stamped before the object leaves the session table.
                    // OnDeath_Server runs before clients hear SERVER_OBJ_DESTROY, and the
                    // GameObject is destroyed last, after every step that reads the spawnable.
                    sobj.respawnTimer = Time.time;

                    gameSession.dynamicObjects.remove(id);

                    AttackerInfo attackerInfo = new AttackerInfo(attacker.id, method, gameSession.id);

                    if (vc)
                        vc.OnDeath_Server(attackerInfo);

                    players = gameSession.players;

                    foreach (Player tmp in players)
                    {
                        apl = tmp;

                        if (apl != null)
                            network.RPC(GameNetworkCommand.SERVER_OBJ_DESTROY, apl.networkPlayer, id, attacker.id, false);
                    }

                    Destroy(sobj.spawnable.gameObject);
                }

            }
        }
        else
        {
			// Client branch: the server has already checked and scaled the damage, so aDamage is
			// applied directly to the spawnable and copied back. dontDestroy floors health at 1
			// here too.
			DynamicObject sobj = ClientScript.dynamicObjects[id];
			if (sobj != null && sobj.spawnable)
			{
                sobj.spawnable.health = sobj.spawnable.health - aDamage;
                if (dontDestroy && sobj.spawnable.health <= 0)
                    sobj.spawnable.health = 1;
                sobj.health = sobj.spawnable.health;

                vc = (OperableController)sobj.spawnable.GetComponent(typeof(OperableController));
                // Hit feedback only when the local player operates this object. The camera effect
                // scales with the share of max health lost, so 25 of 100 gives 0.25. A direction
                // marker points at the damaging player's character.
                if (vc && GameControllerScript.thePlayerController && GameControllerScript.thePlayerController.operable == vc)
                {
                    //Temp Driver hit effect
                    CameraControllerScript.theInstance.doHitEffect(1f * aDamage / sobj.spawnable.maxHealth);
                    attacker = ClientScript.players[attackerServerID];
                    if (attacker == null || attacker.networkPlayerController == null)
                    {
                        // Returning here also skips the OnDamaged message sent below.
                        return;
                    }
                    GameControllerScript.theHudController.addHitDirectionIndicator(attacker.networkPlayerController.theCharacterTransform.position);
                }

                //Start effect
                sobj.spawnable.SendMessage("OnDamaged", attackerServerID, SendMessageOptions.DontRequireReceiver);
			}
        }
    }

    [RPC]
    public virtual void shareObjectDamage(int id, int aDamage, int attacker, int method)
    {
        // Shows damage only to the local player named as its source, and never for method codes 5
        // or 6. The number is capped at remaining health, so 50 against 30 health shows 30. It
        // appears 1.8 units above the operable's origin, in the operable's local space.
        DynamicObject sobj = ClientScript.dynamicObjects[id];
        if (sobj != null && sobj.spawnable)
        {
            OperableController vc = (OperableController)sobj.spawnable.GetComponent(typeof(OperableController));
            if (vc && attacker == ClientScript.playerID && method != 5 && method != 6)
            {
                HUDController.AddDamageDisplay(vc.theTransform, vc.theTransform.InverseTransformPoint(vc.theTransform.position + new Vector3(0f, 1.8f, 0f)), Mathf.Min(aDamage, sobj.spawnable.health), Color.white);
                // The last argument is true while any seat is taken.
                HUDController.AddHealthBar(vc.theTransform, sobj.spawnable, vc.bounds, vc.seatsTaken > 0);
            }
        }
    }

    [RPC]
    public virtual void destroyObject(int id, int attackerID, bool dontDestroy)
    {
        DynamicObject sobj = null;

        // The server always looks in session 0 and acts only when the requesting id equals the
        // object's owner, so only the owner can remove an object this way. dontDestroy is passed
        // on to clients with SERVER_OBJ_DESTROY.
        if (network.isServer)
        {
            Player[] players = null;
            GameSession gameSession = ServerScript.gameSessions[0];
            sobj = gameSession.dynamicObjects.items[id];

            if (sobj!=null&&attackerID == sobj.owner)
            {
                sobj.respawnTimer = Time.time;

                gameSession.dynamicObjects.remove(id);

                players = gameSession.players;

                foreach (Player apl in players)
                {
                    if (apl != null)
                        network.RPC(GameNetworkCommand.SERVER_OBJ_DESTROY, apl.networkPlayer, id, attackerID, dontDestroy);
                }

                // The GameObject is destroyed after the broadcast, once nothing further reads the
                // spawnable.
                Destroy(sobj.spawnable.gameObject);
            }

        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];
                if (sobj != null)
                {
                    // Health is zeroed and the slot cleared before any message goes out, so
                    // ClientScript.dynamicObjects no longer holds this id while OnDeath runs.
                    sobj.health = 0;

                    ClientScript.dynamicObjects[id] = null;

                    if (sobj.spawnable != null)
                    {
                        // An exception from clearing arenaObject or from OnDeath is logged and
                        // swallowed, so Despawn still runs. With dontDestroy the object only
                        // leaves the table; it gets no OnDeath and no Despawn.
                        try
                        {
                            if (sobj.spawnable.arenaObject != null)
                            {
                                sobj.spawnable.arenaObject.isInstantiated = false;
                            }

                            if (!dontDestroy)
                            {
                                sobj.spawnable.gameObject.SetActive(true);
                                sobj.spawnable.SendMessage("OnDeath", attackerID);
                            }
                        }
                        catch (System.Exception)
                        {
                            LogMgr.LogWarning("Failed to send OnDeath to object id:" + id);
                        }

                        if (!dontDestroy)
                            sobj.spawnable.Despawn();
                    }
                }
            }
        }
    }

    [RPC]
    public virtual void setOwner(int id,int playerID)
    {
        DynamicObject sobj = null;

        // Acts only on clients. The owner is written to both the DynamicObject and its spawnable
        // so the two stay equal, and OnOwnerChanged lets components react.
        if (network.isClient)
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("setOwner; Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];
                if (sobj != null)
                {
                    LogMgr.Log("setOwner of Obj " + id + " from " + sobj.owner + " to " + playerID);
                    sobj.owner = playerID;
                    sobj.spawnable.ownerID = playerID;

                    sobj.spawnable.SendMessage("OnOwnerChanged", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    [RPC]
    public virtual void wakeObject(int id)
    {
        DynamicObject sobj = null;

        // Acts only on clients. An object with an itemID first downloads that item from the master
        // list. Objects built from the generic spawnable or generic objective are only added
        // through SpawnableObject.addSpawnable and get no stats or OnNetworkAwake. The rest take
        // the item's spawnableData, if any, then get OnNetworkAwake with false.
        if (network.isClient)
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("wakeObject; Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];
                if (sobj != null)
                {
                    ItemScript item = null;

                    if (sobj.spawnable.itemID != -1)
                        item = InventoryController.theInstance.masterItemList[sobj.spawnable.itemID];

                    if (item)
                        InventoryController.theInstance.downloadItem(item.getInventoryItem());

                    if (item && ((item.spawnable == InventoryController.theInstance.genericSpawnable)
                        || item.spawnable == InventoryController.theInstance.genericObjective))
                    {
                        SpawnableObject.addSpawnable(sobj.spawnable);
                        return;
                    }

                    if (item && item.spawnableData != null)
                        sobj.spawnable.updateStats(item.spawnableData);

                    sobj.spawnable.SendMessage("OnNetworkAwake", false, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    [RPC]
    public virtual void registerPlayer(int id, int playerID, bool onlyRegisterIfAlive)
    {
        DynamicObject sobj = null;


        // The server marks playerID in the object's registrationList and relays SERVER_REG to
        // session 0. With onlyRegisterIfAlive set, the player must fall within the session array,
        // be present and have damage above 0. Without it, the mark is made unconditionally.
        if(network.isServer)
        {
            GameSession gameSession = ServerScript.gameSessions[0];

            if(gameSession)
            {
                sobj = gameSession.dynamicObjects.items[id];

                if(sobj != null && sobj.spawnable)
                {
                    Player[] players = gameSession.players;

                    if(!onlyRegisterIfAlive || playerID < players.Length)
                    {
                        Player player = null;

                        player = players[playerID];

                        if (!onlyRegisterIfAlive || player != null && player.damage > 0)
                        {
                            sobj.spawnable.registrationList[playerID] = true;

                            foreach (Player sessionPlayer in players)
                            {
                                player = sessionPlayer;

                                if (player != null)
                                    network.RPC(GameNetworkCommand.SERVER_REG, player.networkPlayer, id, playerID, onlyRegisterIfAlive);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("registerPlayer; Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];
                if (sobj != null)
                {
                    // The client sets the entry directly; the relayed onlyRegisterIfAlive flag
                    // plays no part on this side.
                    sobj.spawnable.registrationList[playerID] = true;
                    sobj.spawnable.SendMessage("OnPlayerRegistered",playerID, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    [RPC]
    public virtual void clearRegistrationList(int id)
    {
        DynamicObject sobj = null;

        if(network.isServer)
        {
			GameSession gameSession = ServerScript.gameSessions[0];

            if (gameSession != null)
            {
                sobj = gameSession.dynamicObjects.items[id];

                if (sobj != null && sobj.spawnable)
                {
                    // The server clears the list and tells every session player. The client clears
                    // its list, then calls OnPlayerRegistrationCleared directly rather than
                    // through SendMessage.
                    sobj.spawnable.ClearRegistrationList();

                    Player[] players = gameSession.players;

                    for (int i = 0, c = players.GetLength(0); i < c; ++i)
                    {
                        Player player = players[i];
                        if (player != null)
                            network.RPC(GameNetworkCommand.SERVER_CLEAR_REG, player.networkPlayer, id);
                    }
                }
            }
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("clearRegistrationList; Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];
                if (sobj != null)
                {
                    sobj.spawnable.ClearRegistrationList();
                    sobj.spawnable.OnPlayerRegistrationCleared();
                    LogMgr.Log("clearRegistrationList() Called on " + id);
                }
            }
        }
    }

    [RPC]
    public virtual void unregisterPlayer(int id, int playerID)
    {
        DynamicObject sobj = null;

        if (network.isServer)
        {
            GameSession gameSession = ServerScript.gameSessions[0];

            if (gameSession != null)
            {
                sobj = gameSession.dynamicObjects.items[id];

                if (sobj != null && sobj.spawnable != null)
                {
                    // The server relays SERVER_UNREG to every session player after the removal.
                    sobj.spawnable.registrationList.Remove(playerID);

                    Player[] players = gameSession.players;

                    for (int i = 0, c = players.GetLength(0); i < c; ++i)
                    {
                        Player player = players[i];
                        if (player != null)
                        network.RPC(GameNetworkCommand.SERVER_UNREG, player.networkPlayer, id, playerID);
                    }
                }
            }
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("unregisterPlayer; Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];

                if (sobj != null)
                {
                    // The client sends OnPlayerUnregistered even when the player was not in the
                    // list.
                    if(sobj.spawnable.registrationList.ContainsKey(playerID))
                    sobj.spawnable.registrationList.Remove(playerID);
                    sobj.spawnable.SendMessage("OnPlayerUnregistered", playerID, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    [RPC]
    public virtual void setObjectState(int id, int state)
    {
        // -1 stands for no object and is ignored on both sides.
        if(id==-1)
            return;

        DynamicObject sobj = null;

        if(network.isServer)
        {
			GameSession gameSession = ServerScript.gameSessions[0];

            if(gameSession && id<gameSession.dynamicObjects.items.Length)
            {
				sobj = gameSession.dynamicObjects.items[id];

                // Only a real change is stored and broadcast, so sending the current state again
                // costs no traffic.
                if(sobj!=null&&sobj.spawnable&&sobj.spawnable.state!=state)
                {

                    sobj.spawnable.state = state;
					Player[] players = gameSession.players;

                    for (int i = 0, c = players.GetLength(0); i < c; ++i)
                    {
                        Player player = players[i];
                        if (player != null)
                            network.RPC(GameNetworkCommand.SET_OBJECT_STATE, player.networkPlayer, id, state);
                    }
                }
            }
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("setObjectState; Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];
                if (sobj != null)
                {
                    // Clients overwrite the state without comparing and notify through
                    // OnStateChanged.
                    sobj.spawnable.state = state;
                    sobj.spawnable.SendMessage("OnStateChanged", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    [RPC]
    public virtual void setObjectValue(int id, int index, int value)
    {
        DynamicObject sobj = null;

        if (network.isServer)
        {
			GameSession gameSession = ServerScript.gameSessions[0];

            if (gameSession && id < gameSession.dynamicObjects.items.Length)
            {
				sobj = gameSession.dynamicObjects.items[id];

                // Same change-only rule as setObjectState, applied per index of the spawnable's
                // values array.
                if (sobj != null && sobj.spawnable && sobj.spawnable.values[index]!=value)
                {

                    sobj.spawnable.values[index] = value;
					Player[] players = gameSession.players;

                    for (int i = 0, c = players.GetLength(0); i < c; ++i)
                    {
                        Player player = players[i];
                        if (player != null)
                            network.RPC(GameNetworkCommand.SET_OBJECT_VALUE, player.networkPlayer, id, index, value);
                    }
                }
            }
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("setObjectValue; Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];
                if (sobj != null)
                {
                    // The client overwrites the slot and sends no message; addObjectValue and
                    // subtractObjectValue rely on this plain overwrite.
                    sobj.spawnable.values[index] = value;
                }
            }
        }
    }

    [RPC]
    public virtual void addObjectValue(int id, int index)
    {
        DynamicObject sobj = null;

        if (network.isServer)
        {
			GameSession gameSession = ServerScript.gameSessions[0];

            if (gameSession)
            {
				sobj = gameSession.dynamicObjects.items[id];

                if (sobj != null && sobj.spawnable)
                {
                    // Server only. After the increment, every player receives the resulting value
                    // through SET_OBJECT_VALUE, the command setObjectValue broadcasts. Example: 4
                    // becomes 5 and 5 is sent.
                    sobj.spawnable.values[index]++;
                    Player[] players = gameSession.players;

                    for (int i = 0, c = players.GetLength(0); i < c; ++i)
                    {
                        Player player = players[i];
                        if (player != null)
                            network.RPC(GameNetworkCommand.SET_OBJECT_VALUE, player.networkPlayer, id, index, sobj.spawnable.values[index]);
                    }
                }
            }
        }
    }

    [RPC]
    public virtual void subtractObjectValue(int id, int index)
    {
        DynamicObject sobj = null;

        if (network.isServer)
        {
			GameSession gameSession = ServerScript.gameSessions[0];

            if (gameSession)
            {
                sobj = gameSession.dynamicObjects.items[id];

                if (sobj != null && sobj.spawnable)
                {
                    // Mirror of addObjectValue: the value after the decrement, for example 5 down
                    // to 4, is sent through SET_OBJECT_VALUE.
                    sobj.spawnable.values[index]--;
                    Player[] players = gameSession.players;

                    for (int i = 0, c = players.GetLength(0); i < c; ++i)
                    {
                        Player player = players[i];
                        if (player != null)
                            network.RPC(GameNetworkCommand.SET_OBJECT_VALUE, player.networkPlayer, id, index, sobj.spawnable.values[index]);
                    }
                }
            }
        }
    }

    [RPC]
    public virtual void setObjectPosition(int id, Vector3 v)
    {
        DynamicObject sobj = null;

        if (network.isServer)
        {
			GameSession gameSession = ServerScript.gameSessions[0];

            if (gameSession)
            {
                sobj = gameSession.dynamicObjects.items[id];

                if (sobj != null && sobj.spawnable && sobj.spawnable.transform.position!=v)
                {
                    sobj.spawnable.transform.position = v;

                    // position2 moves by the same offset, so its distance from position is kept.
                    // Example: position (0,0,0), position2 (0,1,0) and v (5,0,5) give position2
                    // (5,1,5). position must change after this line, because the offset reads its
                    // old value.
                    sobj.position2 = v + (sobj.position2 - sobj.position);
                    sobj.position = v;
                    Player[] players = gameSession.players;

                    for (int i = 0, c = players.GetLength(0); i < c; ++i)
                    {
                        Player player = players[i];
                        if (player != null)
                            network.RPC(GameNetworkCommand.SET_OBJECT_POSITION, player.networkPlayer, id, v);
                    }
                }
            }
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("setObjectPosition; Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];
                // Clients do not move the object here; they pass the new position to
                // OnPositionChanged.
                if (sobj != null)
                    sobj.spawnable.SendMessage("OnPositionChanged", v, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    [RPC]
    public virtual void setObjectRotation(int id, Quaternion q)
    {
        DynamicObject sobj = null;

        if (network.isServer)
        {
			GameSession gameSession = ServerScript.gameSessions[0];

            if (gameSession)
            {
                sobj = gameSession.dynamicObjects.items[id];

                // Change-only, like setObjectPosition. The rotation is stored on both the
                // transform and the DynamicObject, and clients receive it through
                // OnRotationChanged.
                if (sobj != null && sobj.spawnable && sobj.spawnable.transform.rotation!=q)
                {
                    sobj.spawnable.transform.rotation = q;
                    sobj.rotation = q;
                    Player[] players = gameSession.players;

                    for (int i = 0, c = players.GetLength(0); i < c; ++i)
                    {
                        Player player = players[i];
                        if (player != null)
                            network.RPC(GameNetworkCommand.SET_OBJECT_ROTATION, player.networkPlayer, id, q);
                    }
                }
            }
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("setObjectRotation; Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];
                if (sobj != null)
                    sobj.spawnable.SendMessage("OnRotationChanged", q, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    [RPC]
    public virtual void setPlayerWeapon(int id, int itemID)
    {
        Player player = null;

        // The server ignores players outside a session (sessionID -1), lets that session apply the
        // item, then refreshes the bullet counter. Clients set the weapon and refill clips only
        // when primaryTotalAmmoCounter is above 4.
        if (network.isServer)
        {
            if ((id >= ServerScript.players.Length || id < 0))
            {
                return;
            }

            player = ServerScript.players[id];

            if (player == null || player.sessionID == -1)
            {
                return;
            }

            GameSession gameSession = ServerScript.gameSessions[player.sessionID];
			gameSession.setPlayerWeapon(player, itemID);
            player.updateBulletCounter();
        }
        else
        {
            if ((id >= ClientScript.players.Length || id < 0))
            {
                return;
            }

            player = ClientScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

            player.setWeapon(itemID);

            if (player.networkPlayerController.theWeaponsController.primaryTotalAmmoCounter > 4)
                player.networkPlayerController.refillWeaponClips(true);
        }
    }

    [RPC]
    public virtual void setWeapon(int id, int slot)
    {
        Player player = null;
        GameSession gameSession;

        if (network.isServer)
        {
            if ((id >= ServerScript.players.Length || id < 0))
            {
                return;
            }
            player = ServerScript.players[id];

            // Slot changes are refused while the player operates something.
            if (player == null || player.networkPlayerController == null || player.networkPlayerController.thePlayerController.operable)
            {
                return;
            }

            gameSession = ServerScript.gameSessions[player.sessionID];
            if (gameSession == null)
            {
                return;
            }
			Player[] players = gameSession.players;

            // Every other session player gets SETWEAPON; the sender is left out.
            for (int i = 0, c = players.GetLength(0); i < c; ++i)
            {
                Player apl = players[i];
                if (apl != null && apl != player)
                    network.RPC(GameNetworkCommand.SETWEAPON, apl.networkPlayer, player.id, slot);

            }

            player.updateBulletCounter();

            // Fire and reload timers go back to -1 on every slot change; OnOperate and
            // exitOperable do the same.
            player.primaryFireRateTimer = -1;
            player.primaryReloadRateTimer = -1;
            player.secondaryFireRateTimer = -1;
            player.secondaryReloadRateTimer = -1;
        }
        else
        {
            if ((id >= ClientScript.players.Length || id < 0))
            {
                return;
            }

            player = ClientScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }
        }

        // Both sides reach this line; on the server, player is set here because every failed check
        // above returned.
        player.networkPlayerController.setWeapon(slot);
    }

    [RPC]
    public virtual void refillWeaponClips(int playerID)
    {
        Player player = null;

        if (network.isServer)
        {
            if ( (playerID >= ServerScript.players.Length || playerID < 0))
            {
                return;
            }

            player = ServerScript.players[playerID];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }


            // The server sends GET_REFILL only to the requesting player, then both sides refill
            // their own copy at the shared call below.
            network.RPC(GameNetworkCommand.GET_REFILL, player.networkPlayer, player.id);

        }
        else
        {
            if ((playerID >= ClientScript.players.Length || playerID < 0))
            {
                return;
            }

            player = ClientScript.players[playerID];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }
        }

        player.networkPlayerController.refillWeaponClips(true);

    }

    [RPC]
    public virtual void refillOperableClips(int id)
    {
        DynamicObject sobj = null;
        OperableController vc = null;

        if (network.isServer)
        {
			GameSession gameSession = ServerScript.gameSessions[0];
            if (gameSession)
            {
				sobj = gameSession.dynamicObjects.items[id];

                if (sobj != null && sobj.spawnable)
                {

                    // The server refills the operable if the object has one, and tells the whole
                    // session with GET_REFILL_OPERABLE even when it has none. Clients refill their
                    // own OperableController.
                    vc = (OperableController)sobj.spawnable.GetComponent(typeof(OperableController));

                    if (vc)
                    {
                        vc.refillWeapons();
                    }
					Player[] players = gameSession.players;

                    for (int i = 0, c = players.GetLength(0); i < c; ++i)
                    {
                        Player player = players[i];
                        if (player != null)
                            network.RPC(GameNetworkCommand.GET_REFILL_OPERABLE, player.networkPlayer, id);
                    }
                }
            }
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("refillOperableClips; Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];
                if (sobj != null && sobj.spawnable)
                {
                    vc = (OperableController)sobj.spawnable.GetComponent(typeof(OperableController));

                    if (vc)
                    {
                        vc.refillWeapons();

                    }
                }
            }
        }
    }

    [RPC]
    public virtual void reloadWeapons(int id)
    {
        Player player = null;

        if (network.isServer)
        {
            if ((id >= ServerScript.players.Length || id < 0))
            {
                return;
            }

            player = ServerScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }


            // Echoed with RELOAD only to the requester, then reloaded locally on whichever side
            // runs this.
            network.RPC(GameNetworkCommand.RELOAD, player.networkPlayer, player.id);

        }
        else
        {
            if ((id >= ClientScript.players.Length || id < 0))
            {
                return;
            }

            player = ClientScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

        }

        player.networkPlayerController.reloadWeapons();
    }

    [RPC]
    public virtual void reloadPrimaryWeapon(int id)
    {
        Player player = null;

        if (network.isServer)
        {
            if ((id >= ServerScript.players.Length || id < 0))
            {
                return;
            }

            player = ServerScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }


            GameSession gameSession = ServerScript.gameSessions[player.sessionID];
            if (gameSession == null)
            {
                return;
            }

            // The echo goes only to the requester. The reload is then passed to
            // NetworkSecurity.checkReloadRate with true for the primary weapon.
            network.RPC(GameNetworkCommand.RELOAD_PRIMARY, player.networkPlayer, player.id);
            NetworkSecurity.checkReloadRate(player, true);

        }
        else
        {
            if ((id >= ClientScript.players.Length || id < 0))
            {
                return;
            }

            player = ClientScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

        }

        player.networkPlayerController.reloadPrimaryWeapon(true);
    }

    [RPC]
    public virtual void reloadSecondaryWeapon(int id)
    {
        Player player = null;

        if (network.isServer)
        {
            if ((id >= ServerScript.players.Length || id < 0))
            {
                return;
            }

            player = ServerScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }


            GameSession gameSession = ServerScript.gameSessions[player.sessionID];
            if (gameSession == null)
            {
                return;
            }

            // Secondary weapon version of reloadPrimaryWeapon: false is passed to checkReloadRate.
            network.RPC(GameNetworkCommand.RELOAD_SECONDARY, player.networkPlayer, player.id);
            NetworkSecurity.checkReloadRate(player, false);
        }
        else
        {
            if ((id >= ClientScript.players.Length || id < 0))
            {
                return;
            }

            player = ClientScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

        }

        player.networkPlayerController.reloadSecondaryWeapon(true);
    }

    [RPC]
    public virtual void switchSeat(int id, int seatID)
    {
        Player player = null;

        if (network.isServer)
        {
            if ((id >= ServerScript.players.Length || id < 0))
            {
                return;
            }

            player = ServerScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

            player.updateBulletCounter();
        }
        else
        {
            if ((id >= ClientScript.players.Length || id < 0))
            {
                return;
            }

            player = ClientScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }
        }

        // A seat switch applies only when the player already operates something; otherwise the
        // server does nothing beyond updating the bullet counter.
        OperableController vc = player.networkPlayerController.thePlayerController.operable;

        if (vc)
        {
            vc.setOperable(player.networkPlayerController.thePlayerController, seatID);

            // The server relays SWITCH_SEAT to the whole session, sender included. A client calls
            // ignoreNetworkUpdate(1.5f) on the operable instead.
            if (network.isServer)
            {
                GameSession gameSession = ServerScript.gameSessions[player.sessionID];
                if (gameSession == null)
                {
                    return;
                }
				Player[] players = gameSession.players;

                for (int i = 0, c = players.GetLength(0); i < c; ++i)
                {
                    Player apl = players[i];
                    if (apl != null)
                        network.RPC(GameNetworkCommand.SWITCH_SEAT, apl.networkPlayer, player.id, seatID);

                }
            }
            else//only block updates for client
            {
                vc.ignoreNetworkUpdate(1.5f);
            }
        }
    }

    [RPC]
    public virtual void setOperable(int id, int objectID, int seatID, int health, int primaryBulletCounter, int secondaryBulletCounter, int primaryTotalBulletCounter, int secondaryTotalBulletCounter)
    {
        Player player = null;

        // Players are looked up in ClientScript.players on either side.
        if ((id >= ClientScript.players.Length || id < 0))
        {
            return;
        }

        player = ClientScript.players[id];

        if (player == null || player.networkPlayerController == null)
        {
            LogMgr.LogWarning(LogCategory.NETWORK, "SetOperable failed. Unknown player: " + id);
            return;
        }

        // Stamped before any test on the operable, so every arrival of this call resets the exit
        // timer.
        player.exitOperableTimer = Time.time;

        OperableController vc = player.networkPlayerController.thePlayerController.operable;

        // If the player already operates this object, only health (on clients) and the seat are
        // refreshed. Otherwise the server just refreshes the bullet counter, and a client seats
        // the player in the named object.
        if (vc && objectID == vc.spawnable.id)
        {
            if (network.isClient)
                vc.spawnable.health = health;
            vc.setOperable(player.networkPlayerController.thePlayerController, seatID);
        }
        else if (network.isServer)
            player.updateBulletCounter();
        else
        {
            DynamicObject sobj = null;

            sobj = ClientScript.dynamicObjects[objectID];

            if (sobj != null)
            {
                vc = (OperableController)sobj.spawnable.GetComponent(typeof(OperableController));
                vc.spawnable.health = health;
                vc.setOperable(player.networkPlayerController.thePlayerController, seatID);

                // The seat's weapon takes the four counters carried by the call, so its ammo
                // matches what was sent.
                OperableSeat opseat = vc.seats[seatID];

                if (opseat && opseat.weapon)
                {
                    opseat.weapon.primaryAmmoCounter = primaryBulletCounter;
                    opseat.weapon.secondaryAmmoCounter = secondaryBulletCounter;

                    opseat.weapon.primaryTotalAmmoCounter = primaryTotalBulletCounter;
                    opseat.weapon.secondaryTotalAmmoCounter = secondaryTotalBulletCounter;
                }
            }
            else
            {
                LogMgr.LogWarning("Error setting operable id: " + objectID);
            }
        }
    }

    [RPC]
    public virtual void OnOperate(int id, int objectID, int seatID)
    {
        Player player = null;
        DynamicObject sobj = null;

        if (network.isServer)
        {
            if ((id >= ServerScript.players.Length || id < 0))
            {
                return;
            }

            player = ServerScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

            GameSession gameSession = ServerScript.gameSessions[player.sessionID];
            if (gameSession == null)
            {
                return;
            }

            sobj = gameSession.dynamicObjects.items[objectID];

            if (sobj != null)
            {
                // Server only. A player already operating something is refused.
                if (player.networkPlayerController.thePlayerController.operable)
                    return;

                OperableController vc = (OperableController)sobj.spawnable.GetComponent(typeof(OperableController));

                // Seat 0 is kept for the owner while the object is owned and above 10 health.
                // Health 50 with owner 3 refuses player 5, but at health 10 or with owner -1
                // anyone may take it. exitOperable drops health to 10 on a driver bail, which
                // lifts this hold.
                if (seatID == 0 && sobj.health > 10 && sobj.owner != -1 && sobj.owner != player.id)
                    return;

                vc.setOperable(player.networkPlayerController.thePlayerController, seatID);

                int primaryWeaponBullets = 0;
                int secondaryWeaponBullets = 0;
                int primaryWeaponTotalBullets = 0;
                int secondaryWeaponTotalBullets = 0;

                // Counters default to 0 when the seat has no weapon, and they are read after
                // setOperable has seated the player.
                OperableSeat opSeat = vc.seats[seatID];

                if (opSeat && opSeat.weapon)
                {
                    primaryWeaponBullets = opSeat.weapon.primaryAmmoCounter;
                    secondaryWeaponBullets = opSeat.weapon.secondaryAmmoCounter;
                    primaryWeaponTotalBullets = opSeat.weapon.primaryTotalAmmoCounter;
                    secondaryWeaponTotalBullets = opSeat.weapon.secondaryTotalAmmoCounter;
                }

                player.updateBulletCounter();
                Player[] players = gameSession.players;

                for (int i = 0, c = players.GetLength(0); i < c; ++i)
                {
                    Player apl = players[i];
                    // Every session player, the operator included, gets SERVER_SET_OPERABLE with
                    // the object's health and these counters.
                    if (apl != null)
                        network.RPC(GameNetworkCommand.SERVER_SET_OPERABLE, apl.networkPlayer, player.id, objectID, seatID, sobj.health, primaryWeaponBullets, secondaryWeaponBullets, primaryWeaponTotalBullets, secondaryWeaponTotalBullets);
                }

                player.exitOperableTimer = Time.time;
                player.primaryFireRateTimer = -1;
                player.primaryReloadRateTimer = -1;
                player.secondaryFireRateTimer = -1;
                player.secondaryReloadRateTimer = -1;
            }
        }
    }

    [RPC]
    public virtual void exitOperable(int id, Vector3 position, Vector3 operablePosition, Quaternion operableRotation, bool isDriverBail)
    {

        Player player = null;
        DynamicObject sobj = null;

        if (network.isServer)
        {
            if ( (id >= ServerScript.players.Length || id < 0))
            {
                return;
            }

            player = ServerScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

            GameSession gameSession = ServerScript.gameSessions[player.sessionID];
            if (gameSession == null)
            {
                return;
            }

            OperableController vc = player.networkPlayerController.thePlayerController.operable;

            // Only a player who is in an operable can exit it.
            if (!vc)
                return;

            OperableSeat seat = vc.getPlayerSeat(player.networkPlayerController.thePlayerController);

            bool isDriver = false;
            if (seat)
                isDriver = (seat.type == SeatType.Driver);

            bool destroy = false;

            // A driver bail with one seat taken destroys the object instead of leaving it behind.
            // seatsTaken is read before OnExit runs below.
            if (isDriverBail && vc.seatsTaken == 1)
            {
                destroy = true;
            }

            player.updateBulletCounter();

            int objID = vc.spawnable.id;
            sobj = gameSession.dynamicObjects.items[objID];

            // The server takes the operable position and rotation the client reports, moves
            // position2 by the same offset as setObjectPosition and restarts the respawn timer.
            if (sobj != null)
            {
                sobj.spawnable.transform.position = operablePosition;

                sobj.position2 = operablePosition + (sobj.position2 - sobj.position);
                sobj.position = operablePosition;

                sobj.spawnable.transform.rotation = operableRotation;
                sobj.rotation = operableRotation;

                sobj.respawnTimer = Time.time;
            }

            // OnExit gets the computed destroy flag; the client branch passes isDriverBail
            // instead. The character is then moved and placed under the session's transform.
            player.networkPlayerController.thePlayerController.OnExit(operablePosition, operableRotation, destroy);
            player.networkPlayerController.setPosition(position);
            player.networkPlayerController.transform.parent = gameSession.transform;

            Player[] players = gameSession.players;
            Player recipient = null;

            for (int i = 0, c = players.GetLength(0); i < c; ++i)
            {
                recipient = players[i];
                // Every session player, the one leaving included, gets the exit with the final
                // destroy flag.
                if (recipient != null)
                    network.RPC(GameNetworkCommand.SERVER_PLAYER_EXIT_OPERABLE, recipient.networkPlayer, player.id, position, operablePosition, operableRotation, destroy);
            }

            // The object is removed and destroyed with -1 as the source id and true as the last
            // argument, after the exit broadcast.
            if (destroy && sobj != null)
            {
                sobj.health = 0;
                sobj.respawnTimer = Time.time;
                gameSession.dynamicObjects.remove(objID);

                for (int i = 0, c = players.GetLength(0); i < c; ++i)
                {
                    recipient = players[i];
                    if (recipient != null)
                        network.RPC(GameNetworkCommand.SERVER_OBJ_DESTROY, recipient.networkPlayer, objID, -1, true);
                }
                Destroy(sobj.spawnable.gameObject);
            }
            else if (isDriver)
            {
                if (isDriverBail)
                {
                    // If a driver bails while others stay aboard, an owned object above 10 health
                    // drops to 10 on both the DynamicObject and the controller. A new driver is
                    // then chosen.
                    if (sobj != null && sobj.owner != -1 && vc.seatsTaken > 0 && sobj.health > 10)
                    {
                        sobj.health = 10;
                        vc.setHealth(10);
                    }

                    vc.setNewDriver();
                }
            }

            // Timer reset, as in setWeapon and OnOperate.
            player.primaryFireRateTimer = -1;
            player.secondaryFireRateTimer = -1;
            player.primaryReloadRateTimer = -1;
            player.secondaryReloadRateTimer = -1;
        }
        else
        {
            if ((id >= ClientScript.players.Length || id < 0))
            {
                return;
            }

            player = ClientScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

            player.networkPlayerController.thePlayerController.OnExit(operablePosition, operableRotation, isDriverBail);
            player.networkPlayerController.setPosition(position);
        }
    }

    [RPC]
    public virtual void playerSpeak(int id, int speechID, bool teamOnly)
    {
        Player player = null;

        if (network.isServer)
        {
            if ((id >= ServerScript.players.Length || id < 0))
            {
                return;
            }

            player = ServerScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

            GameSession gameSession = ServerScript.gameSessions[player.sessionID];
            if (gameSession == null)
            {
                return;
            }
			Player[] players = gameSession.players;

            for (int i = 0, c = players.GetLength(0); i < c; ++i)
            {
                Player apl = players[i];
                // Relayed to everyone but the speaker when teamOnly is false or the session has no
                // teams; otherwise only to players with the same teamID.
                if (apl != null && apl != player)
                    if (!teamOnly || gameSession.teamCount == 0 || (player.teamID == apl.teamID))
                        network.RPC(GameNetworkCommand.SPEAK, apl.networkPlayer, player.id, speechID, teamOnly);

            }
        }
        else
        {
            if ((id >= ClientScript.players.Length || id < 0))
            {
                return;
            }

            player = ClientScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }
        }

        // Both sides play the speech locally, including the server's copy of the speaker.
        player.networkPlayerController.OnSpeak(speechID);
    }

    [RPC]
    public virtual void syncNetwork_isGrounded(int id, bool b)
    {
        Player player = null;

        // The player is looked up only on a client; the flag is then handed to that player's
        // networkCharacter.
        if (network.isClient)
        {
            if ((id >= ClientScript.players.Length || id < 0))
            {
                return;
            }

            player = ClientScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }
        }

        player.networkPlayerController.networkCharacter.syncNetwork_isGrounded(b);
    }


    [RPC]
    public virtual void syncNetwork_isCrouch(int id, bool b)
    {
        Player player = null;

        // Same client lookup as syncNetwork_isGrounded; the crouch flag goes to networkCharacter.
        if (network.isClient)
        {
            if ((id >= ClientScript.players.Length || id < 0))
            {
                return;
            }

            player = ClientScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }
        }

        player.networkPlayerController.networkCharacter.syncNetwork_isCrouch(b);
    }

    [RPC]
    public virtual void syncNetwork_setZooming(int id, bool b)
    {
        Player player = null;

        // The zoom flag goes to the network player controller itself, not to its networkCharacter.
        if (network.isClient)
        {
            if ((id >= ClientScript.players.Length || id < 0))
            {
                return;
            }

            player = ClientScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }
        }

        player.networkPlayerController.syncNetwork_setZooming(b);
    }

    [RPC]
    public virtual void characterJump(int id, bool b)
    {
        Player player = null;

        if (network.isClient)
        {
            if ((id >= ClientScript.players.Length || id < 0))
            {
                return;
            }

            player = ClientScript.players[id];

            if (player == null || player.networkPlayerController == null)
            {
                return;
            }

            // Unlike the other sync handlers, the forward sits inside the client branch, so
            // nothing happens on the server.
            player.networkPlayerController.networkCharacter.syncNetwork_isJump(b);
        }
    }

    [RPC]
    public virtual void setGameModeState(string name, int state, bool persistent)
    {
        // Both sides first write the value into the static persistentStates or states table. The
        // server then relays SERVER_SET_GAME_STATE to session 0 and notifies that session's
        // gameModeController. A client notifies GameControllerScript.gameModeController when one
        // exists.
        if (persistent)
            GameModeController.persistentStates[name] = state;
        else
            GameModeController.states[name] = state;

        if (network.isServer)
        {
			GameSession gameSession = ServerScript.gameSessions[0];
            if (gameSession)
            {
				Player[] players = gameSession.players;

                for (int i = 0, c = players.GetLength(0); i < c; ++i)
                {
                    Player apl = players[i];
                    if (apl != null)
                        network.RPC(GameNetworkCommand.SERVER_SET_GAME_STATE, apl.networkPlayer, name, state, persistent);
                }

                gameSession.gameModeController.OnStateChanged(name, state);
            }
        }
        else if (GameControllerScript.gameModeController)
            GameControllerScript.gameModeController.OnStateChanged(name, state);

    }

    [RPC]
    public virtual void incrementGameModeState(string name, bool persistent)
    {
        int g;
        if (persistent)
        {
            // A missing name reads as 0, so the first increment stores 1. The server sends the
            // result with SERVER_SET_GAME_STATE, the same command setGameModeState broadcasts.
            GameModeController.persistentStates.TryGetValue(name, out g);
            g++;
            GameModeController.persistentStates[name] = g;
        }
        else
        {
            GameModeController.states.TryGetValue(name, out g);

            g++;
            GameModeController.states[name] = g;
        }

        if (network.isServer)
        {
            GameSession gameSession = ServerScript.gameSessions[0];
            if (gameSession)
            {
                Player[] players = gameSession.players;

                for (int i = 0, c = players.GetLength(0); i < c; ++i)
                {
                    Player apl = players[i];
                    if (apl != null)
                        network.RPC(GameNetworkCommand.SERVER_SET_GAME_STATE, apl.networkPlayer, name, g, persistent);
                }

                gameSession.gameModeController.OnStateChanged(name, g);
            }
        }
        else if (GameControllerScript.gameModeController)
            GameControllerScript.gameModeController.OnStateChanged(name, g);

    }

    [RPC]
    public virtual void decrementGameModeState(string name, bool persistent)
    {
        int g;
        if (persistent)
        {
            // A missing name reads as 0 and becomes -1, and the value has no lower bound.
            GameModeController.persistentStates.TryGetValue(name, out g);
            g--;
            GameModeController.persistentStates[name] = g;
        }
        else
        {
            GameModeController.states.TryGetValue(name, out g);
            g--;
            GameModeController.states[name] = g;
        }

        if (network.isServer)
        {
            GameSession gameSession = ServerScript.gameSessions[0];
            if (gameSession)
            {
                Player[] players = gameSession.players;

                for (int i = 0, c = players.GetLength(0); i < c; ++i)
                {
                    Player apl = players[i];
                    if (apl != null)
                        network.RPC(GameNetworkCommand.SERVER_SET_GAME_STATE, apl.networkPlayer, name, g, persistent);
                }

                gameSession.gameModeController.OnStateChanged(name, g);
            }
        }
        else if (GameControllerScript.gameModeController)
            GameControllerScript.gameModeController.OnStateChanged(name, g);
    }

    [RPC]
    public virtual void logToClient(string log)
    {
        // The server relays the text to session 0; clients log it inside green rich-text color
        // tags.
        if (network.isServer)
        {
            GameSession gameSession = ServerScript.gameSessions[0];
            if (gameSession)
            {
                Player[] players = gameSession.players;

                for (int i = 0, c = players.GetLength(0); i < c; ++i)
                {
                    Player apl = players[i];
                    if (apl != null)
                        network.RPC(GameNetworkCommand.LOG, apl.networkPlayer, log);

                }
            }
        }
        else
        {
            LogMgr.Log("<color=green>" + log + "</color>");
        }
    }

    [RPC]
    public virtual void rewardPlayer(int id, string rewardName, int xp, int honors)
    {
        // Acts only on clients. The reward name is localized for display but recorded in
        // matchStats under its raw name. Only the local player's rewards are recorded; any other
        // player only produces a log line.
        if (network.isServer)
            return;

        Player player = null;

        if ((id >= ClientScript.players.Length || id < 0))
        {
            return;
        }

        player = ClientScript.players[id];

        if (player == null || player.networkPlayerController == null)
        {
            return;
        }

        // The reward is shown at GameControllerScript.nullPosition rather than at a world point.
        player.addReward(Language.getText("HUD", rewardName), xp, honors, GameControllerScript.nullPosition);

        if (player.id == ClientScript.playerID)
            ClientScript.matchStats.logStat(rewardName, xp, honors);
        else
            LogMgr.Log("not the right player");
    }

    [RPC]
    public virtual void activateObjective(int id, int playerID)
    {
        DynamicObject sobj = null;
        ObjectiveObject objective = null;

        if (network.isServer)
        {
			GameSession gameSession = ServerScript.gameSessions[0];

            if (gameSession)
            {
				sobj = gameSession.dynamicObjects.items[id];

                LogMgr.LogWarning("activateObjective: id " + id + " by " + playerID);

                // Only objective spawnables act here. On the server the spawnable's type must
                // derive from ObjectiveObject and its state must be Inactive. Activation records
                // the time and player, raises the static objectivesActive count, relays
                // ACTIVATE_OBJECTIVE and informs session 0's controller.
                if (sobj != null && sobj.spawnable && typeof(ObjectiveObject).IsAssignableFrom(sobj.spawnable.GetType()))
                {
                    objective = (ObjectiveObject)sobj.spawnable;

                    // The state check stops objectivesActive from counting one objective twice
                    // when activation is asked for again.
                    if (objective.objectiveState != ObjectiveState.Inactive)
                        return;
                    objective.objectiveState = ObjectiveState.Activated;
                    objective.timeActivated = Time.time;
                    objective.playerActivated = playerID;
                    GameModeController.objectivesActive++;
                    Player[] players = gameSession.players;

                    for (int i = 0, c = players.GetLength(0); i < c; ++i)
                    {
                        Player player = players[i];
                        if (player != null)
                            network.RPC(GameNetworkCommand.ACTIVATE_OBJECTIVE, player.networkPlayer, id, playerID);
                    }

                    gameSession.gameModeController.OnObjectiveActivated(objective);
                }
            }
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("activateObjective; Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];

                if (sobj != null && sobj.spawnable && typeof(ObjectiveObject).IsAssignableFrom(sobj.spawnable.GetType()))
                {
                    objective = (ObjectiveObject)sobj.spawnable;

                    //activate on client
                    if (objective.objectiveState != ObjectiveState.Inactive)
                        return;
                    // Clients repeat the same guarded transition and count. If the local player
                    // activated it, matchStats.objectivesActivated is raised.
                    objective.objectiveState = ObjectiveState.Activated;
                    objective.timeActivated = Time.time;
                    objective.playerActivated = playerID;

                    GameModeController.objectivesActive++;
                    GameControllerScript.gameModeController.OnObjectiveActivated(objective);

                    if (objective.playerActivated == ClientScript.playerID)
                        ClientScript.matchStats.objectivesActivated++;

                    sobj.spawnable.SendMessage("OnObjectiveActivated", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    [RPC]
    public virtual void cancelObjective(int id, int playerID)
    {
        DynamicObject sobj = null;
        ObjectiveObject objective = null;

        if (network.isServer)
        {
			GameSession gameSession = ServerScript.gameSessions[0];

            if (gameSession)
            {
				sobj = gameSession.dynamicObjects.items[id];

                LogMgr.LogWarning("cancelObjective: id " + id + " by " + playerID);

                if (sobj != null && sobj.spawnable && typeof(ObjectiveObject).IsAssignableFrom(sobj.spawnable.GetType()))
                {
                    objective = (ObjectiveObject)sobj.spawnable;

                    // Only an Activated objective can be cancelled; it goes back to Inactive and
                    // objectivesActive drops by one.
                    if (objective.objectiveState != ObjectiveState.Activated)
                        return;
                    objective.objectiveState = ObjectiveState.Inactive;
                    objective.playerCancelled = playerID;
                    GameModeController.objectivesActive--;
                    Player[] players = gameSession.players;

                    for (int i = 0, c = players.GetLength(0); i < c; ++i)
                    {
                        Player player = players[i];
                        if (player != null)
                            network.RPC(GameNetworkCommand.CANCEL_OBJECTIVE, player.networkPlayer, id, playerID);
                    }

                    gameSession.gameModeController.OnObjectiveCancelled(objective);
                }
            }
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("cancelObjective; Invalid object id: " + id);
            else
            {
                sobj = ClientScript.dynamicObjects[id];


                if (sobj != null && sobj.spawnable && typeof(ObjectiveObject).IsAssignableFrom(sobj.spawnable.GetType()))
                {
                    objective = (ObjectiveObject)sobj.spawnable;

                    // The client applies a cancel from any state, but lowers objectivesActive only
                    // when the objective was Activated, so the count follows real transitions.
                    if (objective.objectiveState == ObjectiveState.Activated)
                        GameModeController.objectivesActive--;

                    objective.objectiveState = ObjectiveState.Inactive;
                    objective.playerCancelled = playerID;
                    GameControllerScript.gameModeController.OnObjectiveCancelled(objective);

                    if (objective.playerCancelled == ClientScript.playerID)
                        ClientScript.matchStats.objectivesDeactivated++;

                    sobj.spawnable.SendMessage("OnObjectiveCancelled", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    [RPC]
    public virtual void completeObjective(int id)
    {
        // The server ignores this call; completion is applied only by clients.
        if (network.isServer)
        {
            return;
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("completeObjective; Invalid object id: " + id);
            else
            {
                DynamicObject sobj = null;

                sobj = ClientScript.dynamicObjects[id];

                if (sobj != null && sobj.spawnable && typeof(ObjectiveObject).IsAssignableFrom(sobj.spawnable.GetType()))
                {
                    ObjectiveObject objective = null;

                    objective = (ObjectiveObject)sobj.spawnable;

                    // objectivesActive is lowered before the Completed check, so an Activated
                    // objective always leaves the active count. A repeated completion returns
                    // without counting objectivesCompleted again.
                    if (objective.objectiveState == ObjectiveState.Activated)
                        GameModeController.objectivesActive--;

                    if (objective.objectiveState == ObjectiveState.Completed)
                        return;

                    GameModeController.objectivesCompleted++;
                    objective.objectiveState = ObjectiveState.Completed;
                    GameControllerScript.gameModeController.OnObjectiveCompleted(objective);

                    if (objective.playerActivated == ClientScript.playerID)
                        ClientScript.matchStats.objectivesCompleted++;

                    sobj.spawnable.SendMessage("OnObjectiveCompleted", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    [RPC]
    public virtual void failObjective(int id)
    {
        if (network.isServer)
        {
            return;
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("failObjective; Invalid object id: " + id);
            else
            {
                DynamicObject sobj = null;

                sobj = ClientScript.dynamicObjects[id];

                if (sobj != null && sobj.spawnable && typeof(ObjectiveObject).IsAssignableFrom(sobj.spawnable.GetType()))
                {
                    ObjectiveObject objective = null;

                    objective = (ObjectiveObject)sobj.spawnable;

                    // Same order as completeObjective. One failure can add a stat for both the
                    // activating and the cancelling player when either is local.
                    if (objective.objectiveState == ObjectiveState.Activated)
                        GameModeController.objectivesActive--;

                    if (objective.objectiveState == ObjectiveState.Failed)
                        return;
                    objective.objectiveState = ObjectiveState.Failed;
                    GameModeController.objectivesFailed++;
                    GameControllerScript.gameModeController.OnObjectiveFailed(objective);

                    if (objective.playerActivated == ClientScript.playerID)
                        ClientScript.matchStats.objectivesFailed++;
                    if (objective.playerCancelled == ClientScript.playerID)
                        ClientScript.matchStats.objectivesCancelled++;

                    sobj.spawnable.SendMessage("OnObjectiveFailed", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    [RPC]
    public virtual void restartObjective(int id)
    {
        if (network.isServer)
        {
            return;
        }
        else
        {
            if (id >= ClientScript.dynamicObjects.Length)
                LogMgr.LogWarning("restartObjective; Invalid object id: " + id);
            else
            {
                DynamicObject sobj = null;

                sobj = ClientScript.dynamicObjects[id];

                if (sobj != null && sobj.spawnable && typeof(ObjectiveObject).IsAssignableFrom(sobj.spawnable.GetType()))
                {
                    ObjectiveObject objective = null;

                    objective = (ObjectiveObject)sobj.spawnable;

                    // Returns the objective to Inactive and resets both player ids to -1. The
                    // active count and the controller callback change only when a game mode
                    // controller exists.
                    if (GameControllerScript.gameModeController && objective.objectiveState == ObjectiveState.Activated)
                        GameModeController.objectivesActive--;

                    objective.objectiveState = ObjectiveState.Inactive;
                    objective.playerActivated = -1;
                    objective.playerCancelled = -1;

                    if (GameControllerScript.gameModeController)
                        GameControllerScript.gameModeController.OnObjectiveRestarted(objective);

                    sobj.spawnable.SendMessage("OnObjectiveRestarted", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

	[RPC]
	public virtual void setItemCoolDown(int itemID,float timeRemaining)
	{
		// Acts only on clients: the remaining cooldown for itemID is handed to
		// VehicleSpawnViewController.
		if (network.isServer) {
			return;
		} else {
			VehicleSpawnViewController.SetOperableCooldown(itemID,timeRemaining);
		}
	}

}
