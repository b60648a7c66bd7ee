/// <summary>
/// The class of a vehicle; spawnable data carries it as an int ("class", 0 is Tank). SpawnTrigger
/// compares the names with OperableTypeAttribute, whose flags follow the same order.
/// </summary>
public enum OperableClass
{
	Tank,
	APC,
	AttackHelicopter,
	Jet,
	TransportHelicopter,
	Transport,
	AntiAir,
	Artillery
}
