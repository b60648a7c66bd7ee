/// <summary>
/// Values run in declaration order; Weapons is the default.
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
	Characters,
	SpawnBoosts,
	Mystery,
	kHead,
	kNeck,
	kLegs,
	kWeapon,
	kAddon
}
