/// <summary>
/// Inventory screen or menu state; None, at 0, is the default.
/// </summary>
public enum InventoryState
{
	None,
	Inventory,
	Store,
	Equipment,
	Progression,
	DeployMenu,
	LandingPage,
	Character,
	Required,
	Vehicle
}
