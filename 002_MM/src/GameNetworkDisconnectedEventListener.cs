/*
 * Callback receiving a UnityEngine NetworkDisconnection value when the game network disconnects.
 */
using UnityEngine;

public delegate void GameNetworkDisconnectedEventListener(NetworkDisconnection info);
