/// <summary>
/// The header tabs of the inventory, store and progression pages.
/// </summary>
public enum CategoryTabs
{
	Weapons,
	Vehicles,
	Gear,
	Items,
	Characters,
	Bundles,
	Promotions,
	Arenas
}
