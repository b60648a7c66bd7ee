/// <summary>
/// The area a control is laid out in: its parent's aligned rectangle (the default) or the whole
/// screen.
/// </summary>
public enum ControlSpace
{
	Parent,
	Screen
}
