/// <summary>
/// How the player logs in: a plain account (Login), a desktop or web build, or a portal or
/// platform account. The value goes over the wire: the master server sends it back as the social
/// type of a profile (0 = none, LobbyController.receivedProfile), and it is handed to the
/// platform manager as an int. The numbers of the direct modes and portals are the platform codes
/// and login kinds that MSConnectionClientSide.getPlatform and the login payloads use for them
/// (Mac 1, FaceBook 2, MySpace 3, Wooglie 4, Windows 5, Website 6, Kongregate 7, BoaCompra 8,
/// Bigpoint 9, EVA 10, China 13, Steam 15). The modes that share another mode's platform code
/// (FB_Gameroom, VK) and the two without one take the free numbers.
/// </summary>
public enum LoginMode
{
	Login = 0,
	Mac = 1,
	FaceBook = 2,
	MySpace = 3,
	Wooglie = 4,
	Windows = 5,
	Website = 6,
	Kongregate = 7,
	BoaCompra = 8,
	Bigpoint = 9,
	EVA = 10,
	KIP = 11,
	Solvovex = 12,
	China = 13,
	FB_Gameroom = 14,
	Steam = 15,
	VK = 16
}
