/*
 * Holds server-side settings for a dynamic object: its type, operable type, health and respawn
 * time.
 */
using UnityEngine;

[System.Serializable] 
public class DynamicServerObject  : MonoBehaviour                             
{
	public DynamicType dynamicType;
	public OperableType typeID;
	public int health;
	public float respawnTime;

    /// <summary>
    /// A health of -1 marks it as unset, and the respawn time defaults to half a second.
    /// </summary>
    public DynamicServerObject()
    {
        health = -1;
        respawnTime = 0.5f;
    }
}
