/// <summary>
/// The gun's kind, as ItemScript.updateStats casts it from the item's weaponType code, so the
/// values follow ItemWeaponType (3 is Demolitions, which the server scales like an explosive).
/// The other names are the ones the animation, sound and store code use for the same kinds.
/// </summary>
public enum WeaponType
{
	Assault,
	Support,
	Sniper,
	Demolitions,
	SMG,
	Shotgun,
	Handgun,
	Melee,
	Mine,
	MachineGun = Assault,
	GrenadeLauncher = Support,
	Rocket = Demolitions,
	Pistol = Handgun,
	Knife = Melee,
	ASSAULT = Assault,
	SUPPORT = Support,
	SNIPER = Sniper,
	DEMOLITION = Demolitions
}
