/// <summary>
/// What an ammo dump refills: infantry weapons, vehicle weapons, or both.
/// </summary>
public enum RefillType
{
	Infantry,
	Vehicle,
	All
}
