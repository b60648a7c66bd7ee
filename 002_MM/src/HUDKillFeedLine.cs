using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A line of the kill feed: its texts (killer, weapon, victim...) and their outlines, coloured by
/// team through outlineColors (neutral, team 0, team 1), which HUDCtrl sets up.
/// </summary>
public class HUDKillFeedLine : MonoBehaviour
{
	public static Color[] outlineColors = new Color[3];

	public Text[] texts;

	public Shadow[] shadows;
}
