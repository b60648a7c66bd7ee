/// <summary>
/// Kind of item shown in an inventory preview; None is 0 and the default.
/// </summary>
public enum InventoryPreviewType
{
	None,
	Character,
	Weapon,
	Appearance,
	Item,
	Vehicle
}
