/// <summary>
/// Values of a player's adminRole (the role the master server gives an account): 0 is a plain
/// player, 1 to 3 the moderator ranks, 4 and above an administrator.
/// </summary>
public static class PlayerAdminRole
{
	public const int None = 0;
	public const int Admin = 4;
}
