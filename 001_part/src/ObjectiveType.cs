/// <summary>
/// The kind of a GameObjective, kept there as an int; no code names a kind, so it names no values.
/// </summary>
public enum ObjectiveType
{
}
