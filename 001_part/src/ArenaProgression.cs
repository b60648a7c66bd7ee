using System;
using UnityEngine;

/// <summary>
/// One arena of the unlock order: its level (255 hides it), images and the game modes it allows.
/// </summary>
[Serializable]
public class ArenaProgression
{
	public int id;
	public string name;
	public int level;
	/// <summary>
	/// The generic item image until the arena's own thumbnail has been downloaded.
	/// </summary>
	public Texture thumbnail;
	public Texture screen;
	public string thumbFile;
	public string screenFile;
	public int version;
	/// <summary>
	/// Game mode ids; null allows every mode.
	/// </summary>
	public int[] gameModes;
}
