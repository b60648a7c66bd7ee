/*
 * Named zone with a center position and spawn points; the constructor leaves spawnPoints null.
 */
using UnityEngine;

[System.Serializable]
public class Zone {
	public string name;
	public Vector3 position;
	public Transform[] spawnPoints;

	public Zone(string theName, Vector3 center) {
		name = theName;
		position = center;
	}
}
