using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's name tag over the character: name (coloured by team against the local player's
/// team, playerTeam), clan, class icon and level, what the player said, and a mark while the
/// player is spawn protected. Visibility levels: 0 hidden, 1 the name only, 2 everything.
/// </summary>
public class HUDPlayerInfo : MonoBehaviour
{
	public static Color[] nameColors = new Color[4];

	public static Color clanColor;

	/// <summary>
	/// The local player's team; -1 without teams.
	/// </summary>
	public static int playerTeam = -1;

	public Text nameText;

	public Text clanText;

	public Text levelText;

	public Text chatText;

	public Image classIcon;

	public Image roleIcon;

	public Image invincibleIcon;

	public CanvasGroup group;

	[System.NonSerialized]
	public int id = -1;

	[System.NonSerialized]
	public int team = -1;

	private int visibleLevel = -1;

	private float chatTimer;

	public void Set(int id, int role, int team, Sprite classSprite, string name, string clan, int level)
	{
		this.id = id;
		this.team = team;
		nameText.text = name;
		clanText.text = string.IsNullOrEmpty(clan) ? string.Empty : "[" + clan + "]";
		clanText.color = clanColor;
		levelText.text = level.ToString();
		classIcon.sprite = classSprite;
		classIcon.enabled = classSprite != null;
		roleIcon.enabled = role > 0;
		invincibleIcon.enabled = false;
	}

	/// <summary>
	/// Colours the name: teammates friendly, others by their team; without teams all alike.
	/// </summary>
	public void SetFriendly()
	{
		NameColorType c;
		if (playerTeam == -1 || team < 0)
		{
			c = NameColorType.Unknown;
		}
		else if (team == playerTeam)
		{
			c = NameColorType.Friendly;
		}
		else
		{
			c = team == 0 ? NameColorType.Team1 : NameColorType.Team2;
		}
		nameText.color = nameColors[(int)c];
	}

	public void SetScale(Vector3 scale)
	{
		transform.localScale = scale;
	}

	public void SetVisible(int level)
	{
		if (level == visibleLevel)
		{
			return;
		}
		visibleLevel = level;
		bool show = level > 0;
		if (gameObject.activeSelf != show)
		{
			gameObject.SetActive(show);
		}
		clanText.enabled = level > 1;
		levelText.enabled = level > 1;
		classIcon.enabled = level > 1 && classIcon.sprite != null;
	}

	/// <summary>
	/// Shows what the player said for a few seconds; empty text clears it.
	/// </summary>
	public void SetChat(string chat)
	{
		chatText.text = chat;
		chatText.enabled = !string.IsNullOrEmpty(chat);
		chatTimer = Time.time + 5f;
	}

	/// <summary>
	/// Places the tag (canvas units, z the depth); behind the camera it is hidden.
	/// </summary>
	public void SetPosition(Vector3 position)
	{
		RectTransform rt = transform as RectTransform;
		if (rt != null)
		{
			rt.anchoredPosition = new Vector2(position.x, position.y);
		}
		else
		{
			transform.localPosition = new Vector3(position.x, position.y, 0f);
		}
		if (group != null)
		{
			group.alpha = position.z > 0f ? 1f : 0f;
		}
		if (chatText.enabled && Time.time > chatTimer)
		{
			chatText.enabled = false;
		}
	}

	public void SetInvincible(bool invincible)
	{
		if (invincibleIcon.enabled != invincible)
		{
			invincibleIcon.enabled = invincible;
		}
	}
}
