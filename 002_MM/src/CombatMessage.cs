using UnityEngine;

/// <summary>
/// A number or word shown at a place in the world for a moment (HUDCtrl's damage numbers). It
/// follows the transform when there is one, else stays at position; it drifts against direction.
/// </summary>
public class CombatMessage
{
	public int id;

	public string message;

	public int messageHash;

	public Color color;

	public float timer;

	public float time;

	public bool persistent;

	public Vector3 position;

	public Vector2 offset;

	public Vector2 direction;

	public Transform transform;

	public Sprite icon;

	public CombatMessage(Transform transform, Vector3 position, Sprite icon, string message, Color color, ScreenDirection screenDirection)
	{
		this.transform = transform;
		this.position = position;
		this.icon = icon;
		this.message = message;
		this.color = color;
		messageHash = Animator.StringToHash(message);
		// A message rising up the screen moves against a downward direction.
		direction = screenDirection == ScreenDirection.Up ? new Vector2(0f, -1f) : Vector2.zero;
	}
}
