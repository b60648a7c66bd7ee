/// <summary>
/// An equipment slot by number, as the server's UNWIELD command takes it: 0 the weapon, 1 the
/// accessory (the same indexes as the equipped items arrays).
/// </summary>
public enum InventorySlot
{
	WEAPON,
	ACCESSORY
}
