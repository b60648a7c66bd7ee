/// <summary>
/// Values start at 1, so the default 0 matches no named network.
/// </summary>
public enum SocialNetworkType
{
	VKONTAKTE = 1,
	MY_WORLD,
	ODNOKLASSNIKI
}
