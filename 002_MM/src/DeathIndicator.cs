using UnityEngine;

/// <summary>
/// A marker where a player died, in the team's colour, shown for a few seconds from timer.
/// </summary>
public class DeathIndicator
{
	public Vector3 position;

	public int teamID;

	public float timer;

	public DeathIndicator(Vector3 position, int teamID)
	{
		this.position = position;
		this.teamID = teamID;
		timer = Time.time;
	}
}
