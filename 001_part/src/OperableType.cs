/// <summary>
/// Inspector setting of DynamicServerObject (typeID); no code reads it, so it names no values.
/// </summary>
public enum OperableType
{
}
