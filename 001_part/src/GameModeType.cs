/// <summary>
/// Inspector setting of DeployableObject (supportedGameModes); no code reads it, so it names no
/// values.
/// </summary>
public enum GameModeType
{
}
