using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of the HUD item bar: the item's icon and count, its key, the selection marks and the
/// cooldown (remaining holds the whole seconds shown, -1 when none).
/// </summary>
public class HUDItemObject : MonoBehaviour
{
	public GameObject parent;

	public Image icon;

	public Text count;

	public Image countBG;

	public Text key;

	public Image keyBG;

	public Image selectedBG;

	public Image selectedMask;

	public Text cooldown;

	public Image cooldownTimer;

	[System.NonSerialized]
	public int remaining = -1;
}
