/// <summary>
/// The way a combat message drifts on the screen (HUDCtrl's damage numbers rise: Up).
/// </summary>
public enum ScreenDirection
{
	Up
}
