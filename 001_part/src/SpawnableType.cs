/// <summary>
/// The kind of a spawnable record; the data's "type" is 0 for a basic object and 1 for an operable.
/// </summary>
public enum SpawnableType
{
	Basic,
	Operable
}
