/// <summary>
/// Vertical shift applied after attachTo: Top leaves the rectangle where it is, Bottom moves it up
/// by its full height, Middle by half of it.
/// </summary>
public enum VAlign
{
	Top,
	Middle,
	Bottom
}
