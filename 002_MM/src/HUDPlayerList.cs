using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One column of the HUD player list (a team, or everyone without teams): its title and its rows.
/// </summary>
public class HUDPlayerList : MonoBehaviour
{
	public Text title;

	public HUDPlayerListItem[] players;
}
