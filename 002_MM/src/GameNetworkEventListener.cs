/*
 * Callback with no parameters, for game-network events that carry no data.
 */
using System.Runtime.CompilerServices;

public delegate void GameNetworkEventListener();
