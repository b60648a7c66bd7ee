using UnityEngine;

/// <summary>
/// Colour helpers the settings screen uses while it fades.
/// </summary>
public static class ColorExtensions
{
	/// <summary>
	/// The same colour with its alpha replaced by a.
	/// </summary>
	public static Color ColorWithAlpha(this Color c, float a)
	{
		c.a = a;
		return c;
	}
}
