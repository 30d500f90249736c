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
