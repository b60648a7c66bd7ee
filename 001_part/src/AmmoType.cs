/// <summary>
/// The round a gun fires, set on the weapon by SetAmmoTypeScript from the value stored on the
/// prefab; the code names none of the values.
/// </summary>
public enum AmmoType
{
}
