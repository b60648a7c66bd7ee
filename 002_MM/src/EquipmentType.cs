/// <summary>
/// Values run 0 to 7 in declaration order; Weapons is the default.
/// </summary>
public enum EquipmentType
{
	Weapons,
	Vehicles,
	Headgear,
	UpperBody,
	LowerBody,
	Boosts,
	Consumables,
	Characters
}
