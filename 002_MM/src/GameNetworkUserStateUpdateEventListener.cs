/// <summary>
/// Per-user state-update callback; the last flag marks a slow update, and it returns a bool.
/// </summary>
public delegate bool GameNetworkUserStateUpdateEventListener(NetworkUser user, BitSerializer b, GameNetworkMessageInfo info, bool isSlowUpdate);
