using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game: host lookup, anti-tamper checksums, cleaning of text that
/// other players wrote, and layer and activity changes over a transform's hierarchy.
/// </summary>
[Serializable]
public class RCUtils
{
	// The engine's built-in layer that raycasts skip (triggers and helper colliders).
	public const int IgnoreRaycastLayer = 2;

	// The rich-text tags that labels interpret; other players must not be able to restyle text.
	private static readonly Regex richTextTag = new Regex(@"</?\s*(b|i|size|color|material|quad)\b[^>]*>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

	/// <summary>
	/// The IPv4 address of <paramref name="host"/> as text (an address is returned as it is), or
	/// an empty string when it cannot be resolved.
	/// </summary>
	public static string ResolveDNS(string host)
	{
		if (string.IsNullOrEmpty(host))
			return string.Empty;
		host = host.Trim();

		IPAddress address;
		if (IPAddress.TryParse(host, out address))
			return address.ToString();

		try
		{
			IPAddress[] addresses = Dns.GetHostAddresses(host);
			foreach (IPAddress candidate in addresses)
			{
				if (candidate.AddressFamily == AddressFamily.InterNetwork)
					return candidate.ToString();
			}
			if (addresses.Length > 0)
				return addresses[0].ToString();
		}
		catch (SocketException e)
		{
			LogMgr.LogWarning(LogCategory.Network, "Could not resolve " + host + ": " + e.Message);
		}
		catch (ArgumentException e)
		{
			LogMgr.LogWarning(LogCategory.Network, "Could not resolve " + host + ": " + e.Message);
		}
		return string.Empty;
	}

	/// <summary>
	/// The MD5 hash of the text's UTF-8 bytes as 32 lower-case hex digits. Stored next to values
	/// that must not change behind the game's back, and compared again later.
	/// </summary>
	public static string checksum(string text)
	{
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
		StringBuilder sb = new StringBuilder(hash.Length * 2);
		foreach (byte b in hash)
			sb.Append(b.ToString("x2"));
		return sb.ToString();
	}

	/// <summary>
	/// Text from another player (a name or a chat line), made safe to show: rich-text tags and
	/// control characters are removed, runs of white space become one space, and the ends are
	/// trimmed.
	/// </summary>
	public static string CleanText(string text)
	{
		if (string.IsNullOrEmpty(text))
			return string.Empty;

		// Removing one tag can join the halves of another ("<co<b>lor=red>"), so repeat.
		string previous;
		do
		{
			previous = text;
			text = richTextTag.Replace(text, string.Empty);
		}
		while (text != previous);

		StringBuilder sb = new StringBuilder(text.Length);
		bool lastWasSpace = false;
		foreach (char c in text)
		{
			if (char.IsWhiteSpace(c) || char.IsControl(c))
			{
				if (!lastWasSpace && sb.Length > 0)
					sb.Append(' ');
				lastWasSpace = true;
			}
			else
			{
				sb.Append(c);
				lastWasSpace = false;
			}
		}
		return sb.ToString().TrimEnd();
	}

	/// <summary>
	/// The signed angle in degrees, in [-180, 180], that turns <paramref name="rot1"/> into
	/// <paramref name="rot2"/>: for example 10 for (0, 10) and -20 for (10, 350).
	/// </summary>
	public static float getAngleDifference(float rot1, float rot2)
	{
		float difference = (rot2 - rot1) % 360f;
		if (difference < 0f)
			difference += 360f;
		if (difference > 180f)
			difference -= 360f;
		return difference;
	}

	/// <summary>
	/// The PlayerController the transform belongs to: the nearest one on it or above it (a
	/// character is a child of its player object), or null.
	/// </summary>
	public static PlayerController findPlayerControllerParent(Transform t)
	{
		while (t != null)
		{
			PlayerController p = (PlayerController)t.GetComponent(typeof(PlayerController));
			if (p != null)
				return p;
			t = t.parent;
		}
		return null;
	}

	/// <summary>
	/// Whether the point is in front of the camera and inside its view.
	/// </summary>
	public static bool isPointWithinView(Camera cam, Vector3 point)
	{
		if (cam == null)
			return false;
		Vector3 viewport = cam.WorldToViewportPoint(point);
		return viewport.z > 0f && viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
	}

	/// <summary>
	/// Puts the transform and everything under it on <paramref name="layer"/>.
	/// </summary>
	public static void setLayerRecursively(Transform root, int layer)
	{
		if (root == null)
			return;
		if (layer < 0 || layer > 31)
		{
			LogMgr.LogWarning("setLayerRecursively: no layer " + layer + " for " + root.name);
			return;
		}
		root.gameObject.layer = layer;
		for (int i = 0; i < root.childCount; i++)
			setLayerRecursively(root.GetChild(i), layer);
	}

	/// <summary>
	/// Puts the transform and everything under it on <paramref name="layer"/>, except objects on
	/// the Ignore Raycast layer, which keep it so that their triggers stay out of raycasts.
	/// </summary>
	public static void setLayerRecursivelyNotRaycast(Transform root, int layer)
	{
		setLayerRecursivelyNotRaycast(root, layer, false);
	}

	/// <summary>
	/// As above; with <paramref name="includeIgnoreRaycast"/> the Ignore Raycast objects are moved
	/// too.
	/// </summary>
	public static void setLayerRecursivelyNotRaycast(Transform root, int layer, bool includeIgnoreRaycast)
	{
		if (root == null)
			return;
		if (layer < 0 || layer > 31)
		{
			LogMgr.LogWarning("setLayerRecursivelyNotRaycast: no layer " + layer + " for " + root.name);
			return;
		}
		if (includeIgnoreRaycast || root.gameObject.layer != IgnoreRaycastLayer)
			root.gameObject.layer = layer;
		for (int i = 0; i < root.childCount; i++)
			setLayerRecursivelyNotRaycast(root.GetChild(i), layer, includeIgnoreRaycast);
	}

	/// <summary>
	/// Puts the transform and everything under it on the "GUI" layer, which the menu's preview
	/// cameras draw.
	/// </summary>
	public static void setGUILayerRecursively(Transform root)
	{
		setLayerRecursively(root, LayerMask.NameToLayer("GUI"));
	}

	/// <summary>
	/// Activates or deactivates each direct child of the transform; the transform itself keeps its
	/// state.
	/// </summary>
	public static void SetChildrenActive(Transform root, bool active)
	{
		if (root == null)
			return;
		for (int i = 0; i < root.childCount; i++)
			root.GetChild(i).gameObject.SetActive(active);
	}
}
