/// <summary>
/// The kind of a vehicle gun; gun data carries it as an int, in the order of
/// OperableData.OperableGunNames.
/// </summary>
public enum OperableGunType
{
	Cannon,
	Coaxial,
	AutoRocket,
	GuidedRocket,
	StraightRocket,
	Mortar,
	LockOnRocket
}
