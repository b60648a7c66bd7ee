/*
 * Deserializes a table of GameMode records from a BinaryStream into the static items array, and
 * lets callers look records up by id, either as the object or as its array position. load must run
 * before either lookup, because both read items.Length and would throw on a null array. Each
 * record starts with its own byte that decides which trailing fields are present, so one stream
 * can hold records with different layouts.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class GameModeManager : MonoBehaviour
{
    [NonSerialized]
    public static GameMode[] items;

    public static void load(BinaryStream b)
    {
        // The record count is read first as a 16-bit value. A count of zero leaves an empty array,
        // so both lookups return their not-found result.
        items = new GameMode[b.ReadInt16()];
        int v;
        v = default(int);
        GameMode gameMode = null;
        int length = items.Length;
        for (int j = 0; j < length; j++)
        {
            // v is read fresh for each record and gates the optional tail. At 4 or more, the
            // default players, time, score and inverseScoring fields follow; at 5 or more,
            // losingPenaltyRatio also follows. Below 4, those fields keep the values a new
            // GameMode starts with.
            v = b.ReadByte();
            gameMode = new GameMode();
            gameMode.id = b.ReadInt16();
            gameMode.name = b.ReadString();
            gameMode.objectName = b.ReadString();
            gameMode.infantryOnly = b.ReadBoolean();
            gameMode.maxPlayers = b.ReadByte();
            gameMode.minPlayers = b.ReadByte();
            gameMode.maxTime = b.ReadFloat();
            gameMode.minTime = b.ReadFloat();
            gameMode.respawns = b.ReadInt16();
            gameMode.teams = b.ReadByte();
            gameMode.rounds = b.ReadByte();
            gameMode.radar = b.ReadBoolean();
            gameMode.pointsPerKill = b.ReadInt16();
            gameMode.pointsPerDeath = b.ReadInt16();
            gameMode.maxScore = b.ReadInt32();
            gameMode.minScore = b.ReadInt32();
            gameMode.xpReward = b.ReadInt16();
            gameMode.honorReward = b.ReadInt16();
            gameMode.lateJoining = b.ReadBoolean();
            gameMode.minScoreDifference = b.ReadInt32();
            if (v >= 4)
            {
                gameMode.defaultPlayers = b.ReadByte();
                gameMode.defaultTime = b.ReadFloat();
                gameMode.defaultScore = b.ReadInt32();
                gameMode.inverseScoring = b.ReadBoolean();
            }
            if (v >= 5)
            {
                gameMode.losingPenaltyRatio = b.ReadFloat();
            }
            // index records the array slot, which is the same position getItemIndex returns for
            // this id.
            gameMode.index = j;
            items[j] = gameMode;
        }
    }

    /// <summary>
    /// Linear scan that returns the first non-null record whose id matches, or null when none does.
    /// With duplicate ids, the earliest slot wins.
    /// </summary>
    public static GameMode getItem(int id)
    {
        int num = 0;
        GameMode[] array = items;
        for (int length = array.Length; num < length; num++)
        {
            if (array[num] != null && array[num].id == id)
            {
                return array[num];
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan as getItem, but returns the slot position, with -1 meaning not found.
    /// </summary>
    public static int getItemIndex(int id)
    {
        int index = 0;
        int length = items.Length;
        for (; index < length; index++)
        {
            if (items[index] != null && items[index].id == id)
            {
                return index;
            }
        }
        return -1;
    }
}
