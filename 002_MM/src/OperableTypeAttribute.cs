/// <summary>
/// Bit flags: AllLand 0x23 is 1|2|0x20; AllAir 0x1C is 4|8|0x10. The match code names MICV, AttackHeli
/// and TransportHeli by their OperableClass names, and All EntityOfType or Everything.
/// </summary>
public enum OperableTypeAttribute
{
	None = 0,
	Tank = 1,
	MICV = 2,
	AttackHeli = 4,
	Jet = 8,
	TransportHeli = 0x10,
	Transport = 0x20,
	AllLand = 0x23,
	AllAir = 0x1C,
	AntiAir = 0x40,
	Artillery = 0x80,
	All = 0xFF,
	APC = MICV,
	AttackHelicopter = AttackHeli,
	TransportHelicopter = TransportHeli,
	EntityOfType = All,
	Everything = All
}
