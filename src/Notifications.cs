using UnityEngine;

// Notifications example
// Calling code to handle notification from PlayStation 3

public class Notifications : MonoBehaviour
{
    void OnEnable()
    {
    }
    void OnDisable()
    {
    }

    /// <summary>
    /// Receives the subsystem, index, notification and status codes, but does nothing with them.
    /// </summary>
    private void HandlePS3Notification(uint subsystem, uint index, uint notification, uint status)
    {
    }
}
