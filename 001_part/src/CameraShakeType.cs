/// <summary>
/// Camera shake strength, lowest first; the value is written to the camera animator's shakeType
/// parameter, and a stronger shake overrides a weaker one that is still playing.
/// </summary>
public enum CameraShakeType
{
	Light,
	Medium,
	Strong
}
