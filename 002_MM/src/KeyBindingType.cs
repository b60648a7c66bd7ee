/// <summary>
/// A binding is either a Key, at 0, or an Axis, at 1.
/// </summary>
public enum KeyBindingType
{
	Key,
	Axis
}
