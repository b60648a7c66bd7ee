/// <summary>
/// The screen the lobby menu shows; NavMenuViewController.setMenuState shows and hides the pages
/// for each state. None is 0, the state before the first page opens.
/// </summary>
public enum MenuState
{
	None,
	Home,
	Character,
	Social,
	Settings,
	MatchDeploy,
	VehicleSpawn,
	MatchMaker,
	Loading,
	Achievements
}
