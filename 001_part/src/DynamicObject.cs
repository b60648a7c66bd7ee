/*
 * Holds the serializable record for one object placed in a match. It covers identity and network
 * IDs, owner, team, health, current and original transforms, respawn timing, and links to an
 * inventory item and a spawnable prefab. GameControllerScript counts these records by the item's
 * type.
 */
using UnityEngine;

[System.Serializable]
public class DynamicObject
{
    public string name;
    public int id;
    public int networkID;
    public string tag;
    public bool objective;
    public int type;
    public int owner;
    public int tier;
    public int level;
    public int teamID;
    public int defaultState;
    public InventoryItem item;
    public int health;
    public Vector3 position;
    public Vector3 position2;
    public Quaternion rotation;
    public float respawnTime;
    public float autoDestructTime;
    public int originalHealth;
    public Vector3 originalPosition;
    public Quaternion originalRotation;
    public SpawnableObject spawnable;
    public string controllerScriptName;
    public float respawnTimer;
    public bool isRespawnable;

    /// <summary>
    /// Every integer identifier starts at -1, which the code uses as "not set", and health starts
    /// at 1000. Fields not set here keep their C# or Unity defaults.
    /// </summary>
    public DynamicObject()
    {
        name = string.Empty;
        id = -1;
        networkID = -1;
        type = -1;
        owner = -1;
        tier = -1;
        level = -1;
        teamID = -1;
        health = 1000;
        controllerScriptName = string.Empty;
    }
}
