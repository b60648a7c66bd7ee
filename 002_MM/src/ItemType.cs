public enum ItemType
{
	AddOn,
	PrimaryWeapon,
	SecondaryItem,
	Skin,
	EyeWear,
	Shirt,
	Hands,
	Foot,
	Consumable,
	Mask,
	HeadGear,
	Vest,
	Wrist,
	Legs,
	BackPack,
	WebGear,
	Belts,
	Spawnable,
	MysteryBox,
	Tank,
	APC,
	Transport,
	AttackHelicopter,
	TransportHelicopter,
	Jet,
	AntiAir,
	Artillery,
	BlueCharacter,
	RedCharacter,
	Operable = 254,
	Package = 255,
	/// <summary>
	/// Undefined, at 1000, is the only member outside byte range.
	/// </summary>
	Undefined = 1000
}
