/// <summary>
/// State-update callback reading a BitSerializer along with message info and a delta ID; it returns
/// a bool.
/// </summary>
public delegate bool GameNetworkStateUpdateEventListener(BitSerializer b, GameNetworkMessageInfo info, int deltaID);
