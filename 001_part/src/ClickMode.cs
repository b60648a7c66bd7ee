/// <summary>
/// Which mouse button opens a MenuController popup menu over its control.
/// </summary>
public enum ClickMode
{
	LeftClick,
	RightClick,
	Both
}
