/// <summary>
/// Horizontal shift applied after attachTo: Left leaves the rectangle where it is, Right moves it
/// left by its full width, Center by half of it.
/// </summary>
public enum HAlign
{
	Left,
	Center,
	Right
}
