/*
 * Game-mode scripts use this class to drive a networked match. Static fields hold named integer
 * states, the objective list and objective counters, and every instance shares them. State changes
 * and objective activation or cancelling run directly on the server, and a client forwards them to
 * the server by RPC. Winners, scores, rewards, spawning and objective restart, completion or
 * failure work only on the server, and a client gets a logged error. Queries read from
 * ClientScript on a client and from the bound GameSession on the server. setGameSession and one of
 * the initStates overloads must run before the methods that read the session, the dictionaries or
 * the objective list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// The instance fields tie one controller to one session and game mode, while the static fields
/// below are shared by every controller.
/// </summary>
[Serializable]
public class GameModeController : MonoBehaviour
{

    /// <summary>
    /// Named per-round states. initStates with initializeState true and clearObjectives replace
    /// this dictionary, and getState reads it, returning 0 for a name that was never set.
    /// </summary>
    [NonSerialized]
    public static Dictionary<string, int> states = null;
    /// <summary>
    /// Named states that outlive a round. initStates with initializeState true creates this only
    /// when it is null, so it keeps its values; only the parameterless initStates replaces it.
    /// </summary>
    [NonSerialized]
    public static Dictionary<string, int> persistentStates = null;
    /// <summary>
    /// Objective list. initStates rebuilds it from the dynamic objects, addObjective appends to it,
    /// clearObjectives sets it to an empty array, and the findObjective methods search it.
    /// </summary>
    [NonSerialized]
    public static ObjectiveObject[] objectives = null;

    /// <summary>
    /// initStates and clearObjectives reset this to 0, and completeObjective raises it once per
    /// objective that newly reaches Completed.
    /// </summary>
    [NonSerialized]
    public static int objectivesCompleted = 0;
    /// <summary>
    /// initStates and clearObjectives reset this to 0, and failObjective raises it once per
    /// objective that newly reaches Failed.
    /// </summary>
    [NonSerialized]
    public static int objectivesFailed = 0;
    /// <summary>
    /// restartObjective, completeObjective and failObjective lower this when an objective leaves
    /// the Activated state; initStates and clearObjectives reset it to 0.
    /// </summary>
    [NonSerialized]
    public static int objectivesActive = 0;
    [NonSerialized]
     public static int round = 0;

    /// <summary>
    /// Set by setGameSession. Server-side paths read players, dynamicObjects, serverNetwork and the
    /// scoring methods through it.
    /// </summary>
    public GameSession session = null;
    /// <summary>
    /// Looked up from the session's gameType; getScoreLimit and isScoreLimit pass its
    /// minScoreDifference on both client and server.
    /// </summary>
    public GameMode gameMode = null;
    public bool allowUpdate;

    /// <summary>
    /// Replaces both dictionaries, so persistent states are lost as well, unlike the other
    /// overloads. The objective list and counters are left as they are.
    /// </summary>
    public static void initStates()
    {
        states = new Dictionary<string, int>();
        persistentStates = new Dictionary<string, int>();
    }

    /// <summary>
    /// Same as the three-argument overload with initializeState true, so per-round states are
    /// cleared and persistent ones kept.
    /// </summary>
    public static void initStates(DynamicObject[] dynamicObjects)
    {
        GameModeController.initStates(dynamicObjects, true);
    }

    /// <summary>
    /// Builds the objective list in two passes over dynamicObjects: one counts the qualifying
    /// entries, one fills an array of exactly that size. For example, five entries where one is
    /// null, two are flagged objective with a spawnable and one is flagged objective without a
    /// spawnable give an array of length 2.
    /// </summary>
    public static void initStates(DynamicObject[] dynamicObjects, bool initializeState)
    {
        // With initializeState false the dictionaries are left untouched, but the counters and
        // objective list below are still reset.
        if (initializeState)
        {
            GameModeController.states = new Dictionary<string, int>();
            // The null check keeps persistent states from a previous round instead of replacing
            // them.
            if (GameModeController.persistentStates == null)
            {
                GameModeController.persistentStates = new Dictionary<string, int>();
            }
        }
        // The counters restart at 0 on every call, whatever objective states the rebuilt objects
        // already carry.
        GameModeController.objectivesCompleted = 0;
        GameModeController.objectivesFailed = 0;
        GameModeController.objectivesActive = 0;

        int objectIndex;
        // Counting first lets the array be allocated once at the exact length.
        int objectiveCount = 0;
        DynamicObject dynamicObject = null;
        objectIndex = 0;
        while (objectIndex < Extensions.get_length(dynamicObjects) )
        {
            dynamicObject = dynamicObjects[objectIndex];
            // An entry needs a non-null object, the objective flag and a spawnable whose bool
            // conversion is true; the filling loop below must use the same test so the index never
            // runs past the counted length.
            if ( dynamicObject != null && dynamicObject.objective && (bool)dynamicObject.spawnable )
            {
                objectiveCount++;
            }
            objectIndex++;
        }
        int objectiveIndex = 0;
        // With no qualifying objects this is an empty array rather than null, so later loops that
        // read Length still run.
        GameModeController.objectives = new ObjectiveObject[objectiveCount];
        objectIndex = 0;
        while ( objectIndex < Extensions.get_length(dynamicObjects) )
        {
            dynamicObject = dynamicObjects[objectIndex];
            if ( dynamicObject != null && dynamicObject.objective && (bool)dynamicObject.spawnable )
            {
                // The explicit cast throws when an objective's spawnable is not an
                // ObjectiveObject, so objective-flagged objects must carry one.
                GameModeController.objectives[objectiveIndex] = (ObjectiveObject)dynamicObject.spawnable;
                objectiveIndex++;
            }
            objectIndex++;
        }
    }

    /// <summary>
    /// Appends by copying into a new array one slot longer, so each call costs one copy of the
    /// list. There is no duplicate check, and adding the same objective twice lists it twice.
    /// </summary>
    public static void addObjective(ObjectiveObject o)
    {
        // With no list yet, the result is a one-element array holding o.
        if (GameModeController.objectives == null)
        {
            GameModeController.objectives = new ObjectiveObject[1];
            GameModeController.objectives[0] = o;
            return;
        }
        ObjectiveObject[] grownObjectives = null;
        grownObjectives = new ObjectiveObject[Extensions.get_length(GameModeController.objectives) + 1];
        int i = 0;
        while (i < Extensions.get_length(GameModeController.objectives))
        {
            grownObjectives[i] = GameModeController.objectives[i];
            i++;
        }
        // The new objective goes into the last slot, after all copied entries, so earlier entries
        // keep their indices.
        grownObjectives[Extensions.get_length(grownObjectives) - 1] = o;
        // The static field is swapped only after the copy is complete.
        GameModeController.objectives = grownObjectives;
    }

    /// <summary>
    /// Resets per-round states, the objective list and all three counters; persistent states are
    /// kept.
    /// </summary>
    public static void clearObjectives()
    {
        GameModeController.states = new Dictionary<string, int>();
        // An empty array rather than null, so findObjectiveObject and findObjectiveObjectByTag can
        // still read its Length.
        GameModeController.objectives = new ObjectiveObject[0];
        GameModeController.objectivesCompleted = 0;
        GameModeController.objectivesFailed = 0;
        GameModeController.objectivesActive = 0;

    }

    /// <summary>
    /// Passes to OnDestroyPlayer only while a match is running: the server ignores it before the
    /// session has started, and a client ignores it once the game has ended.
    /// </summary>
    public virtual void destroyPlayer(int playerID, bool playerLeft)
    {
        if (NetworkFunctions.network.isServer && !this.session.gameStarted)
        {
            return;
        }
        if (NetworkFunctions.network.isClient && ClientScript.gameEnded)
        {
            return;
        }
        this.OnDestroyPlayer(playerID, playerLeft);
    }

    /// <summary>
    /// Must run before any method that reads session or gameMode; it binds both and logs the
    /// session name.
    /// </summary>
    public virtual void setGameSession(GameSession g)
    {
        this.session = g;
        this.gameMode = GameModeManager.getItem(g.gameType);
        LogMgr.Log(RuntimeServices.op_Addition("setGameSession: ", g.name));
    }

    /// <summary>
    /// Same as the two-argument overload with ignoreRoundEndEvent false.
    /// </summary>
    public virtual void declareWinner(int winner)
    {
        this.declareWinner(winner, false);
    }

    /// <summary>
    /// Server only: a client logs an error and nothing is passed on. On the server, the winner and
    /// the flag go to the session.
    /// </summary>
    public virtual void declareWinner(int winner, bool ignoreRoundEndEvent)
    {
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("declareWinner not allowed on client side. Please only call this function from the server.");
            return;
        }
        LogMgr.Log(RuntimeServices.op_Addition("declareWinner: ", winner));
        this.session.declareWinner(winner, ignoreRoundEndEvent);
    }

    /// <summary>
    /// Same as the four-argument overload with ignoreRoundEndEvent false.
    /// </summary>
    public virtual void declareWinner(int winner1st, int winner2nd, int winner3rd)
    {
        this.declareWinner(winner1st, winner2nd, winner3rd, false);
    }

    /// <summary>
    /// Server only; the three placings go to the session in first, second, third order.
    /// </summary>
    public virtual void declareWinner(int winner1st, int winner2nd, int winner3rd, bool ignoreRoundEndEvent)
    {
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("declareWinner not allowed on client side. Please only call this function from the server.");
            return;
        }
        LogMgr.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("declareWinner: ", winner1st), ", "), winner2nd), ", "), winner3rd));
        this.session.declareWinner(winner1st, winner2nd, winner3rd, ignoreRoundEndEvent);
    }

    /// <summary>
    /// Server only; the round winner goes straight to the session.
    /// </summary>
    public virtual void declareRoundWinner(int winner)
    {
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("declareRoundWinner not allowed on client side. Please only call this function from the server.");
            return;
        }
        LogMgr.Log(RuntimeServices.op_Addition("declareRoundWinner: ", winner));
        this.session.declareRoundWinner(winner);
    }

    /// <summary>
    /// Records a stat only on the client side: on the server it returns at once, and otherwise the
    /// stat goes to ClientScript.matchStats.
    /// </summary>
    public virtual void logMatchStat(string name, int xp, int honors)
    {
        if (NetworkFunctions.network.isServer)
        {
            return;
        }
        ClientScript.matchStats.logStat(name, xp, honors);
    }

    /// <summary>
    /// Resolves the id through findPlayer, so an out-of-range id or an empty slot is skipped
    /// without an error.
    /// </summary>
    public virtual void rewardPlayer(int playerID, string rewardName, int xp, int honors)
    {
        Player player = this.findPlayer(playerID);
        if (player != null)
        {
            this.rewardPlayer(player, rewardName, xp, honors);
        }
    }

    /// <summary>
    /// Server only. The reward is added to the server's Player first, then sent by RPC to that
    /// player's connection alone. p must not be null.
    /// </summary>
    public virtual void rewardPlayer(Player p, string rewardName, int xp, int honors)
    {
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("rewardPlayer not allowed on client side. Please only call this function from the server.");
            return;
        }
        p.addReward(rewardName, xp, honors, GameControllerScript.nullPosition);
        // The argument order id, rewardName, xp, honors is what the GrantPlayerReward receiver
        // gets, so it must not change without changing the receiver.
        this.session.serverNetwork.RPC(GameNetworkCommand.GrantPlayerReward, p.networkPlayer, new object[]
        {
            p.id,
            rewardName,
            xp,
            honors
        });
    }

    /// <summary>
    /// Unlike the other rewardPlayer overloads this has no client check; it passes the player's
    /// userID, item and quantity to the server connection.
    /// </summary>
    public virtual void rewardPlayer(Player p, int itemID, int quantity)
    {
        MSConnectionServerSide.pickUpItem(p.userID, itemID, quantity);
    }

    /// <summary>
    /// Server only. A scorer of -1 is logged and dropped before the session is touched.
    /// </summary>
    public virtual void addScore(int scorer, int points)
    {
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("addScore not allowed on client side. Please only call this function from the server.");
            return;
        }
        if (scorer == -1)
        {
            LogMgr.Log("addScore: Scorer = -1");
            return;
        }
        LogMgr.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("addScore: ", points), "pts to "), scorer));
        this.session.addScore(scorer, points);
    }

    /// <summary>
    /// Server only; a playerID of -1 is logged and dropped.
    /// </summary>
    public virtual void addPlayerScore(int playerID, int points)
    {
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("addScore not allowed on client side. Please only call this function from the server.");
            return;
        }
        if (playerID == -1)
        {
            LogMgr.Log("addPlayerScore: Scorer = -1");
            return;
        }
        this.session.addPlayerScore(playerID, points);
    }

    /// <summary>
    /// Server only; a playerID of -1 is logged and dropped.
    /// </summary>
    public virtual void addPlayerCapture(int playerID, int points)
    {
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("addCapture not allowed on client side. Please only call this function from the server.");
            return;
        }
        if (playerID == -1)
        {
            LogMgr.Log("addPlayerCapture: Scorer = -1");
            return;
        }
        this.session.addPlayerCapture(playerID, points);
    }

    /// <summary>
    /// On the server the state is applied through NetworkFunctions at once; a client sends it to
    /// the server by RPC. Either way the final false marks it as a per-round state, and this method
    /// never writes the dictionaries itself.
    /// </summary>
    public virtual void setState(string name, int state)
    {
        if (NetworkFunctions.network.isServer)
        {
            NetworkFunctions.theInstance.setGameModeState(name, state, false);
        }
        else
        {
            NetworkFunctions.network.RPC(GameNetworkCommand.SetGameModeState, RPCMode.Server, new object[] { name, state, false });
        }
        LogMgr.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("setState: ", name), " to "), state));
    }

    /// <summary>
    /// Same path as setState, but the final true marks the state as persistent.
    /// </summary>
    public virtual void setPersistentState(string name, int state)
    {
        if (NetworkFunctions.network.isServer)
        {
            NetworkFunctions.theInstance.setGameModeState(name, state, true);
        }
        else
        {
            NetworkFunctions.network.RPC(GameNetworkCommand.SetGameModeState, RPCMode.Server, new object[] { name, state, true });
        }
        LogMgr.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("setPersistentState: ", name), " to "), state));
    }

    /// <summary>
    /// The server increments through NetworkFunctions; a client sends the name and the false flag
    /// to the server.
    /// </summary>
    public virtual void incrementState(string name)
    {
        if (NetworkFunctions.network.isServer)
        {
            NetworkFunctions.theInstance.incrementGameModeState(name, false);
        }
        else
        {
            NetworkFunctions.network.RPC(GameNetworkCommand.IncrementGameModeState, RPCMode.Server, new object[] { name, false });
        }
        LogMgr.Log(RuntimeServices.op_Addition("incrementState: ", name));
    }

    /// <summary>
    /// The server decrements through NetworkFunctions; a client sends the name and the false flag
    /// to the server.
    /// </summary>
    public virtual void decrementState(string name)
    {
        if (NetworkFunctions.network.isServer)
        {
            NetworkFunctions.theInstance.decrementGameModeState(name, false);
        }
        else
        {
            NetworkFunctions.network.RPC(GameNetworkCommand.DecrementGameModeState, RPCMode.Server, new object[] { name, false });
        }
        LogMgr.Log(RuntimeServices.op_Addition("decrementState: ", name));
    }

    /// <summary>
    /// Like incrementState, but with true for the persistent dictionary.
    /// </summary>
    public virtual void incrementPersistentState(string name)
    {
        if (NetworkFunctions.network.isServer)
        {
            NetworkFunctions.theInstance.incrementGameModeState(name, true);
        }
        else
        {
            NetworkFunctions.network.RPC(GameNetworkCommand.IncrementGameModeState, RPCMode.Server, new object[] { name, true });
        }
        LogMgr.Log(RuntimeServices.op_Addition("incrementPersistentState: ", name));
    }

    /// <summary>
    /// Like decrementState, but with true for the persistent dictionary.
    /// </summary>
    public virtual void decrementPersistentState(string name)
    {
        if (NetworkFunctions.network.isServer)
        {
            NetworkFunctions.theInstance.decrementGameModeState(name, true);
        }
        else
        {
            NetworkFunctions.network.RPC(GameNetworkCommand.DecrementGameModeState, RPCMode.Server, new object[] { name, true });
        }
        LogMgr.Log(RuntimeServices.op_Addition("decrementPersistentState: ", name));
    }

    /// <summary>
    /// TryGetValue sets result to 0 when the name is missing, so an unset state and a state set to
    /// 0 look the same. states must have been created by initStates first.
    /// </summary>
    public virtual int getState(string name)
    {
        int result = 0;
        GameModeController.states.TryGetValue(name, out result);
        return result;
    }

    /// <summary>
    /// Reads persistentStates the same way, so a missing name gives 0; the dictionary must exist.
    /// </summary>
    public virtual int getPersistentState(string name)
    {
        int result = 0;
        GameModeController.persistentStates.TryGetValue(name, out result);
        return result;
    }

    /// <summary>
    /// Either side may call this: the server acts at once, a client forwards the objective id and
    /// playerID to the server. Both sides log.
    /// </summary>
    public virtual void activateObjective(int id, int playerID)
    {
        if (NetworkFunctions.network.isServer)
        {
            NetworkFunctions.theInstance.activateObjective(id, playerID);
        }
        else
        {
            NetworkFunctions.network.RPC(GameNetworkCommand.ActivateObjective, RPCMode.Server, new object[]
            {
                id,
                playerID
            });
        }
        LogMgr.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("activateObjective: ", id), " by "), playerID));
    }

    /// <summary>
    /// Same routing as activateObjective, for cancelling.
    /// </summary>
    public virtual void cancelObjective(int id, int playerID)
    {
        if (NetworkFunctions.network.isServer)
        {
            NetworkFunctions.theInstance.cancelObjective(id, playerID);
        }
        else
        {
            NetworkFunctions.network.RPC(GameNetworkCommand.CancelObjective, RPCMode.Server, new object[]
            {
                id,
                playerID
            });
        }
        LogMgr.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("cancelObjective: ", id), " by "), playerID));
    }

    /// <summary>
    /// Server only. Every connected player is told first, then the local objective is reset to
    /// Inactive with no activating or cancelling player. Unlike completion and failure, there is no
    /// early return for an objective already in that state, so OnObjectiveRestarted fires on every
    /// call.
    /// </summary>
    public virtual void restartObjective(int id)
    {
        Player[] players;
        int i;
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("restartObjective not allowed on client side. Please only call this function from the server.");
            return;
        }
        LogMgr.Log(RuntimeServices.op_Addition("restartObjective: ", id));
        // Returns when the session's bool conversion is false, before any RPC is sent.
        if (!this.session)
        {
            return;
        }
        players = this.session.players;
        // Null slots in players are skipped, so only occupied slots get the RPC.
        for ( i = 0; i < players.Length; i++)
        {
            Player player = players[i];
            if (player != null)
            {
                this.session.serverNetwork.RPC(GameNetworkCommand.RestartObjective, player.networkPlayer, new object[]
                {
                    id
                });
            }
        }
        ObjectiveObject objectiveObject = null;
        // The objective id is used directly as an index into the session's dynamic object items.
        DynamicObject dynamicObject = this.session.dynamicObjects.items[id];
        // Ids whose object is missing, or whose spawnable is not an ObjectiveObject, are skipped
        // silently after the RPCs have gone out.
        if ( dynamicObject != null && (bool)dynamicObject.spawnable && typeof(ObjectiveObject).IsAssignableFrom(dynamicObject.spawnable.GetType()) )
        {
            objectiveObject = (ObjectiveObject)dynamicObject.spawnable;
            // The active counter drops only when the objective was Activated, so restarting an
            // inactive one leaves it unchanged.
            if (objectiveObject.objectiveState == ObjectiveState.Activated)
            {
                GameModeController.objectivesActive--;
            }
            objectiveObject.objectiveState = ObjectiveState.Inactive;
            // -1 here marks that no player is recorded for activating or cancelling.
            objectiveObject.playerActivated = -1;
            objectiveObject.playerCancelled = -1;
            this.OnObjectiveRestarted(objectiveObject);
        }
    }



    /// <summary>
    /// Server only. The RPCs go out to all players before the local state is checked, so a repeated
    /// completion still notifies clients but changes no counter and fires no hook. For example, an
    /// Activated objective with objectivesActive 3 and objectivesCompleted 0 ends at 2 and 1.
    /// </summary>
    public virtual void completeObjective(int id)
    {
        Player[] players;
        int i;
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("completeObjective not allowed on client side. Please only call this function from the server.");
            return;
        }
        LogMgr.Log(RuntimeServices.op_Addition("completeObjective: ", id));
        if (!this.session)
        {
            return;
        }
        players = this.session.players;
        for ( i = 0; i < players.Length; i++)
        {
            Player player = players[i];
            if (player != null)
            {
                this.session.serverNetwork.RPC(GameNetworkCommand.CompleteObjective, player.networkPlayer, new object[]
                {
                    id
                });
            }
        }
        ObjectiveObject objectiveObject = null;
        DynamicObject dynamicObject = this.session.dynamicObjects.items[id];
        if ( dynamicObject != null && (bool)dynamicObject.spawnable && typeof(ObjectiveObject).IsAssignableFrom(dynamicObject.spawnable.GetType()) )
        {
            objectiveObject = (ObjectiveObject)dynamicObject.spawnable;
            // Completing twice returns here, so objectivesCompleted counts each objective once.
            if (objectiveObject.objectiveState == ObjectiveState.Completed)
            {
                return;
            }
            if (objectiveObject.objectiveState == ObjectiveState.Activated)
            {
                GameModeController.objectivesActive--;
            }
            objectiveObject.objectiveState = ObjectiveState.Completed;
            GameModeController.objectivesCompleted++;
            this.OnObjectiveCompleted(objectiveObject);
        }
    }



    /// <summary>
    /// Server only. Same order as completeObjective: every player is notified, then the local
    /// objective moves to Failed and objectivesFailed rises by one.
    /// </summary>
    public virtual void failObjective(int id)
    {
        Player[] players;
        int i;
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("failObjective not allowed on client side. Please only call this function from the server.");
            return;
        }
        LogMgr.Log(RuntimeServices.op_Addition("failObjective: ", id));
        if (!this.session)
        {
            return;
        }
        players = this.session.players;
        for ( i = 0; i < players.Length; i++)
        {
            Player player = players[i];
            if (player != null)
            {
                this.session.serverNetwork.RPC(GameNetworkCommand.FailObjective, player.networkPlayer, new object[]
                {
                    id
                });
            }
        }
        ObjectiveObject objectiveObject = null;
        DynamicObject dynamicObject = this.session.dynamicObjects.items[id];
        if ( dynamicObject != null && (bool)dynamicObject.spawnable && typeof(ObjectiveObject).IsAssignableFrom(dynamicObject.spawnable.GetType()) )
        {
            objectiveObject = (ObjectiveObject)dynamicObject.spawnable;
            // As in completeObjective, failing twice returns here, and objectivesActive drops
            // only when the objective leaves the Activated state.
            if (objectiveObject.objectiveState == ObjectiveState.Failed)
            {
                return;
            }
            if (objectiveObject.objectiveState == ObjectiveState.Activated)
            {
                GameModeController.objectivesActive--;
            }
            objectiveObject.objectiveState = ObjectiveState.Failed;
            GameModeController.objectivesFailed++;
            this.OnObjectiveFailed(objectiveObject);
        }
    }

    /// <summary>
    /// Uses the defaults teamID -1, no controller script and not an objective.
    /// </summary>
    public virtual int spawnItem(int itemID, string tag, Vector3 position, Quaternion rotation)
    {
        return this.spawnItem(itemID, tag, position, rotation, -1, string.Empty, false);
    }

    /// <summary>
    /// Returns the new object's id, or -1 on a client or when createObject returns null. Only a
    /// created object is sent to all players in the session.
    /// </summary>
    public virtual int spawnItem(int itemID, string tag, Vector3 position, Quaternion rotation, int teamID, string controllerScriptName, bool objective)
    {
        int result;
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("spawnItem not allowed on client side. Please only call this function from the server.");
            result = -1;
        }
        else
        {
            // The objective argument is passed to createObject as is, so an objective spawned here
            // is not added to the static objectives list by this method.
            DynamicObject dynamicObject = ServerScript.theInstance.createObject("Spawned Item", -1, itemID, tag, -1f, -1f, -1, teamID, 0, 0, 0, position, rotation, controllerScriptName, false, objective);
            if (dynamicObject != null)
            {
                ServerScript.spawnObjectForAllPlayers(dynamicObject, this.session);
                result = dynamicObject.id;
            }
            else
            {
                result = -1;
            }
        }
        return result;
    }

    /// <summary>
    /// Like spawnItem, but team is -1, objective is false, and tier and level are passed through;
    /// it returns the id or -1.
    /// </summary>
    public virtual int spawnOperable(int itemID, string tag, int tier, int level, string controllerScriptName, Vector3 position, Quaternion rotation)
    {
        int result;
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("spawnOperable not allowed on client side. Please only call this function from the server.");
            result = -1;
        }
        else
        {
            DynamicObject dynamicObject = ServerScript.theInstance.createObject("Spawned Operable", -1, itemID, tag, -1f, -1f, -1, -1, 0, tier, level, position, rotation, controllerScriptName, false, false);
            if (dynamicObject != null)
            {
                ServerScript.spawnObjectForAllPlayers(dynamicObject, this.session);
                result = dynamicObject.id;
            }
            else
            {
                result = -1;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the id or -1. The object is created with a fixed item id and the "Airdrop"
    /// controller script, and the requested itemID is stored in type.
    /// </summary>
    public virtual int spawnAirdrop(int itemID, string tag, Vector3 position, Quaternion rotation)
    {
        int result;
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("spawnAirdrop not allowed on client side. Please only call this function from the server.");
            result = -1;
        }
        else
        {
            DynamicObject dynamicObject = ServerScript.theInstance.createObject("Airdrop", -1, 484, tag, -1f, -1f, -1, -1, 0, 0, 0, position, rotation, "Airdrop", false, false);
            if (dynamicObject != null)
            {
                // type is set before spawnObjectForAllPlayers, so players receive the object with
                // the requested itemID already in it.
                dynamicObject.type = itemID;
                ServerScript.spawnObjectForAllPlayers(dynamicObject, this.session);
                result = dynamicObject.id;
            }
            else
            {
                result = -1;
            }
        }
        return result;
    }

    /// <summary>
    /// Same pattern as the queries below: a client asks ClientScript, the server asks the session,
    /// and a process that is neither returns 0.
    /// </summary>
    public virtual int getTopScoringTeam()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.getTopScoringTeam();
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.getTopScoringTeam();
        }
        return 0;
    }

    /// <summary>
    /// index is passed unchanged to whichever side answers; 0 when neither client nor server.
    /// </summary>
    public virtual int getPlayerIDByScore(int index)
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.getPlayerIDByScore(index);
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.getPlayerIDByScore(index);
        }
        return 0;
    }

    /// <summary>
    /// The client result is cast to int; the server value is returned as is.
    /// </summary>
    public virtual int getAttackingTeam()
    {
        if (NetworkFunctions.network.isClient)
        {
            return (int)ClientScript.theInstance.getAttackingTeam();
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.getAttackingTeam();
        }
        return 0;
    }

    /// <summary>
    /// Same routing as getAttackingTeam, including the int cast on the client.
    /// </summary>
    public virtual int getDefendingTeam()
    {
        if (NetworkFunctions.network.isClient)
        {
            return (int)ClientScript.theInstance.getDefendingTeam();
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.getDefendingTeam();
        }
        return 0;
    }

    public virtual int getRemainingTeam()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.getRemainingTeam();
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.getRemainingTeam();
        }
        return 0;
    }

    /// <summary>
    /// Returns null instead of 0 when neither client nor server.
    /// </summary>
    public virtual Player getRemainingPlayer()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.getRemainingPlayer();
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.getRemainingPlayer();
        }
        return null;
    }

    public virtual int getRemainingTeams()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.getRemainingTeams();
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.getRemainingTeams();
        }
        return 0;
    }

    public virtual int getRemainingPlayers()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.getRemainingPlayers();
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.getRemainingPlayers();
        }
        return 0;
    }

    /// <summary>
    /// 0 when neither client nor server.
    /// </summary>
    public virtual float getTimeRemaining()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.getTimeRemaining();
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.getTimeRemaining();
        }
        return 0f;
    }

    /// <summary>
    /// 0 when neither client nor server.
    /// </summary>
    public virtual float getCurrentGameTime()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.getCurrentGameTime();
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.getCurrentGameTime();
        }
        return 0f;
    }

    /// <summary>
    /// A client asks ClientScript, while the server computes the total from the session's gameTime
    /// times 60, so a gameTime of 10 gives 600.
    /// </summary>
    public virtual float getTotalTime()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.getTotalTime();
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.gameTime * 60;
        }
        return 0f;
    }

    /// <summary>
    /// Both sides get gameMode.minScoreDifference, so gameMode must have been set by
    /// setGameSession.
    /// </summary>
    public virtual int getScoreLimit()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.getScoreLimit(this.gameMode.minScoreDifference);
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.getScoreLimit(this.gameMode.minScoreDifference);
        }
        return 0;
    }

    public virtual int getPlayersInMatch()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.getPlayersInMatch();
        }
        if (NetworkFunctions.network.isServer)
        {
            return this.session.getPlayersInMatch();
        }
        return 0;
    }

    /// <summary>
    /// A client returns ClientScript's answer directly; the server asks the session; otherwise
    /// false.
    /// </summary>
    public virtual bool isEliminated()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.isEliminated();
        }
        bool result;
        if (NetworkFunctions.network.isServer)
        {
            result = this.session.isEliminated();
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Same routing as isEliminated, with false as the fallback.
    /// </summary>
    public virtual bool isTimeExpired()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.isTimeExpired();
        }
        bool result;
        if (NetworkFunctions.network.isServer)
        {
            result = this.session.isTimeExpired();
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Passes gameMode.minScoreDifference on both sides, so gameMode must be set; false otherwise.
    /// </summary>
    public virtual bool isScoreLimit()
    {
        if (NetworkFunctions.network.isClient)
        {
            return ClientScript.theInstance.isScoreLimit(this.gameMode.minScoreDifference);
        }
        bool result;
        if (NetworkFunctions.network.isServer)
        {
            result = this.session.isScoreLimit(this.gameMode.minScoreDifference);
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Player ids are array indices into the client's or the session's player array. An id outside
    /// 0 to length minus 1 gives null, so with 8 slots, id 8 or -1 returns null.
    /// </summary>
    public virtual Player findPlayer(int id)
    {
        if (NetworkFunctions.network.isClient)
        {
            if (id < 0 || id >= Extensions.get_length(ClientScript.players))
            {
                return null;
            }
            return ClientScript.players[id];
        }
        else
        {
            // A process that is neither client nor server finds no player.
            if (!NetworkFunctions.network.isServer)
            {
                return null;
            }
            if (id < 0 || id >= Extensions.get_length(this.session.players))
            {
                return null;
            }
            return this.session.players[id];
        }
    }

    /// <summary>
    /// Server only; on a client it logs an error and returns.
    /// </summary>
    public virtual void applyPlayerDamage(int playerID, int aDamage, int method)
    {
        if (NetworkFunctions.network.isClient)
        {
            LogMgr.LogError("applyPlayerDamage not allowed on client side. Please only call this function from the server.");
            return;
        }
        ClientScript.theInstance.applyPlayerDamage2(aDamage, 0, playerID, playerID, method, 0f);
    }

    /// <summary>
    /// Linear search of the static objective list; the first entry with a matching id wins. Entries
    /// whose bool conversion is false are skipped, and objectives must not be null.
    /// </summary>
    public virtual ObjectiveObject findObjectiveObject(int id)
    {
        ObjectiveObject result;
        int objectiveIndex;
        ObjectiveObject[] searchObjectives;
        int objectiveCount;
        objectiveIndex = 0;
        searchObjectives = GameModeController.objectives;
        for ( objectiveCount = searchObjectives.Length; objectiveIndex < objectiveCount ; objectiveIndex++ )
        {
            if ((bool)searchObjectives[objectiveIndex] && searchObjectives[objectiveIndex].id == id)
            {
                result = searchObjectives[objectiveIndex];
                return result;
            }
        }
        return null;

    }

    /// <summary>
    /// Same search as findObjectiveObject, matched by tagName with ordinal string equality; it
    /// returns the first hit or null.
    /// </summary>
    public virtual ObjectiveObject findObjectiveObjectByTag(string tagName)
    {
        ObjectiveObject result;
        int objectiveIndex;
        ObjectiveObject[] searchObjectives;
        int objectiveCount;
        objectiveIndex = 0;
        searchObjectives = GameModeController.objectives;
        for ( objectiveCount = searchObjectives.Length; objectiveIndex < objectiveCount ; objectiveIndex++ )
        {
            if ((bool)searchObjectives[objectiveIndex] && searchObjectives[objectiveIndex].tagName == tagName)
            {
                result = searchObjectives[objectiveIndex];
                return result;
            }
        }
        return null;

    }

    /// <summary>
    /// The id indexes straight into the client's or the session's dynamic objects; an empty slot
    /// gives null, otherwise the slot's spawnable, which may itself be null.
    /// </summary>
    public virtual SpawnableObject findSpawnableObject(int id)
    {
        DynamicObject[] sourceObjects = null;
        if (NetworkFunctions.network.isClient)
        {
            sourceObjects = ClientScript.dynamicObjects;
        }
        else if (NetworkFunctions.network.isServer)
        {
            sourceObjects = this.session.dynamicObjects.items;
        }
        // If the process is neither client nor server, sourceObjects stays null and this throws; ids are
        // not range-checked either.
        DynamicObject dynamicObject = sourceObjects[id];
        if (dynamicObject == null)
        {
            return null;
        }
        return dynamicObject.spawnable;
    }

    /// <summary>
    /// Scans the client's or the session's dynamic objects in array order and returns the first
    /// object's spawnable whose item id matches.
    /// </summary>
    public virtual SpawnableObject findSpawnableObjectByItem(int itemID)
    {
        DynamicObject[] sourceObjects = null;
        if (NetworkFunctions.network.isClient)
        {
            sourceObjects = ClientScript.dynamicObjects;
        }
        else if (NetworkFunctions.network.isServer)
        {
            sourceObjects = this.session.dynamicObjects.items;
        }
        DynamicObject[] searchObjects = sourceObjects;
        int objectIndex = 0;
        int objectCount = searchObjects.Length;
        while (objectIndex < objectCount)
        {
            DynamicObject dynamicObject = searchObjects[objectIndex];
            // Null slots are skipped, but each remaining object is expected to have a non-null
            // item.
            if (dynamicObject != null && dynamicObject.item.id == itemID)
            {
                return dynamicObject.spawnable;
            }
            objectIndex++;
        }
        return null;
    }

    /// <summary>
    /// Same scan as findSpawnableObjectByItem, matched on the dynamic object's tag with ordinal
    /// string equality.
    /// </summary>
    public virtual SpawnableObject findSpawnableObjectByTag(string tagName)
    {
        DynamicObject[] sourceObjects = null;
        if (NetworkFunctions.network.isClient)
        {
            sourceObjects = ClientScript.dynamicObjects;
        }
        else if (NetworkFunctions.network.isServer)
        {
            sourceObjects = this.session.dynamicObjects.items;
        }
        DynamicObject[] searchObjects = sourceObjects;
        int objectIndex = 0;
        int objectCount = searchObjects.Length;
        while (objectIndex < objectCount)
        {
            DynamicObject dynamicObject = searchObjects[objectIndex];
            if (dynamicObject != null && dynamicObject.tag == tagName)
            {
                return dynamicObject.spawnable;
            }
            objectIndex++;
        }
        return null;
    }

    /// <summary>
    /// Collects the spawnable of every object whose item id matches, in array order. It returns
    /// null only when neither side applies, and an empty array when nothing matches.
    /// </summary>
    public virtual SpawnableObject[] findSpawnableObjectsByItem(int itemID)
    {
        DynamicObject[] sourceObjects = null;
        if (NetworkFunctions.network.isClient)
        {
            sourceObjects = ClientScript.dynamicObjects;
        }
        else if (NetworkFunctions.network.isServer)
        {
            sourceObjects = this.session.dynamicObjects.items;
        }
        if (sourceObjects == null)
        {
            return null;
        }
        UnityScript.Lang.Array matches = new UnityScript.Lang.Array();
        DynamicObject[] searchObjects = sourceObjects;
        int objectIndex = 0;
        int objectCount = searchObjects.Length;
        while (objectIndex < objectCount)
        {
            DynamicObject dynamicObject = searchObjects[objectIndex];
            if (dynamicObject != null && dynamicObject.item.id == itemID)
            {
                // The spawnable is added as is, so an entry in the result can be null when a
                // matching object has no spawnable.
                matches.Add(dynamicObject.spawnable);
            }
            objectIndex++;
        }
        // ToBuiltin copies the collected values into a typed SpawnableObject array.
        return matches.ToBuiltin(typeof(SpawnableObject)) as SpawnableObject[];
    }

    /// <summary>
    /// Like findSpawnableObjectsByItem but matched on tag: null when neither side applies, an empty
    /// array when nothing matches.
    /// </summary>
    public virtual SpawnableObject[] findSpawnableObjectsByTag(string tagName)
    {
        DynamicObject[] sourceObjects = null;
        if (NetworkFunctions.network.isClient)
        {
            sourceObjects = ClientScript.dynamicObjects;
        }
        else if (NetworkFunctions.network.isServer)
        {
            sourceObjects = this.session.dynamicObjects.items;
        }
        if (sourceObjects == null)
        {
            return null;
        }
        UnityScript.Lang.Array matches = new UnityScript.Lang.Array();
        DynamicObject[] searchObjects = sourceObjects;
        int objectIndex = 0;
        int objectCount = searchObjects.Length;
        while (objectIndex < objectCount)
        {
            DynamicObject dynamicObject = searchObjects[objectIndex];
            if (dynamicObject != null && dynamicObject.tag == tagName)
            {
                matches.Add(dynamicObject.spawnable);
            }
            objectIndex++;
        }
        return matches.ToBuiltin(typeof(SpawnableObject)) as SpawnableObject[];
    }

    /// <summary>
    /// Returns null when the objective list was never built, and an empty array when no live
    /// objective has the tag.
    /// </summary>
    public virtual ObjectiveObject[] findObjectiveObjectsByTag(string tagName)
    {
        if (GameModeController.objectives == null)
        {
            return null;
        }
        UnityScript.Lang.Array matches = new UnityScript.Lang.Array();
        ObjectiveObject[] searchObjectives = GameModeController.objectives;
        int objectiveIndex = 0;
        int objectiveCount = searchObjectives.Length;
        while (objectiveIndex < objectiveCount)
        {
            ObjectiveObject objectiveObject = searchObjectives[objectiveIndex];
            // The bool conversion skips null or destroyed entries before the tag is compared.
            if (objectiveObject && objectiveObject.tagName == tagName)
            {
                matches.Add(objectiveObject);
            }
            objectiveIndex++;
        }
        return matches.ToBuiltin(typeof(ObjectiveObject)) as ObjectiveObject[];
    }

    /// <summary>
    /// Empty default body, so a mode that doesn't override it does nothing here.
    /// </summary>
    public virtual void OnMatchAwake()
    {
    }

    /// <summary>
    /// Empty default body for a mode to override.
    /// </summary>
    public virtual void OnMatchBegin()
    {
    }

    /// <summary>
    /// Empty default body for a mode to override.
    /// </summary>
    public virtual void OnRoundBegin()
    {
    }

    /// <summary>
    /// Empty default body; receives the round winner.
    /// </summary>
    public virtual void OnRoundEnd(int winner)
    {
    }

    /// <summary>
    /// Empty default body; receives the match winner.
    /// </summary>
    public virtual void OnMatchEnd(int winner)
    {
    }

    /// <summary>
    /// Empty default body for a mode to override.
    /// </summary>
    public virtual void OnUpdate()
    {
    }

    /// <summary>
    /// Empty default body; receives the state name and its new value.
    /// </summary>
    public virtual void OnStateChanged(string name, int state)
    {
    }

    /// <summary>
    /// Called by destroyPlayer only after its server and client guards pass; empty by default.
    /// </summary>
    public virtual void OnDestroyPlayer(int playerID, bool playerLeft)
    {
    }

    /// <summary>
    /// Empty default body; receives the joining player.
    /// </summary>
    public virtual void OnPlayerJoined(Player p)
    {
    }

    /// <summary>
    /// Empty default body for a mode to override.
    /// </summary>
    public virtual void OnObjectiveActivated(ObjectiveObject o)
    {
    }

    /// <summary>
    /// Empty default body for a mode to override.
    /// </summary>
    public virtual void OnObjectiveCancelled(ObjectiveObject o)
    {
    }

    /// <summary>
    /// Called by completeObjective after the state and counters are updated; empty by default.
    /// </summary>
    public virtual void OnObjectiveCompleted(ObjectiveObject o)
    {
    }

    /// <summary>
    /// Called by failObjective after the state and counters are updated; empty by default.
    /// </summary>
    public virtual void OnObjectiveFailed(ObjectiveObject o)
    {
    }

    /// <summary>
    /// Called by restartObjective after the objective is reset to Inactive; empty by default.
    /// </summary>
    public virtual void OnObjectiveRestarted(ObjectiveObject o)
    {
    }

    /// <summary>
    /// Empty default body.
    /// </summary>
    public virtual void Main()
    {
    }
}
