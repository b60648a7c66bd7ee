/*
 * Holds a player ID set through setPlayerID, default -1, beside a 16-slot collision buffer.
 */
using System;
using UnityEngine;

[Serializable]
public class BloodSplatterLeavings : MonoBehaviour
{
	private ParticleCollisionEvent[] collisionEvents = new ParticleCollisionEvent[16];
	private int playerID = -1;

	public virtual void setPlayerID(int id)
	{
		playerID = id;
	}
}
