using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the HUD player list: the player's name, clan, score, kills and deaths, and the
/// buttons of the row (the row itself and the vote-kick button).
/// </summary>
public class HUDPlayerListItem : MonoBehaviour
{
	public UnityEngine.UI.Button mainButton;

	public UnityEngine.UI.Button vkButton;

	public Text nameText;

	public Text scoreText;

	public Text killsText;

	public Text deathsText;

	[System.NonSerialized]
	public int playerID = -1;

	/// <summary>
	/// Fills the row for a player, or hides it with null.
	/// </summary>
	public void Set(int id, string playerName, string clanName, int score, int kills, int deaths, Color color)
	{
		playerID = id;
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		nameText.text = string.IsNullOrEmpty(clanName) ? playerName : "[" + clanName + "] " + playerName;
		nameText.color = color;
		scoreText.text = score.ToString();
		killsText.text = kills.ToString();
		deathsText.text = deaths.ToString();
	}

	public void Clear()
	{
		playerID = -1;
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}
}
