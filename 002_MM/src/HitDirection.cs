using UnityEngine;

/// <summary>
/// Where a hit on the local player came from and when, for the HUD's hit indicators.
/// </summary>
public class HitDirection
{
	public Vector3 location;

	public float timer;

	public HitDirection(Vector3 location)
	{
		this.location = location;
		timer = Time.time;
	}
}
