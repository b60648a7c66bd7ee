/// <summary>
/// NONE is -1, so the default value 0 is Assault.
/// </summary>
public enum ItemWeaponType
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
	NONE = -1
}
