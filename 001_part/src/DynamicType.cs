/// <summary>
/// Inspector setting of DynamicServerObject; no code reads it, so it names no values.
/// </summary>
public enum DynamicType
{
}
