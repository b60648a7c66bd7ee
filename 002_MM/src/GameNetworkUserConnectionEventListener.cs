/// <summary>
/// Callback taking the NetworkUser whose game-network connection changed.
/// </summary>
public delegate void GameNetworkUserConnectionEventListener(NetworkUser user);
