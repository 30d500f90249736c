// Photon PUN's own enum from the first commit, moved from src so that the Photon stand-in can use it.
using UnityEngine;


/// <summary>
/// Disconnected is zero, so an unset state reads Disconnected.
/// </summary>
public enum ConnectionState {
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}
