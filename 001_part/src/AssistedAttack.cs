/*
 * Records which player assisted in an attack and the Time.time when the record was made.
 */
using UnityEngine;

[System.Serializable]
public class AssistedAttack
	{
	/// <summary>
	/// Excluded from serialization, so only assistTime survives it.
	/// </summary>
	[System.NonSerialized]
	public Player player;
	public float assistTime;
	
	public AssistedAttack (Player p)
		{
		player=p;
		assistTime=Time.time;
		}
		
	}
