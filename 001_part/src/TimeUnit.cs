/// <summary>
/// Inspector setting of ItemScript (expirationUnit); no code reads it, so it names no values.
/// </summary>
public enum TimeUnit
{
}
