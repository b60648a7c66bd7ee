using UnityEngine;

/// <summary>
/// A message in the centre of the HUD, shown for timer seconds; a persistent one only counts down
/// while it is at the head of the queue.
/// </summary>
public class GameMessage
{
	public string message;

	public int messageHash;

	public Color color;

	public float timer;

	public bool persistent;
}
