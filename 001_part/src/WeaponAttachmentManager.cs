using UnityEngine;

/// <summary>
/// Weapon attachments; the code names only its kinds of gun (InventoryItem, as GunType).
/// </summary>
public class WeaponAttachmentManager : MonoBehaviour
{
	/// <summary>
	/// A gun's kind, compared with an item's weaponType code, so the numbers are the item codes
	/// (ItemWeaponType). No item code names LMG; it takes the next free number.
	/// </summary>
	public enum WeaponType
	{
		Assault = 0,
		Support = 1,
		Sniper = 2,
		Shotgun = 5,
		Melee = 7,
		LMG = 9
	}
}
