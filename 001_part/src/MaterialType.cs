/// <summary>
/// Ground surface under a character or wheel, read from the collider's physic material name. It
/// is sent over the network as an int.
/// </summary>
public enum MaterialType
{
	Unknown,
	Dirt,
	Snow,
	Mud,
	Wood,
	Concrete,
	Metal
}
