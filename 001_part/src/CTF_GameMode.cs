using System;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Capture the flag gamemode.
/// </summary>
[Serializable]
public class CTF_GameMode : GameModeController
{
    public override void OnMatchAwake()
    {
        LogMgr.Log("OnMatchAwake");
    }

    public override void OnMatchBegin()
    {
        LogMgr.Log("OnMatchBegin");
    }

    public override void OnRoundBegin()
    {
        LogMgr.Log("OnRoundBegin");
    }

    public override void OnRoundEnd(int winner)
    {
        LogMgr.Log("OnRoundEnd: " + winner);
    }

    public override void OnMatchEnd(int winner)
    {
        LogMgr.Log("OnMatchEnd: " + winner);
    }

    public override void OnUpdate()
    {
        //Game Mode logic is only on server
        if (NetworkFunctions.network.isServer)
        {
            /* Check to see if game is timed out or there is a score limit for objectives being captured. */
            if (isScoreLimit() || getTimeRemaining() <= 0)
            {
                // With teams set to 0, the mode is free-for-all and the top three players are
                // ranked by score. Otherwise the highest-scoring team wins.
                if (gameMode.teams == 0)
                {
                    declareWinner(getPlayerIDByScore(0), getPlayerIDByScore(1), getPlayerIDByScore(2));
                }
                else
                {
                    declareWinner(getTopScoringTeam());
                }
            }
        }
    }

    public override void OnObjectiveActivated(ObjectiveObject o)
    {
        LogMgr.Log("OnObjectiveActivated: " + o.id);

        // Activating a flag completes it at once, so a capture has no hold time.
        completeObjective(o.id);
    }

    public override void OnObjectiveCancelled(ObjectiveObject o)
    {
        LogMgr.Log("OnObjectiveCancelled: " + o.id);

        // No one can cancel an objective since flags are used.
        failObjective(o.id);
    }

    public override void OnObjectiveCompleted(ObjectiveObject o)
    {
        // Complete an objective, in this instance a player is capturing the flag
        LogMgr.Log("Flag Captured: " + o);

        //Game Mode logic is only on server
        if (NetworkFunctions.network.isServer)
        {
            // A capture is worth 100 team points. If the capturing player is no longer found, no
            // score is given, but the flag is still reset.
            Player localPlayer = findPlayer(o.playerActivated);

            if (localPlayer != null)
            {                
                addScore(localPlayer.teamID, 100);
            }
            // one-time captured, restart flag
            restartObjective(o.id);
        }
    }

    public override void OnObjectiveFailed(ObjectiveObject o)
    {
        // Fail an objective, in this instance a player is returning the flag
        LogMgr.Log("Flag Returned: " + o);

        //Game Mode logic is only on server
        if (NetworkFunctions.network.isServer)
        {
            // A return is worth 10 team points to the returner's team. The flag is always
            // restarted, even when the returner is not found.
            Player localPlayer = findPlayer(o.playerCancelled);

            if (localPlayer != null)
            {
                addScore(localPlayer.teamID, 10);
            }
            // return flag
            restartObjective(o.id);
        }
    }

    public override void OnObjectiveRestarted(ObjectiveObject o)
    {
        LogMgr.Log("OnObjectiveRestarted: " + o.id);
    }

    public override void OnStateChanged(string name, int state)
    {
        LogMgr.Log("OnStateChanged: " + name + ", " + state);
    }
}
