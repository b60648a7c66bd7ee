/// <summary>
/// Inspector setting of GameObjectiveClass and GameObjective; no code reads it, so it names no
/// values.
/// </summary>
public enum ObjectType
{
}
