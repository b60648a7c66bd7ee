/// <summary>
/// Input source behind a binding; KeyOrMouseButton is 0 and the default.
/// </summary>
public enum AxisType
{
	KeyOrMouseButton,
	MouseMovement,
	JoystickAxis
}
