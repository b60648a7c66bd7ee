/*
 * Holds the serializable settings of one game mode: limits on players, time, score and respawns,
 * team and round counts, rewards, and defaults. objectName is the type name that
 * GameControllerScript.OnMatchLoaded adds as the match's GameModeController.
 */
using System;
using UnityEngine;

[Serializable]
public class GameMode
{
    public int id;
    public int index;
    public string name;
    public string objectName;
    public bool infantryOnly;
    public int maxPlayers;
    public int minPlayers;
    public float maxTime;
    public float minTime;
    public int respawns;
    public int teams;
    public int rounds;
    public bool radar;
    public int pointsPerKill;
    public int pointsPerDeath;
    public int maxScore;
    public int minScore;
    public int xpReward;
    public int honorReward;
    public bool lateJoining;
    public int minScoreDifference;
    public float losingPenaltyRatio;

    // default match params
    public int defaultPlayers;
    public float defaultTime;
    public int defaultScore;
    public bool inverseScoring;

    /// <summary>
    /// An empty objectName makes OnMatchLoaded skip creating a controller. losingPenaltyRatio
    /// starts at 1.
    /// </summary>
    public GameMode()
    {
        objectName = string.Empty;
        losingPenaltyRatio = 1;
    }
}
