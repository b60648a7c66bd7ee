using UnityEngine;

/// <summary>
/// An object whose health bar HUDCtrl shows for a while after it takes damage: the object
/// (IActor), where to draw the bar (transform, bounds), and the time it disappears (timer).
/// </summary>
public class HealthBarDisplay
{
	/// <summary>
	/// Seconds a bar stays after the last damage.
	/// </summary>
	public static float duration = 3f;

	public IActor actor;

	public int spawnableID;

	public int objectIndex;

	public bool occupied;

	public float healthPercent;

	public float timer;

	public Transform transform;

	public Bounds bounds;

	public HealthBarDisplay(IActor actor, Transform transform, Bounds bounds, bool occupied)
	{
		this.actor = actor;
		this.transform = transform;
		this.bounds = bounds;
		this.occupied = occupied;
		spawnableID = actor.GetID();
		timer = Time.time + duration;
	}

	public void UpdateHealth()
	{
		int max = actor.GetMaxHealth();
		healthPercent = max > 0 ? Mathf.Clamp01((float)actor.GetHealth() / max) : 0f;
	}

	/// <summary>
	/// New damage on a shown bar keeps it for another duration.
	/// </summary>
	public void Refresh(bool occupied)
	{
		this.occupied = occupied;
		timer = Time.time + duration;
		UpdateHealth();
	}
}
