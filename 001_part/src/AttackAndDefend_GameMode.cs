/*
 * Runs an attack-and-defend round around a timed bomb. Each update, the server completes any armed
 * primary objective whose time has run out. It ends the round for the attackers once enough
 * objectives complete, or for the defenders when objectives fail or time runs out with no bomb
 * armed. The objective callbacks feed this loop: completion sets completedTime, a cancel by a
 * non-attacker fails the objective, and a failure hands the round to the defenders at once.
 * Clients only show messages and HUD timers. The static bombExplodingTime is reset to -1 at match
 * awake, match begin and round begin, and set on clients when a bomb is armed.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Attack and Defend Game Mode
/// </summary>
[Serializable]
public class AttackAndDefend_GameMode : ObjectiveBased_GameMode
{
    /// <summary>
    /// The bomb carrier.
    /// </summary>
    [NonSerialized]
    public static int bombCarrier = -1;

    /// <summary>
    /// The points per objective.
    /// </summary>
    public int pointsPerObjective;

    /// <summary>
    /// The bomb.
    /// </summary>
    public ObjectiveObject bomb;

    /// <summary>
    /// The completed time.
    /// </summary>
    public float completedTime;

    /// <summary>
    /// The bomb site spawners.
    /// </summary>
    public SpawnableObject[] bombSiteSpawners;

    public override void OnUpdate()
    {
        //Game Mode logic is only on server
        if (NetworkFunctions.network.isServer)
        {
            // Count activated primary objectives.
            int numActivated = 0;
            // Check Objectives.
            if (GameModeController.objectives.Length > 0)

                // Check to see if the primary objective has been destroyed.
                foreach (ObjectiveObject i in GameModeController.objectives)
                {
                    // Only an armed primary objective counts toward numActivated, which later
                    // decides whether a timeout or an elimination may end the round while a bomb
                    // is ticking.
                    if (i.tagName == "PrimaryObjective" && i.objectiveState == ObjectiveState.Activated)
                    {
                        numActivated++;
                        // Player didn't disarm the bomb
                        if (Time.time > (i.timeActivated + completionTime))
                        {
                            // Example: an objective armed at Time.time 100 with completionTime 60
                            // completes on the first update after 160, unless it has left the
                            // Activated state by then.
                            completeObjective(i.id);
                        }
                    }
                }

            // The target is the smaller of objectivesRequired and the number of objectives, so a
            // map with fewer objectives than required can still be won; this branch only runs when
            // there are teams.
            if (gameMode.teams > 0 && GameModeController.objectivesCompleted == Mathf.Min(objectivesRequired, GameModeController.objectives.Length))
            {
                // OnObjectiveCompleted sets completedTime to five seconds after completion; until
                // that passes, the method returns early, so no other end condition can fire during
                // the explosion.
                if (completedTime < Time.time)
                {
                    declareRoundWinner(getAttackingTeam());
                    return;
                }
                return;
            }
            else if (gameMode.teams > 0 && GameModeController.objectivesFailed == Mathf.Min(objectivesRequired, GameModeController.objectives.Length))
            {
                declareRoundWinner(getDefendingTeam());
                return;
            }

            // Running out of time ends the round for the defenders only when no bomb is armed; an
            // armed bomb keeps the round going until it completes or is cancelled.
            if (getTimeRemaining() <= 0)
            {
                if (GameModeController.objectives.Length == 0 || numActivated == 0)
                {
                    declareRoundWinner(getDefendingTeam());
                    return;
                }
            }

            if (isEliminated())
            {
                if (gameMode.teams > 0)
                {
                    // Attackers who outlast the other team win at once; defenders who eliminate
                    // the attackers must still wait out or defuse an armed bomb.
                    if (getRemainingTeam() == getAttackingTeam() || GameModeController.objectives.Length == 0 || numActivated == 0)
                    {
                        declareRoundWinner(getRemainingTeam());
                    }
                }
                else
                {
                    // Without teams, the last player standing wins the round; if none is found,
                    // the top three scorers are declared match winners instead.
                    Player aPlayer = getRemainingPlayer();

                    if (aPlayer != null)
                    {
                        declareRoundWinner(aPlayer.id);
                    }
                    else
                    {
                        declareWinner(getPlayerIDByScore(0), getPlayerIDByScore(1), getPlayerIDByScore(2));
                    }
                }
            }
        }
    }

    public override void OnMatchAwake()
    {
        LogMgr.Log("OnMatchAwake");

        // completionTime is measured in seconds of Time.time, so an armed bomb completes 60
        // seconds after activation.
        ObjectiveBased_GameMode.completionTime = 60;
        this.objectivesRequired = 1;
        this.pointsPerObjective = 1;
        ObjectiveBased_GameMode.bombExplodingTime = -1;
    }

    public override void OnMatchBegin()
    {
        ObjectiveBased_GameMode.bombExplodingTime = -1;
        LogMgr.Log("OnMatchBegin");
    }

    public override void OnRoundBegin()
    {
        ObjectiveBased_GameMode.bombExplodingTime = -1;

        LogMgr.Log("objectives: " + GameModeController.objectives.Length);

        if (NetworkFunctions.network.isServer)
        {
            this.bombSiteSpawners = findSpawnableObjectsByTag("SpawnController");
            foreach (SpawnableObject i in this.bombSiteSpawners)
            {
                // Unity's integer Random.Range excludes the upper bound, so each spawner gets a
                // state from 0 to 254.
                i.setState(UnityEngine.Random.Range(0, 255));
            }
        }

        if (NetworkFunctions.network.isClient)
        {
            Player localPlayer = findPlayer(ClientScript.playerID);

            // When the local player is not found, the message names the attacking team instead of
            // telling the player their role.
            if (localPlayer != null)
            {
                if (getAttackingTeam() == localPlayer.teamID)
                    GameControllerScript.printMessage(Language.getText("Game Mode", "Your team is ATTACKING!"), Color.yellow);
                if (getDefendingTeam() == localPlayer.teamID)
                    GameControllerScript.printMessage(Language.getText("Game Mode", "Your team is DEFENDING!"), Color.yellow);
            }
            else
                GameControllerScript.printMessage(Language.getText("Game Mode", "^0 is ATTACKING!").Replace("^0", GameControllerScript.theHudController.getTeamName(getAttackingTeam())), Color.yellow);
        }

        LogMgr.Log("OnRoundBegin");
    }

    public override void OnRoundEnd(int winner)
    {
        LogMgr.Log("OnRoundEnd: " + winner);

        if (NetworkFunctions.network.isServer)
        {
            // winner is passed straight to addScore, so it is whatever id the round was declared
            // for: a team id in team play, or a player id otherwise.
            this.addScore(winner, this.pointsPerObjective);
        }
        if (NetworkFunctions.network.isClient)
        {
            HUDController.OnEndGame();
        }
    }

    public override void OnMatchEnd(int winner)
    {
        LogMgr.Log("OnMatchEnd: " + winner);
    }

    public override void OnObjectiveActivated(ObjectiveObject o)
    {
        LogMgr.Log("Attack & Defend Activate Object " + o.tagName);

        if (o.tagName == "PrimaryObjective")
        {
            if (NetworkFunctions.network.isClient)
            {
                GameControllerScript.printMessage(Language.getText("Game Mode", "Bomb Armed!"), Color.red);
                // Each client works out the explosion time from its own clock; for example, a bomb
                // armed at 30 with completionTime 60 shows a countdown to 90.
                ObjectiveBased_GameMode.bombExplodingTime = Time.time + ObjectiveBased_GameMode.completionTime;
                HUDController.OnPlantedBomb(Time.time + ObjectiveBased_GameMode.completionTime);
            }
        }
    }

    public override void OnObjectiveCancelled(ObjectiveObject o)
    {
        LogMgr.Log("OnObjectiveCancelled: " + o.id);

        // A cancel by an attacker is ignored, so only a cancel by someone else becomes a failed
        // objective; findPlayer must find the cancelling player here.
        if (this.getAttackingTeam() == this.findPlayer(o.playerCancelled).teamID)
        {
            return;
        }

        //Game Mode logic is only on server
        if (NetworkFunctions.network.isServer)
        {
            failObjective(o.id);
        }
    }

    public override void OnObjectiveCompleted(ObjectiveObject o)
    {
        LogMgr.Log("OnObjectiveCompleted: " + o.id);

        //Explosion
        if (NetworkFunctions.network.isClient)
        {
            GameControllerScript.printMessage(Language.getText("Game Mode", "Bomb Exploding!"), Color.red);
        }

        if (NetworkFunctions.network.isServer)
        {
            // OnUpdate waits for this five-second delay to pass before declaring the attackers the
            // winners.
            completedTime = Time.time + 5.0f;

            this.addPlayerCapture(o.playerActivated, 1);
            this.rewardPlayer(o.playerActivated, "Target Destroyed", 10, 10);
            this.addPlayerScore(o.playerActivated, 10);
        }
    }

    public override void OnObjectiveFailed(ObjectiveObject o)
    {
        LogMgr.Log("OnObjectiveFailed: " + o.id);

        if (NetworkFunctions.network.isServer)
        {
            // A single defuse ends the round for the defenders immediately, and the defuser is
            // rewarded after that.
            this.declareRoundWinner(this.getDefendingTeam());

            this.addPlayerCapture(o.playerCancelled, 1);
            this.rewardPlayer(o.playerCancelled, "Bomb Disarmed", 10, 10);
            this.addPlayerScore(o.playerCancelled, 10);
        }
        else
            GameControllerScript.printMessage(Language.getText("Game Mode", "Bomb Defused!"), Color.red);
    }

    public override void OnObjectiveRestarted(ObjectiveObject o)
    {
        LogMgr.Log("OnObjectiveRestarted: " + o.id);
    }

    public override void OnStateChanged(string name, int state)
    {
        LogMgr.Log("OnStateChanged: " + name + ", " + state);
    }

    public override void OnDestroyPlayer(int p, bool left)
    {
        // Only clients release players from detonation sites, and only when objectives exist.
        if (!NetworkFunctions.network.isClient || GameModeController.objectives.Length <= 0)
        {
            return;
        }

        // Check to see if the primary objective has been destroyed.
        foreach (ObjectiveObject i in GameModeController.objectives)
        {
            if (i.tagName == "PrimaryObjective")
            {
                DetonationSiteScript dtSite = (DetonationSiteScript)i.GetComponent(typeof(DetonationSiteScript));
                // Tells the detonation site of every primary objective that the destroyed player
                // has left it; each such objective must carry a DetonationSiteScript.
                dtSite.playerExit(this.findPlayer(p).networkPlayerController.thePlayerController);
            }
        }
    }
}
