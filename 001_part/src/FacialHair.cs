/// <summary>
/// The character's beard option, stored as ClientScript.facialHair.
/// </summary>
public enum FacialHair
{
	None,
	Full,
	Chin,
	Sides,
	Goatee,
	Mustache
}
