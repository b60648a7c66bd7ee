/*
 * Ends a deathmatch from the server's OnUpdate, by score or by elimination, while every other
 * callback only logs. When respawns is -1, the match ends by score at the time limit or the score
 * limit; otherwise it ends when isEliminated reports true. Free-for-all winners are player ids
 * passed as first, second and third place, and team winners are a single team id.
 */
using System;
using UnityEngine;

/// <summary>
/// Deathmatch gamemode.
/// </summary>
[Serializable]
public class Deathmatch_GameMode : GameModeController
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
            if (getTimeRemaining() <= 0)
            {
                // With respawns at -1, a timeout ranks by score: the top three players without
                // teams, or the top team with them.
                if ((gameMode.respawns == -1))
                {
                    if (gameMode.teams == 0)
                    {
                        declareWinner(getPlayerIDByScore(0), getPlayerIDByScore(1), getPlayerIDByScore(2));
                    }
                    else
                    {
                        declareWinner(getTopScoringTeam());
                    }
                }
                else if (isEliminated())
                {
                    // At a timeout, elimination ends a team match only if the remaining team is
                    // the defending one or some objectives are still incomplete; a free-for-all
                    // always passes this check.
                    if (gameMode.teams == 0 || getRemainingTeam() == getDefendingTeam() || GameModeController.objectivesCompleted < GameModeController.objectives.Length)
                    {
                        if (gameMode.teams == 0)
                        {
                            Player aPlayer = getRemainingPlayer();

                            if (aPlayer != null)
                            {
                                // A sole survivor wins alone, and -1 fills the second and third
                                // places.
                                declareWinner(aPlayer.id, -1, -1);
                            }
                            else
                            {
                                declareWinner(getPlayerIDByScore(0), getPlayerIDByScore(1), getPlayerIDByScore(2));
                            }
                        }
                        else
                        {
                            declareWinner(getRemainingTeam());
                        }
                    }
                }
            }
            else
            {
                // Before the timeout, reaching the score limit ends the match only when respawns
                // is -1.
                if ((gameMode.respawns == -1) && isScoreLimit())
                {
                    if (gameMode.teams == 0)
                    {
                        declareWinner(getPlayerIDByScore(0), getPlayerIDByScore(1), getPlayerIDByScore(2));
                    }
                    else
                    {
                        declareWinner(getTopScoringTeam());
                    }
                }
                else if (isEliminated())
                {
                    // Unlike the timeout branch, elimination here ends the match without checking
                    // the defending team or the objectives.
                    if (gameMode.teams == 0)
                    {
                        Player aPlayer = getRemainingPlayer();

                        if (aPlayer != null)
                        {
                            declareWinner(aPlayer.id, -1, -1);
                        }
                        else
                        {
                            declareWinner(getPlayerIDByScore(0), getPlayerIDByScore(1), getPlayerIDByScore(2));
                        }
                    }
                    else
                    {
                        declareWinner(getRemainingTeam());
                    }
                }
            }
        }
    }

    public override void OnObjectiveActivated(ObjectiveObject o)
    {
        LogMgr.Log("OnObjectiveActivated: " + o.id);
    }

    public override void OnObjectiveCancelled(ObjectiveObject o)
    {
        LogMgr.Log("OnObjectiveCancelled: " + o.id);
    }

    public override void OnObjectiveCompleted(ObjectiveObject o)
    {
        LogMgr.Log("OnObjectiveCompleted: " + o.id);
    }

    public override void OnObjectiveFailed(ObjectiveObject o)
    {
        LogMgr.Log("OnObjectiveFailed: " + o.id);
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
